/*
 * Lets the user reorder the rescale list by dragging rows. Mouse-down stores a start point. Once
 * the pointer moves past the system drag distance with the left button held, a floating adorner is
 * laid over the list and a move drag begins. During the drag, feedback events keep the adorner
 * under the pointer and scroll slowly near the list's edges. Dropping on a row moves the dragged
 * item within Items.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Ookii.Dialogs.Wpf;

namespace Emzi0767.MassMediaResizer6
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        private void RescaleItemListView_Drop(object sender, DragEventArgs e)
        {
            var itemData = e.Data.GetData(typeof(RescaleItem)) as RescaleItem;
            if (itemData == null)
                return;

            var targetItem = (sender as ListViewItem).DataContext as RescaleItem;
            // Indices come from the list view but are applied to Items, so both must list the
            // items in the same order.
            var source = this.RescaleItemListView.Items.IndexOf(itemData);
            var target = this.RescaleItemListView.Items.IndexOf(targetItem);

            // Dragging down inserts after the target and then removes the source slot, which the
            // insert did not shift: in [A,B,C,D,E], dropping B on D inserts at 4, removes at 1 and
            // gives [A,C,D,B,E].
            if (source < target)
            {
                this.Items.Insert(target + 1, itemData);
                this.Items.RemoveAt(source);
            }
            else
            {
                // Dragging up inserts before the target, which shifts the source right by one,
                // hence source + 1: dropping D on B gives [A,D,B,C,E]. Dropping a row on itself
                // inserts and removes the same item, so the list is unchanged.
                var remIdx = source + 1;
                if (this.Items.Count + 1 > remIdx)
                {
                    this.Items.Insert(target, itemData);
                    this.Items.RemoveAt(remIdx);
                }
            }
        }

        private void RescaleItemListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            var lvi = sender as ListViewItem;
            if (lvi == null)
                return;
                
            var currentPoint = e.GetPosition(this);
            var diff = this._dragOriginPoint - currentPoint;
            // Both points are in window coordinates, and the drag starts once either axis reaches
            // the system minimum distance.
            if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            
            var currentListPoint = e.GetPosition(this.RescaleItemListView);
            var itemLocation = lvi.TranslatePoint(new Point(0, 0), this.RescaleItemListView);
            // Subtracting this offset back out places the adorner at the row's top-left corner in
            // list coordinates.
            var itemOffsetVector = currentListPoint - itemLocation;
            
            this._dragAdorner = new RescaleItemAdorner(lvi, currentListPoint - itemOffsetVector);
            var layer = AdornerLayer.GetAdornerLayer(this.RescaleItemListView);
            layer.Add(this._dragAdorner);

            // DoDragDrop returns only when the drag ends. Clearing the field afterwards stops
            // GiveFeedback from moving an adorner that has been removed.
            DragDrop.DoDragDrop(lvi, lvi.DataContext, DragDropEffects.Move);
            
            lvi.IsSelected = true;
            layer.Remove(this._dragAdorner);
            this._dragAdorner = null;
        }
        
        private void RescaleItemListView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this._dragOriginPoint = e.GetPosition(this);
        }
        
        private void RescaleItemListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            var lv = sender as ListView;
            if (lv == null || this._dragAdorner == null)
                return;

            var pos = lv.PointFromScreen(Win32.GetMousePosition());
            this._dragAdorner.UpdatePosition(pos);
            
            // Elapsed ticks divided by Stopwatch.Frequency give seconds, so the list scrolls at
            // most one step per 0.25 s, and only when the pointer is within 20 units of its top or
            // bottom. The timestamp resets on every check, even when nothing scrolls.
            if ((Stopwatch.GetTimestamp() - this._lastScroll) / (double)Stopwatch.Frequency >= 0.25)
            {
                var scroller = this.GetFirstVisualChild<ScrollViewer>(this.RescaleItemListView);
                if (pos.Y < 20)
                {
                    scroller.ScrollToVerticalOffset(scroller.VerticalOffset - 1);
                }
                else if (pos.Y > this.RescaleItemListView.ActualHeight - 20)
                {
                    scroller.ScrollToVerticalOffset(scroller.VerticalOffset + 1);
                }

                this._lastScroll = Stopwatch.GetTimestamp();
            }
        }

        /// <summary>
        /// Searches depth-first and tests each child before its descendants, so the first match in
        /// child order wins. Returns null when nothing matches.
        /// </summary>
        private T GetFirstVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) 
                return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                var result = (child as T) ?? this.GetFirstVisualChild<T>(child);
                if (result != null) 
                    return result;
            }

            return null;
        }
    }
}
