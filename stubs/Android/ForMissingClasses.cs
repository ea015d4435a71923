// Compile-only stand-in: declarations of AndroidX (Xamarin.AndroidX.Core) that the classes added to 010 for
// the app's start and its missing Android classes call (SmapActivity and others) and that the other stub files
// do not declare; nothing runs.
using System;

namespace AndroidX.Core.View
{
    /// <summary>Relative horizontal gravity constants (AndroidX.Core.View.GravityCompat).</summary>
    public sealed class GravityCompat : Java.Lang.Object
    {
        public const int RelativeLayoutDirection = 8388608;
        public const int Start = 8388611;
        public const int End = 8388613;
    }
}
