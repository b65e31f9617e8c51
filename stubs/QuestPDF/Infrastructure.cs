// Stand-in for the QuestPDF package's document interfaces, which no registry here serves: only the
// members that src/Document/RescalePdfDocument.cs calls.
using QuestPDF.Drawing;

namespace QuestPDF.Infrastructure
{
    /// <summary>
    /// A document that GeneratePdf writes: its metadata, and its pages as Compose adds them.
    /// </summary>
    public interface IDocument
    {
        DocumentMetadata GetMetadata();

        void Compose(IDocumentContainer container);
    }

    /// <summary>
    /// Takes the pages of a document, in the order they are added.
    /// </summary>
    public interface IDocumentContainer
    {
    }

    /// <summary>
    /// A slot of the layout that holds one element.
    /// </summary>
    public interface IContainer
    {
    }

    public enum Unit
    {
        Centimetre,
    }

    public enum ImageScaling
    {
        /// <summary>
        /// The largest size that keeps the picture's proportions inside the space given.
        /// </summary>
        FitArea,
    }
}
