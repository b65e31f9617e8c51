// Stand-in for the QuestPDF package's fluent API, which no registry here serves: only the calls
// that src/Document/RescalePdfDocument.cs makes, building the elements that GeneratePdf draws with
// PDFsharp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using QuestPDF.Elements;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent
{
    public static class DocumentExtensions
    {
        /// <summary>
        /// Writes the document as a PDF, one page for each Page call in Compose; the stream stays
        /// open.
        /// </summary>
        public static void GeneratePdf(this IDocument document, Stream stream)
        {
            var container = new DocumentContainer();
            document.Compose(container);
            var metadata = document.GetMetadata();

            using (var pdf = new PdfDocument())
            {
                pdf.Info.Title = metadata.Title;
                pdf.Info.Creator = metadata.Creator;
                // PDFsharp keeps Producer read-only and names itself there as well on Save.
                pdf.Info.Elements.SetString("/Producer", metadata.Producer);

                foreach (var descriptor in container.Pages)
                {
                    var page = pdf.AddPage();
                    page.Width = XUnit.FromPoint(descriptor.PageSize.Width);
                    page.Height = XUnit.FromPoint(descriptor.PageSize.Height);
                    using (var graphics = XGraphics.FromPdfPage(page))
                        descriptor.Draw(graphics);
                }

                pdf.Save(stream, false);
            }
        }

        public static void Page(this IDocumentContainer container, Action<PageDescriptor> handler)
        {
            var descriptor = new PageDescriptor();
            handler(descriptor);
            ((DocumentContainer)container).Pages.Add(descriptor);
        }

        private sealed class DocumentContainer : IDocumentContainer
        {
            public List<PageDescriptor> Pages { get; } = new List<PageDescriptor>();
        }
    }

    /// <summary>
    /// One page: its size, its colour, and its content inside the margins.
    /// </summary>
    public class PageDescriptor
    {
        private const double PointsPerCentimetre = 72 / 2.54;

        internal PageSize PageSize { get; private set; } = PageSizes.A4;

        private XColor _color = XColors.White;
        private double _margin;
        private readonly Container _content = new Container();

        public void Size(PageSize size)
            => this.PageSize = size;

        /// <summary>
        /// Takes the colour as "#rrggbb".
        /// </summary>
        public void PageColor(string color)
            => this._color = XColor.FromArgb(int.Parse(color.Substring(1), NumberStyles.HexNumber) | unchecked((int)0xFF000000));

        public void Margin(float value, Unit unit)
            => this._margin = value * PointsPerCentimetre;

        public IContainer Content()
            => this._content;

        internal void Draw(XGraphics graphics)
        {
            graphics.DrawRectangle(new XSolidBrush(this._color), 0, 0, this.PageSize.Width, this.PageSize.Height);
            this._content.Draw(graphics, new XRect(this._margin, this._margin, this.PageSize.Width - 2 * this._margin, this.PageSize.Height - 2 * this._margin));
        }
    }

    public static class ElementExtensions
    {
        public static void Element(this IContainer container, Action<IContainer> handler)
            => handler(Attach(container, new Container()));

        public static IContainer ExtendVertical(this IContainer container)
            => Attach(container, new Extend(false));

        public static IContainer ExtendHorizontal(this IContainer container)
            => Attach(container, new Extend(true));

        public static IContainer AlignMiddle(this IContainer container)
            => Attach(container, new Alignment(false));

        public static IContainer AlignCenter(this IContainer container)
            => Attach(container, new Alignment(true));

        /// <summary>
        /// Reads the picture from the stream now; FitArea is the only scaling.
        /// </summary>
        public static void Image(this IContainer container, Stream stream, ImageScaling scaling)
            => Attach(container, new Image(stream));

        public static void Table(this IContainer container, Action<TableDescriptor> handler)
            => handler(new TableDescriptor(Attach(container, new Table())));

        private static T Attach<T>(IContainer container, T element)
            where T : Element
        {
            ((Container)container).Child = element;
            return element;
        }
    }

    public class TableDescriptor
    {
        private readonly Table _table;

        internal TableDescriptor(Table table)
            => this._table = table;

        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler)
            => handler(new TableColumnsDefinitionDescriptor(this._table));

        /// <summary>
        /// Adds the next cell, left to right and then row by row.
        /// </summary>
        public IContainer Cell()
        {
            var cell = new Container();
            this._table.Cells.Add(cell);
            return cell;
        }
    }

    public class TableColumnsDefinitionDescriptor
    {
        private readonly Table _table;

        internal TableColumnsDefinitionDescriptor(Table table)
            => this._table = table;

        /// <summary>
        /// Adds a column whose width is its share of the sum of all relative sizes.
        /// </summary>
        public void RelativeColumn(float size)
            => this._table.Columns.Add(size);
    }
}
