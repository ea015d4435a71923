/*
 * Provides extension methods that turn a string's UTF-8 bytes into an MD5 digest and render the
 * digest as lowercase hex text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GardeLor.App.Core.Shared.Security;

public static class HashExtensions
{
    public static string GetHashCodeFromBytes(this byte[] hash)
    {
        var sb = new StringBuilder(hash.Length * 2);

        foreach (byte b in hash)
        {
            // The "x2" format writes each byte as two lowercase hex digits, so 10 becomes "0a" and
            // a 16-byte MD5 digest yields 32 characters.
            sb.AppendFormat("{0:x2}", b);
        }

        return sb.ToString();
    }

    public static string ToMd5Hash(this string text)
    {
        if (text == null) throw new ArgumentNullException(nameof(text));

        byte[] data = new UTF8Encoding().GetBytes(text);

        using var md5 = MD5.Create();

        byte[] hash = md5.ComputeHash(data);

        return hash.GetHashCodeFromBytes();
    }
}
