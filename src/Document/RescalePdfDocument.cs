/*
 * Builds a QuestPDF document with one A4 page per added image. AddImage re-encodes each bitmap as
 * JPEG into a memory stream and queues it with its name. Save passes this instance to QuestPDF,
 * which calls back into GetMetadata and Compose. The streams stay open until Dispose, so Save must
 * run before Dispose.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace Emzi0767.MassMediaResizer6.Document
{
    public sealed class RescalePdfDocument : RescaleDocumentBase, IDocument
    {
        /// <summary>
        /// Insertion order becomes page order, and this instance owns the streams.
        /// </summary>
        public List<(Stream Image, string Name)> Images { get; }

        /// <summary>
        /// Blank space on every side of each page, in centimetres.
        /// </summary>
        public float Margins { get; }

        public RescalePdfDocument(float margins)
            : base(RescaleDocumentType.Pdf)
        {
            this.Margins = margins;
            this.Images = new List<(Stream, string)>();
        }

        public override void AddImage(Bitmap bitmap, string name)
        {
            var imgStream = new MemoryStream();
            bitmap.Save(imgStream, Utilities.JpegCodec, Utilities.JpegHQ);
            // Rewind so QuestPDF reads the JPEG from its first byte, not from the end where Save
            // left the position.
            imgStream.Seek(0, SeekOrigin.Begin);

            this.Images.Add((imgStream, name));
        }

        public override void Save(Stream target)
            => this.GeneratePdf(target);

        public override void Dispose()
        {
            foreach (var (stream, _) in this.Images)
                stream.Dispose();
        }

        DocumentMetadata IDocument.GetMetadata()
        {
            return new DocumentMetadata
            {
                Title = "Converted using MassMediaResizer 6",
                Creator = "MassMediaResizer 6 by Emzi0767 <https://repo.example/MassMediaResizer> using QuestPDF",
                Producer = "MassMediaResizer 6 by Emzi0767 <https://repo.example/MassMediaResizer> using QuestPDF"
            };
        }

        void IDocument.Compose(IDocumentContainer container)
        {
            // One page per image, so three added images give three pages; with no images, Compose
            // adds no pages.
            foreach (var (image, imageName) in this.Images)
                container.Page(page => {
                    page.Size(PageSizes.A4);
                    page.PageColor("#ffffff");
                    page.Margin(this.Margins, Unit.Centimetre);
                    page.Content().Element(content => this.ComposeContent(content, image, imageName));
                });
        }

        private void ComposeContent(IContainer container, Stream image, string imageName)
        {
            // A single stretched, centred cell fills the page's content area, and FitArea scales
            // the image to fit inside it without distorting its proportions.
            container.Table(table => {
                table.ColumnsDefinition(columns => {
                    columns.RelativeColumn(1);
                });

                table.Cell()
                    .ExtendVertical()
                    .ExtendHorizontal()
                    .AlignMiddle()
                    .AlignCenter()
                    .Image(image, ImageScaling.FitArea);
            });
        }
    }
}
