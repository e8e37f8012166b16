/*
 * Stands in for QuestPDF's layout, with only the containers that src/ResumeGenerator.cs calls.
 * Each fluent call puts an element into a slot and hands on the slot inside it. Place lays an
 * element out at a position and width, records what it draws as pieces, and returns its height:
 * column items stack in call order, paddings add space, centring uses the content's own width,
 * a bottom border draws a rule in its colour below its content, a row gives auto cells their
 * content's width and shares the rest among relative cells, and text wraps at spaces and breaks
 * at newlines, each line as high as its largest font times its line height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PdfSharpCore.Drawing;
using PdfSharpCore.Utils;
using QuestPDF.Infrastructure;

namespace QuestPDF.Infrastructure
{
    public interface IContainer { }

    /// <summary>Unset values come from the page's default style.</summary>
    public record TextStyle(float? Size = null, string? Family = null, string? Color = null, bool? Bold = null, bool? Italic = null, float? LineHeight = null)
    {
        internal static readonly TextStyle Default = new(12, "Arial", "#000000", false, false);

        internal TextStyle Over(TextStyle parent) => new(Size ?? parent.Size, Family ?? parent.Family, Color ?? parent.Color,
            Bold ?? parent.Bold, Italic ?? parent.Italic, LineHeight ?? parent.LineHeight);
    }

    /// <summary>Something drawn, between Top and Bottom of the laid-out content.</summary>
    internal record Piece(double Top, double Bottom, Action<XGraphics> Draw);

    internal class Layout
    {
        internal readonly XGraphics Measure;
        internal readonly TextStyle Style;
        internal readonly List<Piece> Pieces = new();

        internal Layout(XGraphics measure, TextStyle style) { Measure = measure; Style = style; }

        private static readonly FontResolver Fonts = new() { NullIfFontNotFound = true };

        /// <summary>
        /// A family the machine lacks, such as Arial on Linux, is drawn in DejaVu Sans; PdfSharpCore
        /// alone would take one fixed face for it, losing bold and italic.
        /// </summary>
        internal static XFont Font(TextStyle style) =>
            new(Fonts.ResolveTypeface(style.Family, false, false) != null ? style.Family : "DejaVu Sans", style.Size!.Value,
                (style.Bold == true ? XFontStyle.Bold : 0) | (style.Italic == true ? XFontStyle.Italic : 0));

        internal static XColor Color(string hex) => XColor.FromArgb(0xFF000000 | Convert.ToUInt32(hex.TrimStart('#'), 16));
    }

    internal abstract class Element
    {
        /// <summary>Records what the element draws at (x, y) within width, and returns its height.</summary>
        internal abstract double Place(Layout layout, double x, double y, double width);

        /// <summary>The widest the element would be with no limit.</summary>
        internal abstract double NaturalWidth(Layout layout);
    }

    internal class Slot : Element, IContainer
    {
        internal readonly Element? Parent;
        internal Element? Child;

        internal Slot(Element? parent) { Parent = parent; }

        internal override double Place(Layout layout, double x, double y, double width) => Child?.Place(layout, x, y, width) ?? 0;
        internal override double NaturalWidth(Layout layout) => Child?.NaturalWidth(layout) ?? 0;
    }

    internal abstract class Wrapper : Element
    {
        internal readonly Slot Inner;

        protected Wrapper() { Inner = new Slot(this); }

        internal override double NaturalWidth(Layout layout) => Inner.NaturalWidth(layout);
    }

    internal class Padding(float top, float bottom) : Wrapper
    {
        internal override double Place(Layout layout, double x, double y, double width) => top + Inner.Place(layout, x, y + top, width) + bottom;
    }

    internal class AlignCenter : Wrapper
    {
        internal override double Place(Layout layout, double x, double y, double width)
        {
            double contentWidth = Math.Min(Inner.NaturalWidth(layout), width);
            return Inner.Place(layout, x + (width - contentWidth) / 2, y, contentWidth);
        }
    }

    internal class BorderBottom(float thickness) : Wrapper
    {
        internal string Color = "#000000";

        internal override double Place(Layout layout, double x, double y, double width)
        {
            double bottom = y + Inner.Place(layout, x, y, width);
            var pen = new XPen(Layout.Color(Color), thickness);
            layout.Pieces.Add(new Piece(bottom, bottom + thickness, g => g.DrawLine(pen, x, bottom + thickness / 2, x + width, bottom + thickness / 2)));
            return bottom + thickness - y;
        }
    }

    internal class Column(List<Slot> items) : Element
    {
        internal override double Place(Layout layout, double x, double y, double width)
        {
            double height = 0;
            foreach (var item in items) height += item.Place(layout, x, y + height, width);
            return height;
        }

        internal override double NaturalWidth(Layout layout) => items.Select(i => i.NaturalWidth(layout)).DefaultIfEmpty(0).Max();
    }

    /// <summary>Relative is null for an auto cell, else the cell's share of the width left over.</summary>
    internal class Row(List<(Slot Cell, float? Relative)> cells) : Element
    {
        internal override double Place(Layout layout, double x, double y, double width)
        {
            var autoWidths = cells.Select(c => c.Relative == null ? c.Cell.NaturalWidth(layout) : 0).ToList();
            double left = Math.Max(0, width - autoWidths.Sum()), shares = cells.Sum(c => c.Relative ?? 0), height = 0;
            for (int i = 0; i < cells.Count; i++)
            {
                double cellWidth = cells[i].Relative is float share ? left * share / shares : autoWidths[i];
                height = Math.Max(height, cells[i].Cell.Place(layout, x, y, cellWidth));
                x += cellWidth;
            }
            return height;
        }

        internal override double NaturalWidth(Layout layout) => cells.Sum(c => c.Cell.NaturalWidth(layout));
    }

    internal class Span(string text)
    {
        internal readonly string Text = text;
        internal TextStyle Style = new();
    }

    internal class Text(List<Span> spans) : Element
    {
        private record Word(string Value, XFont Font, TextStyle Style, double Width);

        /// <summary>
        /// Splits the spans into words, runs of spaces and newlines, and wraps them into lines of at
        /// most width. Used is the width taken on the current line; it stays 0 until a word is
        /// placed there, since spaces at the start of a line are dropped.
        /// </summary>
        private List<List<Word>> Lines(Layout layout, double width)
        {
            var lines = new List<List<Word>> { new() };
            double used = 0;
            foreach (var span in spans)
            {
                var style = span.Style.Over(layout.Style);
                var font = Layout.Font(style);
                foreach (Match token in Regex.Matches(span.Text, @"\n| +|[^ \n]+"))
                {
                    var line = lines[^1];
                    if (token.Value == "\n") { lines.Add(new() { new Word("", font, style, 0) }); used = 0; continue; }
                    if (token.Value[0] == ' ' && used == 0) continue;
                    double wordWidth = layout.Measure.MeasureString(token.Value, font).Width;
                    if (token.Value[0] != ' ' && used > 0 && used + wordWidth > width)
                    {
                        while (line[^1].Value[0] == ' ') line.RemoveAt(line.Count - 1);
                        lines.Add(line = new());
                        used = 0;
                    }
                    line.Add(new Word(token.Value, font, style, wordWidth));
                    used += wordWidth;
                }
            }
            return lines;
        }

        internal override double NaturalWidth(Layout layout) => Lines(layout, double.MaxValue).Max(l => l.Sum(w => w.Width));

        internal override double Place(Layout layout, double x, double y, double width)
        {
            double top = y;
            foreach (var line in Lines(layout, width).Where(l => l.Count > 0))
            {
                double height = line.Max(w => w.Style.LineHeight is float factor ? w.Font.Size * factor : w.Font.GetHeight());
                double ascent = line.Max(w => w.Font.Size * w.Font.Metrics.Ascent / w.Font.Metrics.UnitsPerEm);
                double natural = line.Max(w => w.Font.GetHeight());
                double baseline = top + (height - natural) / 2 + ascent, left = x;
                foreach (var word in line)
                {
                    double wordX = left;
                    var brush = new XSolidBrush(Layout.Color(word.Style.Color!));
                    layout.Pieces.Add(new Piece(top, top + height, g => g.DrawString(word.Value, word.Font, brush, wordX, baseline, XStringFormats.BaseLineLeft)));
                    left += word.Width;
                }
                top += height;
            }
            return top - y;
        }
    }
}

namespace QuestPDF.Fluent
{
    public class ColumnDescriptor
    {
        internal readonly List<Slot> Items = new();

        public IContainer Item()
        {
            var slot = new Slot(null);
            Items.Add(slot);
            return slot;
        }
    }

    public class RowDescriptor
    {
        internal readonly List<(Slot Cell, float? Relative)> Cells = new();

        public IContainer RelativeItem(float size = 1) => Add(size);
        public IContainer AutoItem() => Add(null);

        private Slot Add(float? relative)
        {
            var slot = new Slot(null);
            Cells.Add((slot, relative));
            return slot;
        }
    }

    public class TextDescriptor
    {
        internal readonly List<Span> Spans = new();

        public TextSpanDescriptor Span(string text)
        {
            var span = new Span(text);
            Spans.Add(span);
            return new TextSpanDescriptor(span);
        }
    }

    public class TextSpanDescriptor
    {
        private readonly Span _span;

        internal TextSpanDescriptor(Span span) { _span = span; }

        public TextSpanDescriptor FontSize(float value) => Set(_span.Style with { Size = value });
        public TextSpanDescriptor SemiBold() => Set(_span.Style with { Bold = true });
        public TextSpanDescriptor Italic() => Set(_span.Style with { Italic = true });
        public TextSpanDescriptor LineHeight(float factor) => Set(_span.Style with { LineHeight = factor });

        private TextSpanDescriptor Set(TextStyle style)
        {
            _span.Style = style;
            return this;
        }
    }

    public static class TextStyleExtensions
    {
        public static TextStyle FontSize(this TextStyle style, float value) => style with { Size = value };
        public static TextStyle FontFamily(this TextStyle style, string family) => style with { Family = family };
        public static TextStyle FontColor(this TextStyle style, string color) => style with { Color = color };
    }

    public static class ContainerExtensions
    {
        private static T Put<T>(IContainer container, T element) where T : Element
        {
            ((Slot)container).Child = element;
            return element;
        }

        public static IContainer PaddingTop(this IContainer container, float value) => Put(container, new Padding(value, 0)).Inner;
        public static IContainer PaddingBottom(this IContainer container, float value) => Put(container, new Padding(0, value)).Inner;
        public static IContainer AlignCenter(this IContainer container) => Put(container, new AlignCenter()).Inner;
        public static IContainer BorderBottom(this IContainer container, float value) => Put(container, new BorderBottom(value)).Inner;

        /// <summary>Colours the border that this container lies in.</summary>
        public static IContainer BorderColor(this IContainer container, string color)
        {
            if (((Slot)container).Parent is BorderBottom border) border.Color = color;
            return container;
        }

        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            var column = new ColumnDescriptor();
            handler(column);
            Put(container, new Column(column.Items));
        }

        public static void Row(this IContainer container, Action<RowDescriptor> handler)
        {
            var row = new RowDescriptor();
            handler(row);
            Put(container, new Row(row.Cells));
        }

        public static TextSpanDescriptor Text(this IContainer container, string text)
        {
            var descriptor = new TextDescriptor();
            Put(container, new Text(descriptor.Spans));
            return descriptor.Span(text);
        }

        public static void Text(this IContainer container, Action<TextDescriptor> handler)
        {
            var descriptor = new TextDescriptor();
            handler(descriptor);
            Put(container, new Text(descriptor.Spans));
        }
    }
}
