/*
 * Provides string extension methods for chunked splitting, email checks, null and empty tests, and
 * formatting. Split checks its argument eagerly and then hands off to a lazy iterator, so a null
 * text fails at the call rather than when the result is enumerated. IsValidEmail tests for blank
 * input first and only then runs the anchored pattern. The two null tests carry NotNullWhen
 * attributes, which let the compiler treat the string as non-null after the check. The two
 * FormatWith overloads wrap string.Format.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

namespace GardeLor.App.Core.Shared
{
    // ReSharper disable once InconsistentNaming
    public static class StringExtension
    {
        // https://social.msdn.microsoft.com/Forums/en-US/d3b69cbf-abb8-4d2d-8c2c-535c821c3de4/how-can-i-split-a-string-into-segments-of-n-characters?forum=csharpgeneral
        public static IEnumerable<string> Split(this string text, int maxChunkSize, int maxChunkCount)
        {
            if (text == null) throw new ArgumentNullException(nameof(text));

            // Split is not an iterator itself, so the null check above runs as soon as Split is
            // called.
            return SplitIterator(text, maxChunkSize, maxChunkCount);
        }

        private static IEnumerable<string> SplitIterator(string text, int maxChunkSize, int maxChunkCount)
        {
            // A size or count of zero yields no chunks at all.
            if (maxChunkSize == 0 || maxChunkCount == 0) yield break;

            for (var i = 0; i < maxChunkCount && i * maxChunkSize < text.Length; i++)
            {
                // For example, a 300-character text with size 125 and count 10 yields lengths 125,
                // 125 and 50. The next start, 375, is past the end and stops the loop. With count
                // 2, only the first 250 characters come out.
                yield return text.Substring(i * maxChunkSize, Math.Min(maxChunkSize, text.Length - i * maxChunkSize));
            }
        }

        /// <summary>
        /// The first pattern has no anchors, so it can find an address inside longer text. The
        /// second is wrapped in ^ and $, so the whole string must be a single address.
        /// </summary>
        public const string MailInTextRegex = @"[\w!#$%&'*+/=?^`{|}~-]+(?:\.[\w!#$%&'*+/=?^`{|}~-]+)*@(?:[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?";
        public const string MailOnlyRegex = @"^[\w!#$%&'*+/=?^`{|}~-]+(?:\.[\w!#$%&'*+/=?^`{|}~-]+)*@(?:[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?$";

        public static bool IsValidEmail([NotNullWhen(true)]this string? email)
        {
            // The blank test runs first, so Regex.IsMatch is never given a null string.
            // Whitespace-only input returns false.
            return !email.IsNullOrWhiteSpace() && Regex.IsMatch(email, MailOnlyRegex);
        }

        public static bool IsNullOrWhiteSpace([NotNullWhen(false)]this string? s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        public static bool IsNullOrEmpty([NotNullWhen(false)]this string? s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Format a string.
        /// </summary>
        /// <param name="s">The string to format.</param>
        /// <param name="args">The values to format the string with.</param>
        /// <returns>The formatted string.</returns>
        /// <seealso cref="string.Format(string,object[])" />
        public static string FormatWith(this string s, params object[] args)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));

            if (args == null) throw new ArgumentNullException(nameof(args));

            // string.Format throws FormatException when a placeholder index exceeds the arguments,
            // for example "{1}" with a single argument.
            return string.Format(s, args);
        }

        /// <summary>
        /// Format a string using a specified <see cref="IFormatProvider"/>.
        /// </summary>
        /// <param name="s">The string to format.</param>
        /// <param name="provider">The format provider.</param>
        /// <param name="args">The values to format the string with.</param>
        /// <returns>The formatted string.</returns>
        /// <seealso cref="string.Format(string,object[])" />
        public static string FormatWith(this string s, IFormatProvider provider, params object[] args)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));

            if (provider == null) throw new ArgumentNullException(nameof(provider));

            if (args == null) throw new ArgumentNullException(nameof(args));

            return string.Format(provider, s, args);
        }

        public static string? EmptyAsNull(this string? s)
        {
            // An empty string becomes null, while whitespace such as " " is returned unchanged.
            return s.IsNullOrEmpty() ? null : s;
        }
    }
}
