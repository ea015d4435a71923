using System;

namespace GardeLor.App.Core.Shared.IoC
{
    [Flags]
    public enum ServiceScope
    {
        /// <summary>
        /// These are flag values, so they must stay powers of two for Every to combine them.
        /// </summary>
        Runtime = 1,    // Real App initialization path
        Designer = 2,   // Feature/Design compatible
        /// <summary>
        /// Every has the value 3, the union of Runtime (1) and Designer (2).
        /// </summary>
        Every = Designer | Runtime // Runtime + Designer
    }
}
