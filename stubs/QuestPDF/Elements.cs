// Stand-in for the QuestPDF package's layout engine, which no registry here serves: the elements
// that the Fluent calls build, measured and drawn with PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Elements
{
    internal abstract class Element
    {
        /// <summary>
        /// The size the element takes inside the available space.
        /// </summary>
        public abstract XSize Measure(XSize available);

        public abstract void Draw(XGraphics graphics, XRect area);
    }

    /// <summary>
    /// Holds one child, or nothing, and gives it all of its space.
    /// </summary>
    internal class Container : Element, IContainer
    {
        public Element Child { get; set; }

        public override XSize Measure(XSize available)
            => this.Child?.Measure(available) ?? new XSize(0, 0);

        public override void Draw(XGraphics graphics, XRect area)
            => this.Child?.Draw(graphics, area);
    }

    /// <summary>
    /// Takes all of the available width, height, or both, whatever its child needs.
    /// </summary>
    internal sealed class Extend : Container
    {
        private readonly bool _horizontal;

        public Extend(bool horizontal)
            => this._horizontal = horizontal;

        public override XSize Measure(XSize available)
        {
            var size = base.Measure(available);
            return this._horizontal ? new XSize(available.Width, size.Height) : new XSize(size.Width, available.Height);
        }
    }

    /// <summary>
    /// Centres its child along one axis; along the other the child keeps the whole space.
    /// </summary>
    internal sealed class Alignment : Container
    {
        private readonly bool _horizontal;

        public Alignment(bool horizontal)
            => this._horizontal = horizontal;

        public override void Draw(XGraphics graphics, XRect area)
        {
            var size = base.Measure(area.Size);
            if (this._horizontal)
                base.Draw(graphics, new XRect(area.X + (area.Width - size.Width) / 2, area.Y, size.Width, area.Height));
            else
                base.Draw(graphics, new XRect(area.X, area.Y + (area.Height - size.Height) / 2, area.Width, size.Height));
        }
    }

    /// <summary>
    /// A picture at the largest size that keeps its proportions inside the space given.
    /// </summary>
    internal sealed class Image : Element
    {
        private readonly XImage _image;

        public Image(Stream stream)
            => this._image = XImage.FromStream(stream);

        public override XSize Measure(XSize available)
        {
            var scale = Math.Min(available.Width / this._image.PixelWidth, available.Height / this._image.PixelHeight);
            return new XSize(this._image.PixelWidth * scale, this._image.PixelHeight * scale);
        }

        public override void Draw(XGraphics graphics, XRect area)
            => graphics.DrawImage(this._image, new XRect(area.Location, this.Measure(area.Size)));
    }

    /// <summary>
    /// Cells laid out left to right in columns that share the whole width by their relative sizes,
    /// a new row when the columns are full; a row is as high as its highest cell.
    /// </summary>
    internal sealed class Table : Element
    {
        public List<float> Columns { get; } = new List<float>();

        public List<Container> Cells { get; } = new List<Container>();

        public override XSize Measure(XSize available)
            => new XSize(available.Width, this.Layout(available).Select(x => x.Area.Bottom).DefaultIfEmpty(0).Max());

        public override void Draw(XGraphics graphics, XRect area)
        {
            foreach (var (cell, cellArea) in this.Layout(area.Size))
                cell.Draw(graphics, new XRect(area.X + cellArea.X, area.Y + cellArea.Y, cellArea.Width, cellArea.Height));
        }

        private List<(Container Cell, XRect Area)> Layout(XSize available)
        {
            var total = this.Columns.Sum();
            var widths = this.Columns.Select(x => available.Width * x / total).ToList();
            var layout = new List<(Container, XRect)>();
            var top = 0.0;
            for (var row = 0; row * this.Columns.Count < this.Cells.Count; row++)
            {
                var cells = this.Cells.Skip(row * this.Columns.Count).Take(this.Columns.Count).ToList();
                var height = cells.Select((x, i) => x.Measure(new XSize(widths[i], available.Height - top)).Height).Max();

                var left = 0.0;
                for (var i = 0; i < cells.Count; left += widths[i], i++)
                    layout.Add((cells[i], new XRect(left, top, widths[i], height)));

                top += height;
            }

            return layout;
        }
    }
}
