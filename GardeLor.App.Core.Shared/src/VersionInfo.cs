/*
 * Represents a two-part major.minor version. It can be built from integers or parsed from text,
 * and it serializes through VersionInfoConverter. Equality, the == operator, hashing and ordering
 * all look only at Major and Minor, so versions differing only in later parts are equal. The
 * constructor that takes a string falls back to 0.0 on bad input. The explicit string conversion
 * throws instead. Ordering is numeric, not textual.
 */
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.Converter;
using System;
using System.Diagnostics.CodeAnalysis;

namespace GardeLor.App.Core.Shared
{
    [JsonConverter(typeof(VersionInfoConverter))]
    public class VersionInfo : IComparable
    {
        public VersionInfo(string version)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));

            // Text that cannot be parsed leaves both parts at 0 instead of throwing. For example,
            // "abc" or "1" gives 0.0, while "1.2.3" keeps 1.2 and drops the build part.
            if (Version.TryParse(version, out var vers))
            {
                this.Major = vers.Major;
                this.Minor = vers.Minor;
            }
        }

        public VersionInfo(int major, int minor)
        {
            this.Major = major;
            this.Minor = minor;
        }

        public VersionInfo()
        { 
        }

        /// <summary>
        /// The properties are get-only, so the parameterless constructor always yields 0.0.
        /// </summary>
        public int Minor { get; }
        public int Major { get; }
        public string VersionString
        {
            get
            {
                return this.ToString();
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is not VersionInfo other)
            {
                return false;
            }

            return this.Major == other.Major && this.Minor == other.Minor;
        }

        public override int GetHashCode()
        {
            // Hashing through Version keeps hash codes consistent with Equals, since both depend
            // only on Major and Minor.
            return new Version(this.Major, this.Minor).GetHashCode();
        }

        public int CompareTo(object obj)
        {
            // Following the IComparable convention, null sorts before any instance. A
            // non-VersionInfo argument throws ArgumentException.
            if (obj == null) return 1;
            if (obj is not VersionInfo other)
            {
                throw new ArgumentException("Object is not a VersionInfo");
            }

            // Version rejects negative parts with ArgumentOutOfRangeException, so negative values
            // accepted by the int constructor make this method and GetHashCode throw.
            Version thisVersion = new(this.Major, this.Minor);
            Version otherVersion = new(other.Major, other.Minor);

            // The comparison is numeric per part, so 1.10 is greater than 1.9 even though "1.10"
            // sorts before "1.9" as text.
            if (thisVersion > otherVersion) return 1;

            if (thisVersion == otherVersion) return 0;
            return -1;
        }

        public static bool operator ==(VersionInfo? a, VersionInfo? b)
        {
            // This check also covers two nulls, which count as equal.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (a is null || b is null)
            {
                return false;
            }

            // Return true if the fields match:
            return a.Major == b.Major && a.Minor == b.Minor;
        }

        public static bool operator !=(VersionInfo? a, VersionInfo? b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return $"{this.Major}.{this.Minor}";
        }

        public static explicit operator string(VersionInfo version)
        {
            if (version == null) throw new ArgumentNullException(nameof(version));

            return version.ToString();
        }

        public static explicit operator VersionInfo(string versionString)
        {
            if (versionString == null) throw new ArgumentNullException(nameof(versionString));

            // Unlike the constructor that takes a string, this conversion throws FormatException
            // on text it cannot parse.
            if (!Version.TryParse(versionString, out var vers))
            {
                throw new FormatException("Invalid version string was used.");
            }
            return new VersionInfo(vers.Major, vers.Minor);
        }
    }
}
