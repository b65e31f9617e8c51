using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Emzi0767.MassMediaResizer6
{
    /// <summary>
    /// A half-transparent copy of a dragged list item, its top-left corner at a point in the
    /// coordinates of the list that holds the item.
    /// </summary>
    public sealed class RescaleItemAdorner : Adorner
    {
        private readonly VisualBrush _brush;
        private Point _position;

        public RescaleItemAdorner(UIElement adornedElement, Point position)
            : base(adornedElement)
        {
            this._brush = new VisualBrush(adornedElement) { Opacity = 0.5 };
            this._position = position;
            // The drop must reach the item under the cursor, not this copy.
            this.IsHitTestVisible = false;
        }

        /// <summary>
        /// Moves the copy's top-left corner to a new point in the list's coordinates.
        /// </summary>
        public void UpdatePosition(Point position)
        {
            this._position = position;
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // An adorner draws in the adorned item's coordinates, and the item may have scrolled
            // since the drag began, so the point is translated at each render.
            var list = ItemsControl.ItemsControlFromItemContainer(this.AdornedElement);
            var topLeft = list.TranslatePoint(this._position, this.AdornedElement);
            drawingContext.DrawRectangle(this._brush, null, new Rect(topLeft, this.AdornedElement.RenderSize));
        }
    }
}
