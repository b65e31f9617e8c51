/*
 * Tags which kind of document a RescaleDocumentBase subclass produces.
 */
namespace Emzi0767.MassMediaResizer6.Document
{
    public enum RescaleDocumentType
    {
        Unknown,
        Pdf,
        Docx,
    }
}
