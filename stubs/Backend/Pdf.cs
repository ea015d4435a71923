// Backend stand-in: a minimal PDF 1.4 writer (Helvetica, WinAnsi text lines, A4 pages),
// used for the record report. Written by hand so no PDF package is needed.
using System.Globalization;
using System.Text;

namespace GardeLor.Backend.Stub;

public static class MinimalPdf
{
    private const int LinesPerPage = 60;
    private const int MaxLineChars = 95;

    /// <summary>Builds a PDF whose pages show the given lines; the first line is drawn larger as a heading.</summary>
    public static byte[] Create(string title, IEnumerable<string> lines)
    {
        var wrapped = new List<string>();
        foreach (var line in lines) wrapped.AddRange(Wrap(line ?? ""));
        var pages = wrapped.Chunk(LinesPerPage).ToList();
        if (pages.Count == 0) pages.Add(Array.Empty<string>());

        // Object numbers: 1 catalog, 2 pages, 3 font, 4 info, then (page, content) pairs.
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((_, i) => $"{5 + 2 * i} 0 R")) + $"] /Count {pages.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Title ({Escape(title)}) /Producer (GardeLor backend stand-in) >>",
        };
        for (var p = 0; p < pages.Count; p++)
        {
            var content = new StringBuilder();
            content.Append("BT\n");
            var y = 800;
            if (p == 0)
            {
                content.Append($"/F1 16 Tf 50 {y} Td ({Escape(title)}) Tj\n");
                content.Append("/F1 10 Tf 0 -28 Td\n");
            }
            else
            {
                content.Append($"/F1 10 Tf 50 {y} Td\n");
            }
            foreach (var line in pages[p])
                content.Append($"({Escape(line)}) Tj 0 -12 Td\n");
            content.Append("ET\n");
            var stream = content.ToString();
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {6 + 2 * p} 0 R >>");
            objects.Add($"<< /Length {Latin1(stream).Length} >>\nstream\n{stream}endstream");
        }

        using var output = new MemoryStream();
        void Write(string s) { var b = Latin1(s); output.Write(b, 0, b.Length); }
        Write("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
        var offsets = new List<long>();
        for (var i = 0; i < objects.Count; i++)
        {
            offsets.Add(output.Position);
            Write($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = output.Position;
        var sb = new StringBuilder();
        sb.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets) sb.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
        sb.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R /Info 4 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        Write(sb.ToString());
        return output.ToArray();
    }

    private static IEnumerable<string> Wrap(string line)
    {
        line = line.Replace("\r", "").Replace("\n", " ").Replace("\t", " ");
        if (line.Length == 0) { yield return ""; yield break; }
        for (var i = 0; i < line.Length; i += MaxLineChars)
            yield return (i == 0 ? "" : "    ") + line.Substring(i, Math.Min(MaxLineChars, line.Length - i));
    }

    private static string Escape(string text)
    {
        var sb = new StringBuilder();
        foreach (var c in text ?? "")
        {
            if (c is '(' or ')' or '\\') sb.Append('\\').Append(c);
            else if (c < 32) sb.Append(' ');
            else if (c > 255) sb.Append('?');
            else sb.Append(c);
        }
        return sb.ToString();
    }

    private static byte[] Latin1(string s) => Encoding.Latin1.GetBytes(s);
}
