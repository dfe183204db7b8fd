// Stand-in for the EvoPdf HTML-to-PDF converter (namespace EvoPdf): HtmlToPdfConverter returns a valid PDF holding the HTML's text, with header/footer text and lines.
using System;
using System.Collections.Generic;
using System.Drawing;
using evohtmltopdf;

namespace EvoPdf
{
    public class PdfPageSize
    {
        public PdfPageSize(float width, float height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>In points (1/72 inch).</summary>
        public float Width { get; set; }
        public float Height { get; set; }

        public static PdfPageSize A4 => new PdfPageSize(595f, 842f);
    }

    public class PdfDocumentOptions
    {
        public PdfPageSize PdfPageSize { get; set; } = PdfPageSize.A4;
        public float LeftMargin { get; set; } = 36f;
        public float RightMargin { get; set; } = 36f;
        public float TopMargin { get; set; } = 36f;
        public float BottomMargin { get; set; } = 36f;
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
    }

    /// <summary>Something drawn in a header or footer.</summary>
    public abstract class PageElement
    {
    }

    public class HtmlToPdfElement : PageElement
    {
        public HtmlToPdfElement(string htmlString, string baseUrl)
        {
            HtmlString = htmlString;
            BaseUrl = baseUrl;
        }

        public string HtmlString { get; }
        public string BaseUrl { get; }
        /// <summary>
        /// FitHeight and HtmlViewerWidth are stored but never used in rendering here; EvoPdf lays
        /// the HTML out at the viewer width.
        /// </summary>
        public bool FitHeight { get; set; }
        public int HtmlViewerWidth { get; set; } = 1024;
    }

    public class LineElement : PageElement
    {
        public LineElement(float x1, float y1, float x2, float y2)
        {
            X1 = x1; Y1 = y1; X2 = x2; Y2 = y2;
        }

        public float X1 { get; }
        public float Y1 { get; }
        public float X2 { get; }
        public float Y2 { get; }
        public Color ForeColor { get; set; } = Color.Black;
    }

    public class PdfHeaderOptions
    {
        internal readonly List<PageElement> Elements = new List<PageElement>();
        public float HeaderHeight { get; set; } = 50f;
        public void AddElement(PageElement element) => Elements.Add(element);
    }

    public class PdfFooterOptions
    {
        internal readonly List<PageElement> Elements = new List<PageElement>();
        public float FooterHeight { get; set; } = 50f;
        public void AddElement(PageElement element) => Elements.Add(element);
    }

    /// <summary>One page being rendered; the handler of BeforeRenderPdfPageEvent may hide its header or footer.</summary>
    public class PdfPage
    {
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
    }

    public class BeforeRenderPdfPageParams
    {
        internal BeforeRenderPdfPageParams(PdfPage page, int pageNumber, int pageCount)
        {
            Page = page;
            PageNumber = pageNumber;
            PageCount = pageCount;
        }

        public PdfPage Page { get; }
        /// <summary>1-based.</summary>
        public int PageNumber { get; }
        public int PageCount { get; }
    }

    public delegate void BeforeRenderPdfPageDelegate(BeforeRenderPdfPageParams eventParams);

    public class HtmlToPdfConverter
    {
        private const float FontSize = 10f;
        private const float Leading = 12f;

        /// <summary>
        /// Never read here, so no license is checked, unlike EvoPdf.
        /// </summary>
        public string LicenseKey { get; set; }
        public PdfDocumentOptions PdfDocumentOptions { get; } = new PdfDocumentOptions();
        public PdfHeaderOptions PdfHeaderOptions { get; } = new PdfHeaderOptions();
        public PdfFooterOptions PdfFooterOptions { get; } = new PdfFooterOptions();

        public event BeforeRenderPdfPageDelegate BeforeRenderPdfPageEvent;

        /// <summary>Renders the HTML's text (tags stripped) into a PDF document and returns its bytes.</summary>
        public byte[] ConvertHtml(string htmlString, string baseUrl)
        {
            // The baseUrl argument is ignored, so relative links, images and style sheets are
            // never fetched; EvoPdf resolves them against it.
            var o = PdfDocumentOptions;
            float pageWidth = o.PdfPageSize.Width, pageHeight = o.PdfPageSize.Height;
            float textWidth = pageWidth - o.LeftMargin - o.RightMargin;
            float headerHeight = o.ShowHeader ? PdfHeaderOptions.HeaderHeight : 0f;
            float footerHeight = o.ShowFooter ? PdfFooterOptions.FooterHeight : 0f;
            float bodyTop = pageHeight - o.TopMargin - headerHeight;
            float bodyBottom = o.BottomMargin + footerHeight;
            int linesPerPage = Math.Max(1, (int)((bodyTop - bodyBottom) / Leading));

            var bodyLines = HtmlTextExtractor.Lines(htmlString, textWidth, FontSize);
            var pages = new List<List<string>>();
            for (int i = 0; i < bodyLines.Count; i += linesPerPage)
                pages.Add(bodyLines.GetRange(i, Math.Min(linesPerPage, bodyLines.Count - i)));
            if (pages.Count == 0) pages.Add(new List<string>());

            var doc = new PdfTextDocument(pageWidth, pageHeight);
            for (int n = 0; n < pages.Count; n++)
            {
                var page = new PdfPage { ShowHeader = o.ShowHeader, ShowFooter = o.ShowFooter };
                BeforeRenderPdfPageEvent?.Invoke(new BeforeRenderPdfPageParams(page, n + 1, pages.Count));

                var content = doc.NewPage();
                float y = bodyTop - FontSize;
                foreach (var line in pages[n])
                {
                    // Body lines all use one size of Helvetica at the left margin, whatever the
                    // HTML's fonts, colours or alignment.
                    content.Text(o.LeftMargin, y, FontSize, line);
                    y -= Leading;
                }
                if (page.ShowHeader)
                    DrawElements(content, PdfHeaderOptions.Elements, o.LeftMargin, pageHeight - o.TopMargin, PdfHeaderOptions.HeaderHeight, textWidth);
                if (page.ShowFooter)
                    DrawElements(content, PdfFooterOptions.Elements, o.LeftMargin, o.BottomMargin + PdfFooterOptions.FooterHeight, PdfFooterOptions.FooterHeight, textWidth);
            }
            return doc.ToBytes();
        }

        /// <summary>Draws header or footer elements in the band whose top edge is at <paramref name="top"/>;
        /// element coordinates are relative to the band's top-left corner, y growing downwards.</summary>
        private static void DrawElements(PdfTextContent content, List<PageElement> elements, float left, float top, float height, float width)
        {
            float y = top - FontSize;
            foreach (var element in elements)
            {
                if (element is HtmlToPdfElement html)
                {
                    foreach (var line in HtmlTextExtractor.Lines(html.HtmlString, width, FontSize))
                    {
                        // Text running past the band's height is cut off rather than scaled down
                        // to fit.
                        if (y < top - height) break;
                        content.Text(left, y, FontSize, line);
                        y -= Leading;
                    }
                }
                else if (element is LineElement l)
                {
                    content.Line(left + l.X1, top - l.Y1, left + l.X2, top - l.Y2, l.ForeColor);
                }
            }
        }
    }
}
