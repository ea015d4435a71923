/*
 * Marker attribute without members; lacking AttributeUsage, it can target any element.
 */
using System;

namespace GardeLor.App.Core.Shared.Json
{
    public class HideFromBackendAttribute : Attribute
    {
        public HideFromBackendAttribute()
        {
        }
    }
}
