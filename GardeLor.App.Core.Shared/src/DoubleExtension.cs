/*
 * Floating-point comparisons that tolerate rounding, plus a near-zero test.
 */
using System;

namespace GardeLor.App.Core.Shared
{
    public static class DoubleExtension
    {
        public const double Precision = 2.2250738585072014e-308;

        /// <summary>
        /// This is an absolute threshold: a value counts as zero only when its magnitude is below
        /// Precision.
        /// </summary>
        public static bool IsAlmostZero(this double value)
        {
            return Math.Abs(value) < Precision;
        }

        public static bool AboutEquals(this double? a, double? b)
        {
            if (a == null && b == null)
            {
                return true;
            }
            else
            {
                return a != null && b != null && a.Value.AboutEquals(b.Value);
            }
        }

        public static bool AboutEquals(this double a, double b)
        {
            if (a.Equals(b))
            {
                return true; // shortcut
            }

            if (double.IsInfinity(a) || double.IsInfinity(b))
            {
                return false;
            }

            // The tolerance is 1e-15 of the larger magnitude. Near 1000 the bound is 1e-12, so a
            // difference of 5e-13 counts as equal and a difference of 2e-12 does not.
            return Math.Abs(a - b) <= Math.Max(Math.Abs(a), Math.Abs(b)) * 1E-15;
        }
    }
}
