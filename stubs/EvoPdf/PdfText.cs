// Stand-in for the older EvoPdf namespace evohtmltopdf (named by using lines only): holds the text extraction and the hand-written PDF 1.4 writer behind EvoPdf.HtmlToPdfConverter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace evohtmltopdf
{
    /// <summary>Turns HTML into the lines of text a reader would see, wrapped to a width in Helvetica.</summary>
    internal static class HtmlTextExtractor
    {
        /// <summary>
        /// Apart from display: none, no CSS is applied: style sheets, scripts and comments are cut
        /// out, and the text keeps no fonts, colours or positions.
        /// </summary>
        private static readonly Regex Hidden = new Regex(@"<!--.*?-->|<(script|style|head|title)\b[^>]*>.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Compiled);
        private static readonly Regex LineBreak = new Regex(@"<br\s*/?>|</?(p|div|tr|li|h[1-6]|table|thead|tbody|tfoot|ul|ol|dl|dt|dd|section|article|header|footer|nav|blockquote|pre|hr|address|center|form|fieldset)\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex ParagraphEnd = new Regex(@"</(p|h[1-6]|table|ul|ol|dl|blockquote|pre)\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex Cell = new Regex(@"</?(td|th)\b[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex Tag = new Regex(@"<[^>]*>", RegexOptions.Compiled);
        private static readonly Regex Space = new Regex(@"[ \t\r\f\v\u00A0]+", RegexOptions.Compiled);
        private static readonly Regex Undisplayed = new Regex(@"<(\w+)\b[^>]*\bstyle\s*=\s*[""'][^""']*display\s*:\s*none[^>]*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // Helvetica advance widths (1/1000 em) of the characters 32..126.
        private static readonly short[] Widths =
        {
            278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 278, 278, 584, 584, 584, 556,
            1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
            667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556,
            333, 556, 556, 500, 556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556,
            556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584
        };

        public static List<string> Lines(string html, float width, float fontSize)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(html)) return result;

            string text = Hidden.Replace(Displayed(html), " ");
            text = ParagraphEnd.Replace(text, "\n\u0001\n"); // a blank line after a paragraph, heading, table or list
            text = LineBreak.Replace(text, "\n");
            // Table cells are joined by spaces on one line instead of laid out in columns, and
            // images leave nothing behind.
            text = Cell.Replace(text, " ");
            text = Tag.Replace(text, "");
            text = WebUtility.HtmlDecode(text);

            bool blankPending = false;
            foreach (var raw in text.Split('\n'))
            {
                string line = Space.Replace(raw, " ").Trim();
                if (line == "\u0001")
                {
                    blankPending = result.Count > 0;
                    continue;
                }
                if (line.Length == 0) continue;
                if (blankPending) result.Add(string.Empty);
                blankPending = false;
                Wrap(line, width, fontSize, result);
            }
            return result;
        }

        // Drops each element styled display: none, with all it holds, as a renderer shows nothing of it.
        private static string Displayed(string html)
        {
            for (Match m = Undisplayed.Match(html); m.Success; m = Undisplayed.Match(html))
            {
                int end = html.Length, depth = 0;
                if (m.Value.EndsWith("/>") || Regex.IsMatch(m.Groups[1].Value, "^(img|br|hr|input|meta|link)$", RegexOptions.IgnoreCase)) end = m.Index + m.Length;
                else
                    for (Match t = new Regex(@"<(/?)" + m.Groups[1].Value + @"\b[^>]*>", RegexOptions.IgnoreCase).Match(html, m.Index); t.Success; t = t.NextMatch())
                        if (!t.Value.EndsWith("/>") && (depth += t.Groups[1].Value == "/" ? -1 : 1) == 0) { end = t.Index + t.Length; break; }
                html = html.Remove(m.Index, end - m.Index);
            }
            return html;
        }

        private static float Measure(string s, float fontSize)
        {
            float w = 0;
            foreach (char c in s)
                w += c >= 32 && c <= 126 ? Widths[c - 32] : 600;
            return w * fontSize / 1000f;
        }

        private static void Wrap(string line, float width, float fontSize, List<string> into)
        {
            var current = new StringBuilder();
            foreach (var word in line.Split(' '))
            {
                string candidate = current.Length == 0 ? word : current + " " + word;
                if (Measure(candidate, fontSize) <= width)
                {
                    current.Clear().Append(candidate);
                    continue;
                }
                if (current.Length > 0)
                {
                    into.Add(current.ToString());
                    current.Clear();
                }
                // a word wider than the line is cut where it reaches the edge
                string rest = word;
                while (Measure(rest, fontSize) > width && rest.Length > 1)
                {
                    int n = rest.Length - 1;
                    while (n > 1 && Measure(rest.Substring(0, n), fontSize) > width) n--;
                    into.Add(rest.Substring(0, n));
                    rest = rest.Substring(n);
                }
                current.Append(rest);
            }
            if (current.Length > 0) into.Add(current.ToString());
        }
    }

    /// <summary>The content stream of one page: Helvetica text and straight lines.</summary>
    internal sealed class PdfTextContent
    {
        private readonly StringBuilder _ops = new StringBuilder();

        public void Text(float x, float y, float fontSize, string text)
        {
            _ops.Append("BT /F1 ").Append(Num(fontSize)).Append(" Tf ")
                .Append(Num(x)).Append(' ').Append(Num(y)).Append(" Td (")
                .Append(PdfString(text)).Append(") Tj ET\n");
        }

        public void Line(float x1, float y1, float x2, float y2, Color color)
        {
            _ops.Append("q ").Append(Num(color.R / 255f)).Append(' ').Append(Num(color.G / 255f)).Append(' ')
                .Append(Num(color.B / 255f)).Append(" RG 0.75 w ")
                .Append(Num(x1)).Append(' ').Append(Num(y1)).Append(" m ")
                .Append(Num(x2)).Append(' ').Append(Num(y2)).Append(" l S Q\n");
        }

        internal string Operators => _ops.ToString();

        internal static string Num(float v) => Math.Round(v, 2).ToString("0.##", CultureInfo.InvariantCulture);

        /// <summary>The text as a PDF literal string body in WinAnsiEncoding, non-ASCII bytes as octal escapes.</summary>
        private static string PdfString(string s)
        {
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                int b = WinAnsi(c);
                if (b == '(' || b == ')' || b == '\\') sb.Append('\\').Append((char)b);
                else if (b < 32 || b > 126) sb.Append('\\').Append(Convert.ToString(b, 8).PadLeft(3, '0'));
                else sb.Append((char)b);
            }
            return sb.ToString();
        }

        private static int WinAnsi(char c)
        {
            if (c == '\u00A0') return ' ';
            if (c < 0x80 || (c >= 0xA1 && c <= 0xFF)) return c;
            switch (c)
            {
                case '\u20AC': return 0x80; // euro
                case '\u201A': return 0x82;
                case '\u201E': return 0x84;
                case '\u2026': return 0x85; // ellipsis
                case '\u2018': return 0x91;
                case '\u2019': return 0x92;
                case '\u201C': return 0x93;
                case '\u201D': return 0x94;
                case '\u2022': return 0x95; // bullet
                case '\u2013': return 0x96; // en dash
                case '\u2014': return 0x97; // em dash
                case '\u2122': return 0x99; // trade mark
                // Any other character prints as '?', since only the standard Helvetica with
                // WinAnsiEncoding is used and no font is embedded; EvoPdf renders such text.
                default: return '?';
            }
        }
    }

    /// <summary>A PDF 1.4 document of text pages, written by hand: catalog, page tree, one Helvetica font, a content stream per page, xref table.</summary>
    internal sealed class PdfTextDocument
    {
        private readonly float _width, _height;
        private readonly List<PdfTextContent> _pages = new List<PdfTextContent>();

        public PdfTextDocument(float width, float height)
        {
            _width = width;
            _height = height;
        }

        public PdfTextContent NewPage()
        {
            var page = new PdfTextContent();
            _pages.Add(page);
            return page;
        }

        /// <summary>
        /// The streams are written without compression, and the document holds no images, links or
        /// bookmarks.
        /// </summary>
        public byte[] ToBytes()
        {
            // objects: 1 catalog, 2 page tree, 3 font, 4 info, then per page: page, content stream
            var objects = new List<string>();
            var kids = new StringBuilder();
            for (int i = 0; i < _pages.Count; i++) kids.Append(5 + 2 * i).Append(" 0 R ");
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [ " + kids + "] /Count " + _pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            objects.Add("<< /Producer (HTML text to PDF stand-in) /CreationDate (D:" + DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z) >>");
            for (int i = 0; i < _pages.Count; i++)
            {
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + PdfTextContent.Num(_width) + " " + PdfTextContent.Num(_height) + "]"
                    + " /Resources << /Font << /F1 3 0 R >> >> /Contents " + (6 + 2 * i) + " 0 R >>");
                string ops = _pages[i].Operators;
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(ops) + " >>\nstream\n" + ops + "\nendstream");
            }

            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            using (var ms = new MemoryStream())
            {
                void Write(string s) { var b = latin1.GetBytes(s); ms.Write(b, 0, b.Length); }

                Write("%PDF-1.4\n%\u00E2\u00E3\u00CF\u00D3\n");
                var offsets = new long[objects.Count];
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets[i] = ms.Position;
                    Write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }
                long xref = ms.Position;
                var sb = new StringBuilder();
                sb.Append("xref\n0 ").Append(objects.Count + 1).Append('\n');
                sb.Append("0000000000 65535 f \n");
                foreach (var off in offsets) sb.Append(off.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                sb.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R /Info 4 0 R >>\n");
                sb.Append("startxref\n").Append(xref).Append("\n%%EOF\n");
                Write(sb.ToString());
                return ms.ToArray();
            }
        }
    }
}
