/*
 * Stands in for QuestPDF, which can't be had here (see README). Only the members that
 * src/ResumeGenerator.cs calls: the licence setting, a document of pages, and each page's size,
 * margin, colour, default text style and content. GeneratePdf lays the content out (Layout.cs) at
 * the page's inner width, starts a new page wherever a drawn piece would run past the bottom
 * margin, and draws every page with PdfSharpCore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    public static class Settings
    {
        /// <summary>The licence the caller declares; no document is generated until it is set.</summary>
        public static LicenseType? License { get; set; }
    }
}

namespace QuestPDF.Infrastructure
{
    public enum LicenseType { Community }

    public interface IDocumentContainer { }
}

namespace QuestPDF.Helpers
{
    /// <summary>A page size in points.</summary>
    public record PageSize(float Width, float Height);

    public static class PageSizes
    {
        public static readonly PageSize Letter = new(612, 792);
    }
}

namespace QuestPDF.Fluent
{
    public class Document : IDocumentContainer
    {
        internal readonly List<PageDescriptor> Pages = new();

        public static Document Create(Action<IDocumentContainer> handler)
        {
            var document = new Document();
            handler(document);
            return document;
        }

        public void GeneratePdf(string filePath)
        {
            if (Settings.License == null)
                throw new InvalidOperationException("Set QuestPDF.Settings.License before generating a document.");
            using var pdf = new PdfDocument();
            foreach (var page in Pages) page.Render(pdf);
            pdf.Save(filePath);
        }
    }

    public static class DocumentExtensions
    {
        public static void Page(this IDocumentContainer container, Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            ((Document)container).Pages.Add(page);
        }
    }

    public class PageDescriptor
    {
        private PageSize _size = PageSizes.Letter;
        private float _margin;
        private string _color = "#ffffff";
        private TextStyle _style = TextStyle.Default;
        private readonly Slot _content = new(null);

        public void Size(PageSize size) => _size = size;
        public void Margin(float value) => _margin = value;
        public void PageColor(string color) => _color = color;
        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => _style = handler(TextStyle.Default);
        public IContainer Content() => _content;

        /// <summary>
        /// Lays the content out as one long strip, then cuts it into pages: a piece that would end
        /// below the bottom margin opens a new page at its own top, unless it already starts a page.
        /// </summary>
        internal void Render(PdfDocument pdf)
        {
            double width = _size.Width - 2 * _margin, height = _size.Height - 2 * _margin;
            var layout = new Layout(XGraphics.CreateMeasureContext(new XSize(_size.Width, _size.Height), XGraphicsUnit.Point, XPageDirection.Downwards), _style);
            _content.Place(layout, 0, 0, width);

            var pages = new List<(double Offset, List<Piece> Pieces)> { (0, new List<Piece>()) };
            foreach (var piece in layout.Pieces.OrderBy(p => p.Top))
            {
                var (offset, _) = pages[^1];
                if (piece.Bottom - offset > height && piece.Top > offset) pages.Add((piece.Top, new List<Piece>()));
                pages[^1].Pieces.Add(piece);
            }

            foreach (var (offset, pieces) in pages)
            {
                var page = pdf.AddPage();
                page.Width = XUnit.FromPoint(_size.Width);
                page.Height = XUnit.FromPoint(_size.Height);
                using var graphics = XGraphics.FromPdfPage(page);
                graphics.DrawRectangle(new XSolidBrush(Layout.Color(_color)), 0, 0, _size.Width, _size.Height);
                graphics.TranslateTransform(_margin, _margin - offset);
                foreach (var piece in pieces) piece.Draw(graphics);
            }
        }
    }
}
