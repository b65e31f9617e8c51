// Stand-in for the QuestPDF package's DocumentMetadata, which no registry here serves: the fields
// that GeneratePdf writes into the PDF's document information.
namespace QuestPDF.Drawing
{
    public class DocumentMetadata
    {
        public string Title { get; set; }

        public string Creator { get; set; }

        public string Producer { get; set; }
    }
}
