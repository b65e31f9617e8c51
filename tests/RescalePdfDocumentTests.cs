using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Emzi0767.MassMediaResizer6.Document;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Emzi0767.MassMediaResizer6.Tests
{
    public class RescalePdfDocumentTests
    {
        private const double A4Width = 595.2756, A4Height = 841.8898, Margin = 2.5 / 2.54 * 72;

        [Fact]
        public void Save_PutsEachPictureOnItsOwnA4PageFittedInsideTheMargins()
        {
            var full = DrawnSizes(0);
            var margins = DrawnSizes(2.5f);

            // The wide picture comes first and spans the width; the tall one spans the height.
            Assert.Equal(A4Width, full[0].Width, 2);
            Assert.Equal(A4Width - 2 * Margin, margins[0].Width, 2);
            Assert.Equal(3, margins[0].Width / margins[0].Height, 2);
            Assert.Equal(A4Height, full[1].Height, 2);
            Assert.Equal(A4Height - 2 * Margin, margins[1].Height, 2);
            Assert.Equal(0.5, margins[1].Width / margins[1].Height, 2);
        }

        /// <summary>
        /// Saves a wide and a tall picture and reads back the size each page draws its image at.
        /// </summary>
        private static List<(double Width, double Height)> DrawnSizes(float margins)
        {
            using var stream = new MemoryStream();
            using (var document = new RescalePdfDocument(margins))
            {
                using (var wide = new Bitmap(300, 100))
                    document.AddImage(wide, "wide.png");
                using (var tall = new Bitmap(100, 200))
                    document.AddImage(tall, "tall.png");
                document.Save(stream);
            }

            stream.Position = 0;
            var pdf = PdfReader.Open(stream, PdfDocumentOpenMode.Import);
            Assert.Equal(2, pdf.PageCount);

            var sizes = new List<(double, double)>();
            foreach (var page in pdf.Pages)
            {
                Assert.Equal(A4Width, page.Width.Point, 2);
                Assert.Equal(A4Height, page.Height.Point, 2);

                // An image is drawn as "w 0 0 h x y cm /Name Do".
                var content = Encoding.ASCII.GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue);
                var drawn = Regex.Matches(content, @"([\d.]+) 0 0 ([\d.]+) [\d.]+ [\d.]+ cm /\w+ Do").Cast<Match>().Single();
                sizes.Add((double.Parse(drawn.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(drawn.Groups[2].Value, CultureInfo.InvariantCulture)));
            }

            return sizes;
        }
    }
}
