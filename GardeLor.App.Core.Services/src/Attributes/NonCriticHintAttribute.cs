/*
 * Marker attribute for classes, carrying no data or behavior of its own.
 */
using System;

namespace GardeLor.App.Core.Services.Attributes
{
    [AttributeUsageAttribute(AttributeTargets.Class)]
    public class NonCriticHintAttribute : Attribute
    {
        public NonCriticHintAttribute()
        {

        }
    }
}
