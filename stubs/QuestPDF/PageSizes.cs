// Stand-in for the QuestPDF package's page sizes, which no registry here serves.
namespace QuestPDF.Helpers
{
    /// <summary>
    /// A page's width and height, in points.
    /// </summary>
    public class PageSize
    {
        public float Width { get; }

        public float Height { get; }

        public PageSize(float width, float height)
        {
            this.Width = width;
            this.Height = height;
        }
    }

    public static class PageSizes
    {
        private const float PointsPerMillimetre = 72 / 25.4f;

        public static PageSize A4 { get; } = new PageSize(210 * PointsPerMillimetre, 297 * PointsPerMillimetre);
    }
}
