/*
 * Turns app protocol URIs into parameter objects and reads query values from them. Parse accepts
 * only the host gardelor.com. It picks AppStartParameter for the /start path and InstallParameter
 * for any other path. GetParameterValue is the internal helper that reads one named query
 * parameter.
 */
namespace GardeLor.App.Core.Model.Parameter
{
    using System;
    using System.Text.RegularExpressions;
    using Shared.Exception;

    public static class ProtocolParser
    {
        /// <summary>
        ///     Parses the Uri as a gardeLor Protocol URI.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns>a new Protocol Parameter (if the Uri scheme is invalid ArgumentExceptions may be thrown)</returns>
        /// <exception cref="SmapUriParsingException"></exception>
        public static IBaseParameter Parse(Uri uri)
        {
            if(uri == null)
                throw new ArgumentNullException(nameof(uri));

            if(uri.Host != "gardelor.com") // Uris like: gardelor://install/xyz are NOT valid
                throw new SmapUriParsingException("in valid Hostname");

            IBaseParameter parameter;

            // The path comparison ignores case, so /Start works too, while /install/xyz or /
            // become InstallParameter.
            if(uri.LocalPath.ToLowerInvariant() == "/start")
                parameter = new AppStartParameter(uri);
            else
                parameter = new InstallParameter(uri);

            return parameter;
        }


        public static bool IsProtocolUri(this Uri uri)
        {
            if(uri == null)
                throw new ArgumentNullException(nameof(uri));

            // Any scheme other than http or https counts, compared without regard to case, so file
            // or ftp URIs also return true.
            return uri.Scheme.ToUpperInvariant() != "HTTP" && uri.Scheme.ToUpperInvariant() != "HTTPS";
        }

        internal static string GetParameterValue(Uri uri, string paramName)
        {
            // Quick pre-check: an empty query, or one that does not contain the name anywhere,
            // returns empty without running the regex.
            if(uri.Query.Length <= 0 || !uri.Query.ToLowerInvariant().Contains(paramName.ToLowerInvariant()))
            {
                return string.Empty;
            }

            // The lookbehind requires the name to follow ? or &, so for "?ab=1&b=2" and name b the
            // match is "b=2", not part of "ab=1"; removing "b=" leaves "2", returned without
            // unescaping.
            var elementMatch = Regex.Match(uri.Query, @"(?<=^\?|&)" + paramName + "=([^&#]*)", RegexOptions.IgnoreCase);

            return !elementMatch.Success ? string.Empty : Regex.Replace(elementMatch.Value, paramName + "=", string.Empty, RegexOptions.IgnoreCase);
        }
    }
}
