/*
 * Lists the rescale modes and output formats on offer. Each member carries an attribute with two
 * text keys, a label and a description. Format attributes also hold the output file extension.
 */
namespace Emzi0767.MassMediaResizer6
{
    public enum RescaleMode
    {
        [RescaleModeInfo("ScaleModeNoScaling", "ScaleModeNoScalingDesc")]
        None,

        [RescaleModeInfo("ScaleModeCrop", "ScaleModeCropDesc")]
        Crop,

        [RescaleModeInfo("ScaleModeFitWidth", "ScaleModeFitWidthDesc")]
        Width,

        [RescaleModeInfo("ScaleModeFitHeight", "ScaleModeFitHeightDesc")]
        Height,

        [RescaleModeInfo("ScaleModeFillTarget", "ScaleModeFillTargetDesc")]
        Fit,

        [RescaleModeInfo("ScaleModeFillBox", "ScaleModeFillBoxDesc")]
        Box,

        [RescaleModeInfo("ScaleModeCoerceBox", "ScaleModeCoerceBoxDesc")]
        Coerce,
    }

    public enum RescaleFormat
    {
        /// <summary>
        /// Only this member has a null extension.
        /// </summary>
        [RescaleFormatInfo("FormatNoConversion", null, "FormatNoConversionDesc")]
        Original,

        [RescaleFormatInfo("FormatJpeg", ".jpg", "FormatJpegDesc")]
        Jpeg,

        [RescaleFormatInfo("FormatPng", ".png", "FormatPngDesc")]
        Png,

        [RescaleFormatInfo("FormatGif", ".gif", "FormatGifDesc")]
        Gif,

        [RescaleFormatInfo("FormatTiff", ".tiff", "FormatTiffDesc")]
        Tiff,

        [RescaleFormatInfo("FormatBmp", ".bmp", "FormatBmpDesc")]
        Bmp,

        /// <summary>
        /// All four PDF members map to .pdf, so the extension alone cannot tell them apart.
        /// </summary>
        [RescaleFormatInfo("FormatPdfMulti", ".pdf", "FormatPdfMultiDesc")]
        PdfPerFile,

        [RescaleFormatInfo("FormatPdfMultiMargins", ".pdf", "FormatPdfMultiMarginsDesc")]
        PdfPerFileMargins,

        [RescaleFormatInfo("FormatPdfSingle", ".pdf", "FormatPdfSingleDesc")]
        PdfSingle,

        [RescaleFormatInfo("FormatPdfSingleMargins", ".pdf", "FormatPdfSingleMarginsDesc")]
        PdfSingleMargins,
    }
}
