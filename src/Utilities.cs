using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Emzi0767.MassMediaResizer6
{
    public static class Utilities
    {
        /// <summary>
        /// The EXIF tag that holds a picture's orientation.
        /// </summary>
        private const int OrientationTag = 0x0112;

        /// <summary>
        /// Gets the JPEG encoder of GDI+.
        /// </summary>
        public static ImageCodecInfo JpegCodec { get; } = ImageCodecInfo.GetImageEncoders().First(xc => xc.FormatID == ImageFormat.Jpeg.Guid);

        /// <summary>
        /// Gets the encoder parameters for JPEGs of high quality.
        /// </summary>
        public static EncoderParameters JpegHQ { get; }

        static Utilities()
        {
            JpegHQ = new EncoderParameters(1);
            JpegHQ.Param[0] = new EncoderParameter(Encoder.Quality, 95L);
        }

        /// <summary>
        /// Builds one entry for each rescale mode, in enum order, from its attribute.
        /// </summary>
        public static IEnumerable<RescaleModeInfo> BuildModeInfoCache()
        {
            foreach (RescaleMode mode in Enum.GetValues(typeof(RescaleMode)))
            {
                var info = typeof(RescaleMode).GetField(mode.ToString()).GetCustomAttribute<RescaleModeInfo>();
                info.Mode = mode;
                yield return info;
            }
        }

        /// <summary>
        /// Builds one entry for each output format, in enum order, from its attribute.
        /// </summary>
        public static IEnumerable<RescaleFormatInfo> BuildFormatInfoCache()
        {
            foreach (RescaleFormat format in Enum.GetValues(typeof(RescaleFormat)))
            {
                var info = typeof(RescaleFormat).GetField(format.ToString()).GetCustomAttribute<RescaleFormatInfo>();
                info.Format = format;
                yield return info;
            }
        }

        public static string GetLocalizedString(string key)
            => Properties.Resources.ResourceManager.GetString(key, Properties.Resources.Culture);

        /// <summary>
        /// Gets the program's folder under the user's Pictures folder; it may not exist yet.
        /// </summary>
        public static DirectoryInfo GetDefaultOutputDirectory()
            => new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "MassMediaResizer6"));

        /// <summary>
        /// Calculates where a picture of the source size is drawn on a canvas for the target size.
        /// Parts that fall outside the canvas are cut off, and parts of the canvas left uncovered
        /// stay empty.
        /// </summary>
        public static Rectangle CalculateTargetRectangle(Size source, Size target, RescaleMode mode)
        {
            double scale;
            switch (mode)
            {
                case RescaleMode.None:
                    return new Rectangle(Point.Empty, source);

                case RescaleMode.Crop:
                    return new Rectangle((target.Width - source.Width) / 2, (target.Height - source.Height) / 2, source.Width, source.Height);

                case RescaleMode.Width:
                    return new Rectangle(0, 0, target.Width, (int)Math.Round(source.Height * (double)target.Width / source.Width));

                case RescaleMode.Height:
                    return new Rectangle(0, 0, (int)Math.Round(source.Width * (double)target.Height / source.Height), target.Height);

                case RescaleMode.Fit:
                    scale = Math.Min(target.Width / (double)source.Width, target.Height / (double)source.Height);
                    break;

                case RescaleMode.Box:
                    scale = Math.Max(target.Width / (double)source.Width, target.Height / (double)source.Height);
                    break;

                case RescaleMode.Coerce:
                    return new Rectangle(Point.Empty, target);

                default:
                    throw new ArgumentOutOfRangeException(nameof(mode));
            }

            // Fit and Box: scaled in proportion and centred on the target.
            var size = new Size((int)Math.Round(source.Width * scale), (int)Math.Round(source.Height * scale));
            return new Rectangle((target.Width - size.Width) / 2, (target.Height - size.Height) / 2, size.Width, size.Height);
        }

        /// <summary>
        /// Gets the rotation and flip that turn a picture upright, from its EXIF orientation.
        /// </summary>
        public static RotateFlipType ComputeRotationMode(Image image)
        {
            if (!image.PropertyIdList.Contains(OrientationTag))
                return RotateFlipType.RotateNoneFlipNone;

            switch (BitConverter.ToUInt16(image.GetPropertyItem(OrientationTag).Value, 0))
            {
                case 2:
                    return RotateFlipType.RotateNoneFlipX;

                case 3:
                    return RotateFlipType.Rotate180FlipNone;

                case 4:
                    return RotateFlipType.Rotate180FlipX;

                case 5:
                    return RotateFlipType.Rotate90FlipX;

                case 6:
                    return RotateFlipType.Rotate90FlipNone;

                case 7:
                    return RotateFlipType.Rotate270FlipX;

                case 8:
                    return RotateFlipType.Rotate270FlipNone;

                default:
                    return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// Gets the image format a rescaled item is saved in: that of the chosen format, or for
        /// Original that of the item's source. Null for the PDF formats, which are not images.
        /// </summary>
        public static ImageFormat GetFormat(RescaleItem item, RescaleFormatInfo format)
        {
            switch (format.Format == RescaleFormat.Original ? SourceFormatOf(item) : format.Format)
            {
                case RescaleFormat.Jpeg:
                    return ImageFormat.Jpeg;

                case RescaleFormat.Png:
                    return ImageFormat.Png;

                case RescaleFormat.Gif:
                    return ImageFormat.Gif;

                case RescaleFormat.Tiff:
                    return ImageFormat.Tiff;

                case RescaleFormat.Bmp:
                    return ImageFormat.Bmp;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads the item only when called, so that GetFormat also runs where RescaleItem's WPF
        /// members can't be loaded, as in the tests under Mono.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static RescaleFormat SourceFormatOf(RescaleItem item)
            => item.SourceFormat;
    }
}
