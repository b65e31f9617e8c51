using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using drawing = System.Drawing.Imaging;
using drawingc = System.Drawing.Color;
using System.Windows.Threading;
using System.Globalization;
using System.Runtime.InteropServices;
using System.IO;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;


namespace Emzi0767.MassMediaResizer6 {
    /// <summary>
    /// Represents an file item in the queue.
    /// </summary>
    public sealed class RescaleItem : IDisposable, INotifyPropertyChanged {
        private readonly Dispatcher _dispatcher;
        private static CultureInfo Culture { get; } = new CultureInfo("en-US");

        /// <summary>
        /// Gets the original file represented by this item.
        /// </summary>
        public FileInfo OriginalFile { get; }

        /// <summary>
        /// Gets the name of this item.
        /// </summary>
        public string Name => this.OriginalFile.Name;

        /// <summary>
        /// Gets the byte length of the item.
        /// </summary>
        public long Length => this.OriginalFile.Length;

        /// <summary>
        /// Gets the human-friendly byte length of the item.
        /// </summary>
        public string Size {
            get {
                double l = this.Length;
                string[] sfs = { "", "K", "M", "G", "T" };
                var j = 0;
                // Divides by 1024 while the value is at least 900, stopping at index 3, so GiB is
                // the largest unit shown. Example: 1,500,000 bytes becomes 1464.84 and then 1.43,
                // giving "1.43 MiB". A 950-byte file shows as "0.93 KiB".
                for (; l >= 900d && j < (sfs.Length - 2); l /= 1024d, j++);

                // The fixed en-US culture keeps separators the same on every system. "i" marks
                // binary prefixes, and plain bytes get only "B".
                return l.ToString("#,##0.00", Culture) + " " + sfs[j] + (j != 0 ? "i" : "") + "B";
            }
        }

        /// <summary>
        /// Gets the bitmap of thumbnail for the image.
        /// </summary>
        public Bitmap ThumbnailBitmap { get; private set; }

        /// <summary>
        /// Gets the actual resized bitmap.
        /// </summary>
        public Bitmap RescaledBitmap { get; private set; }

        /// <summary>
        /// Gets the thumbnail for the image.
        /// </summary>
        public ImageSource Thumbnail { get; private set; }

        /// <summary>
        /// Gets whether this item has been prepared.
        /// This will also perform the transformations required, if any.
        /// </summary>
        public bool IsPrepared { get; private set; }

        /// <summary>
        /// Gets or sets whether the item is checked for conversion.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Gets the source format for the image.
        /// </summary>
        public RescaleFormat SourceFormat { get; private set; }

        /// <summary>
        /// Creates a new rescale item with specified file and dispatcher.
        /// This must be run on the same thread as UI!
        /// </summary>
        /// <param name="fi">File to create the item out of.</param>
        /// <param name="dispatcher">Dispatcher to use for UI updating.</param>
        public RescaleItem(FileInfo fi, Dispatcher dispatcher) {
            this.OriginalFile = fi;
            this.IsPrepared = false;
            this._dispatcher = dispatcher;
            this.OnPropertyChanged(nameof(this.OriginalFile), nameof(this.Name), nameof(this.Length), nameof(this.Size), nameof(this.IsPrepared));
        }

        /// <summary>
        /// Prepares the file for rescaling, performing transformations, creating thumbnails, etc.
        /// This shouldn't be run on the same thread as UI.
        /// </summary>
        public void Prepare() {
            using var fs = this.OriginalFile.OpenRead();
            // GDI+ needs the source stream open for as long as the image is used. Both usings end
            // together at the end of the method, after the last use of img.
            using var img = Image.FromStream(fs) as Bitmap;

            // Formats not listed here leave SourceFormat unchanged.
            if (img.RawFormat.Guid == drawing.ImageFormat.Jpeg.Guid)
                this.SourceFormat = RescaleFormat.Jpeg;
            else if (img.RawFormat.Guid == drawing.ImageFormat.Png.Guid)
                this.SourceFormat = RescaleFormat.Png;
            else if (img.RawFormat.Guid == drawing.ImageFormat.Gif.Guid)
                this.SourceFormat = RescaleFormat.Gif;
            else if (img.RawFormat.Guid == drawing.ImageFormat.Bmp.Guid)
                this.SourceFormat = RescaleFormat.Bmp;
            else if (img.RawFormat.Guid == drawing.ImageFormat.Tiff.Guid)
                this.SourceFormat = RescaleFormat.Tiff;

            // Orientation is corrected before any drawing, so the thumbnail and its fit rectangle
            // use the upright dimensions.
            var rmode = Utilities.ComputeRotationMode(img);
            if (rmode != RotateFlipType.RotateNoneFlipNone)
                img.RotateFlip(rmode);

            // The thumbnail is a fixed 64×64 canvas. Fit mode places the image inside it, and the
            // uncovered margins stay transparent.
            this.ThumbnailBitmap = new Bitmap(64, 64, drawing.PixelFormat.Format32bppPArgb);
            this.ThumbnailBitmap.MakeTransparent();
            using (var g = Graphics.FromImage(this.ThumbnailBitmap)) {
                g.CompositingMode = CompositingMode.SourceOver;
                g.CompositingQuality = CompositingQuality.HighSpeed;
                g.InterpolationMode = InterpolationMode.Low;
                g.SmoothingMode = SmoothingMode.None;

                g.Clear(drawingc.Transparent);
                g.DrawImage(img, Utilities.CalculateTargetRectangle(img.Size, this.ThumbnailBitmap.Size, RescaleMode.Fit), new Rectangle(Point.Empty, img.Size), GraphicsUnit.Pixel);
            }

            // The image source copies the GDI bitmap, whose handle is then deleted.
            var hbitmap = this.ThumbnailBitmap.GetHbitmap();
            this.Thumbnail = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(this.ThumbnailBitmap.Width, this.ThumbnailBitmap.Height));
            Win32.DeleteObject(hbitmap);
            // Freezing lets an ImageSource created on this worker thread be used by the UI thread.
            this.Thumbnail.Freeze();

            this.IsPrepared = true;
            this.OnPropertyChanged(nameof(this.ThumbnailBitmap), nameof(this.Thumbnail));
        }

        /// <summary>
        /// Rescales the image by specified measurements.
        /// </summary>
        /// <param name="target">Measurements to rescale by.</param>
        /// <param name="mode">Rescaling mode to use.</param>
        public void Rescale(Size target, RescaleMode mode) {
            using var fs = this.OriginalFile.OpenRead();
            using var img = Image.FromStream(fs) as Bitmap;

            var rmode = Utilities.ComputeRotationMode(img);
            if (rmode != RotateFlipType.RotateNoneFlipNone)
                img.RotateFlip(rmode);

            // When mode is the enum's default value, the canvas keeps the source size. Otherwise
            // it starts at the requested target.
            Size ts = mode != default(RescaleMode) ? target : img.Size;
            Rectangle tr = Utilities.CalculateTargetRectangle(img.Size, target, mode);
            // In Width and Height modes the canvas shrinks to the computed rectangle, so the side
            // that was not requested follows the image's proportions.
            if (mode == RescaleMode.Width || mode == RescaleMode.Height)
                ts = tr.Size;

            // Graphics can't draw on an indexed format (GIFs, palette PNGs), so such a source gets
            // a 32-bit ARGB canvas instead.
            var bmp = new Bitmap(ts.Width, ts.Height, (img.PixelFormat & drawing.PixelFormat.Indexed) != 0 ? drawing.PixelFormat.Format32bppArgb : img.PixelFormat);
            // These pixel formats are treated as carrying alpha. Their uncovered area is cleared
            // to transparent, and every other format gets a black background.
            var transparency = bmp.PixelFormat == drawing.PixelFormat.Format32bppArgb || bmp.PixelFormat == drawing.PixelFormat.Format32bppPArgb || bmp.PixelFormat == drawing.PixelFormat.Format16bppArgb1555;
            if (transparency)
                bmp.MakeTransparent();
            using (var g = Graphics.FromImage(bmp)) {
                g.CompositingMode = CompositingMode.SourceOver;
                g.CompositingQuality = CompositingQuality.HighSpeed;
                g.InterpolationMode = InterpolationMode.Low;
                g.SmoothingMode = SmoothingMode.None;

                if (transparency)
                    g.Clear(drawingc.Transparent);
                else
                    g.Clear(drawingc.Black);
                g.DrawImage(img, tr);
            }

            // The new bitmap does not depend on the source stream, which is closed on return. This
            // item owns the bitmap and releases it in Dispose.
            this.RescaledBitmap = bmp;
        }

        #pragma warning disable CS1591
        /// <summary>
        /// Releases both GDI+ bitmaps. The frozen Thumbnail image is not touched.
        /// </summary>
        public void Dispose() {
            this.ThumbnailBitmap?.Dispose();
            this.RescaledBitmap?.Dispose();
        }
        #pragma warning restore CS1591

        private void OnPropertyChanged(params string[] props) {
            // Dispatcher.Invoke is synchronous. The calling thread, such as one running Prepare,
            // blocks until the UI thread has raised the events. The UI thread must therefore not
            // wait on that thread, or neither can proceed.
            this._dispatcher.Invoke(new Action<string[]>(this.OnPropertyChangeDispatch), new object[] { props });
        }

        private void OnPropertyChangeDispatch(string[] props) {
            if (this.PropertyChanged != null)
                foreach (var prop in props)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Returns a string representation of this item, consisting of file name and size.
        /// </summary>
        /// <returns>A string representation of this item.</returns>
        public override string ToString() {
            return $"{this.Name}; {this.Size}";
        }

        /// <summary>
        /// Occurs when any property of this item changes.
        /// This event is thread-safe.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
