/*
 * Adds an attached WPF property, ScrollOnDragDrop, that scrolls a container while something is
 * dragged near its top or bottom edge. Setting it hooks PreviewDragOver. Each drag-over event is
 * rate-limited and then scrolls the first ScrollViewer inside the container by an amount that
 * grows as the pointer nears the edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalleLia
{
	public static class DragDropExtension
	{
		/// <summary>
		/// Defaults to false, and every change of value goes through HandleScrollOnDragDropChanged.
		/// </summary>
		public static readonly DependencyProperty ScrollOnDragDropProperty =
			DependencyProperty.RegisterAttached("ScrollOnDragDrop", typeof(bool), typeof (DragDropExtension),
                new PropertyMetadata(false, HandleScrollOnDragDropChanged));

		public static bool GetScrollOnDragDrop(DependencyObject element)
		{
			if (element == null) throw new ArgumentNullException("element");
            return (bool)element.GetValue(ScrollOnDragDropProperty);
		}

		public static void SetScrollOnDragDrop(DependencyObject element, bool value)
		{
			if (element == null) throw new ArgumentNullException("element");
			element.SetValue(ScrollOnDragDropProperty, value);
		}

		private static void HandleScrollOnDragDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var container = d as FrameworkElement;
			if (container == null)
			{
				System.Diagnostics.Debug.Fail("Invalid type!");
				return;
			}

			// Unsubscribing first means setting true more than once still leaves a single handler.
			// Setting false removes it.
			Unsubscribe(container);

			if (true.Equals(e.NewValue))
			{
				Subscribe(container);
			}
		}

		private static void Subscribe(FrameworkElement container)
		{
            container.PreviewDragOver += OnContainerPreviewDragOver;
		}
        /// <summary>
        /// Shared by all containers, so the rate limit applies across every element that uses the
        /// property.
        /// </summary>
        private static DateTime s_lastTime = DateTime.MinValue;
		private static void OnContainerPreviewDragOver(object sender, DragEventArgs e)
		{
			var container = sender as FrameworkElement;
			if (container == null) return;

            // CanContentScroll is read from the container itself. True means offsets count items,
            // so scrolling happens less often and in smaller steps than in pixel mode.
            var canContentScroll = (bool)container.GetValue(ScrollViewer.CanContentScrollProperty);
            var elapsed = (DateTime.UtcNow - s_lastTime).TotalMilliseconds;
            if (elapsed < (canContentScroll ? 300 : 20)) return;
            s_lastTime = DateTime.UtcNow;

            var scroller = GetFirstVisualChild<ScrollViewer>(container);

            if (scroller == null) return;

            var actualHeight = scroller.ActualHeight;
            // The edge zone is a quarter of the height, up to 150 pixels.
            var threshold = Math.Min(150, actualHeight * 0.25);
            var point = e.GetPosition(scroller);
            var maxDelta = canContentScroll ? 3.35 : 8;

            if (point.Y < threshold)
			{
				// Example: height 400 gives a threshold of 100. At Y = 25 the factor is 0.75, so
				// the step is 6 pixels, or about 2.5 items when CanContentScroll is true.
				maxDelta *= (threshold - point.Y) / threshold;
                scroller.ScrollToVerticalOffset(scroller.VerticalOffset - maxDelta);
			}
            else if (point.Y > actualHeight - threshold)
			{
                maxDelta *= (threshold - (actualHeight - point.Y)) / threshold;
                scroller.ScrollToVerticalOffset(scroller.VerticalOffset + maxDelta);
			}
		}

		private static void Unsubscribe(FrameworkElement container)
		{
            container.PreviewDragOver -= OnContainerPreviewDragOver;
		}

        /// <summary>
        /// Depth-first: each child is tested before its own descendants, so the nearest match down
        /// the first branch wins. Null input gives null.
        /// </summary>
        public static T GetFirstVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    T childItem = GetFirstVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            return null;
        }
	}
    
}
