/*
 * The photo view's items panel: lays the cards out as equal tiles, row by row, and creates
 * containers only for the rows in view, so a large collection scrolls without building a tile for
 * every card. It scrolls itself by whole pixels (IScrollInfo) inside the list's scroll viewer.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace WSAImageView
{
    public class VirtualizingTilePanel : VirtualizingPanel, IScrollInfo
    {
        public static readonly DependencyProperty ChildWidthProperty = DependencyProperty.Register("ChildWidth", typeof(double), typeof(VirtualizingTilePanel),
            new FrameworkPropertyMetadata(200.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        public static readonly DependencyProperty ChildHeightProperty = DependencyProperty.Register("ChildHeight", typeof(double), typeof(VirtualizingTilePanel),
            new FrameworkPropertyMetadata(130.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        private Size m_Extent = new Size(0, 0);
        private Size m_Viewport = new Size(0, 0);
        private Point m_Offset;

        public double ChildWidth
        {
            get { return (double)GetValue(ChildWidthProperty); }
            set { SetValue(ChildWidthProperty, value); }
        }

        public double ChildHeight
        {
            get { return (double)GetValue(ChildHeightProperty); }
            set { SetValue(ChildHeightProperty, value); }
        }

        private int ItemCount
        {
            get
            {
                ItemsControl owner = ItemsControl.GetItemsOwner(this);
                return owner != null ? owner.Items.Count : 0;
            }
        }

        private int ItemsPerRow
        {
            get { return Math.Max(1, (int)Math.Floor(m_Viewport.Width / ChildWidth)); }
        }

        /// <summary>Indexes of the first and the last item whose row is at least partly in view.</summary>
        public void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            firstVisibleItemIndex = (int)Math.Floor(m_Offset.Y / ChildHeight) * ItemsPerRow;
            lastVisibleItemIndex = (int)Math.Ceiling((m_Offset.Y + m_Viewport.Height) / ChildHeight) * ItemsPerRow - 1;
            lastVisibleItemIndex = Math.Min(lastVisibleItemIndex, ItemCount - 1);
        }

        /// <summary>Scrolls so that the row holding the item is the first row in view.</summary>
        public void SetFirstRowViewItemIndex(int index)
        {
            SetVerticalOffset(Math.Max(0, index) / ItemsPerRow * ChildHeight);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            UpdateScrollInfo(availableSize);
            int first, last;
            GetVisibleRange(out first, out last);

            // The generator is only there once the children collection has been asked for.
            UIElementCollection children = InternalChildren;
            IItemContainerGenerator generator = ItemContainerGenerator;
            if (last >= first && first < ItemCount)
            {
                GeneratorPosition start = generator.GeneratorPositionFromIndex(first);
                int childIndex = start.Offset == 0 ? start.Index : start.Index + 1;
                using (generator.StartAt(start, GeneratorDirection.Forward, true))
                {
                    for (int i = first; i <= last; i++, childIndex++)
                    {
                        bool isNew;
                        UIElement child = (UIElement)generator.GenerateNext(out isNew);
                        if (isNew)
                        {
                            if (childIndex >= children.Count)
                                AddInternalChild(child);
                            else
                                InsertInternalChild(childIndex, child);
                            generator.PrepareItemContainer(child);
                        }
                        child.Measure(new Size(ChildWidth, ChildHeight));
                    }
                }
            }
            CleanUpItems(first, last);
            return new Size(double.IsInfinity(availableSize.Width) ? m_Extent.Width : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? m_Extent.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            UpdateScrollInfo(finalSize);
            IItemContainerGenerator generator = ItemContainerGenerator;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                int itemIndex = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                InternalChildren[i].Arrange(new Rect(itemIndex % ItemsPerRow * ChildWidth, itemIndex / ItemsPerRow * ChildHeight - m_Offset.Y, ChildWidth, ChildHeight));
            }
            return finalSize;
        }

        /// <summary>Removes the containers of the items that went out of view.</summary>
        private void CleanUpItems(int first, int last)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            for (int i = InternalChildren.Count - 1; i >= 0; i--)
            {
                GeneratorPosition position = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(position);
                if (itemIndex < first || itemIndex > last)
                {
                    generator.Remove(position, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
            }
        }

        private void UpdateScrollInfo(Size availableSize)
        {
            if (!double.IsInfinity(availableSize.Width) && !double.IsInfinity(availableSize.Height))
                m_Viewport = availableSize;
            m_Extent = new Size(ItemsPerRow * ChildWidth, Math.Ceiling((double)ItemCount / ItemsPerRow) * ChildHeight);
            m_Offset.Y = Math.Max(0, Math.Min(m_Offset.Y, m_Extent.Height - m_Viewport.Height));
            if (ScrollOwner != null)
                ScrollOwner.InvalidateScrollInfo();
        }

        #region IScrollInfo

        public bool CanHorizontallyScroll { get; set; }
        public bool CanVerticallyScroll { get; set; }
        public ScrollViewer ScrollOwner { get; set; }
        public double ExtentWidth { get { return m_Extent.Width; } }
        public double ExtentHeight { get { return m_Extent.Height; } }
        public double ViewportWidth { get { return m_Viewport.Width; } }
        public double ViewportHeight { get { return m_Viewport.Height; } }
        public double HorizontalOffset { get { return m_Offset.X; } }
        public double VerticalOffset { get { return m_Offset.Y; } }

        public void LineUp() { SetVerticalOffset(VerticalOffset - 10); }
        public void LineDown() { SetVerticalOffset(VerticalOffset + 10); }
        public void PageUp() { SetVerticalOffset(VerticalOffset - m_Viewport.Height); }
        public void PageDown() { SetVerticalOffset(VerticalOffset + m_Viewport.Height); }
        public void MouseWheelUp() { SetVerticalOffset(VerticalOffset - ChildHeight / 2); }
        public void MouseWheelDown() { SetVerticalOffset(VerticalOffset + ChildHeight / 2); }
        public void LineLeft() { }
        public void LineRight() { }
        public void PageLeft() { }
        public void PageRight() { }
        public void MouseWheelLeft() { }
        public void MouseWheelRight() { }
        public void SetHorizontalOffset(double offset) { }

        public void SetVerticalOffset(double offset)
        {
            m_Offset.Y = Math.Max(0, Math.Min(offset, m_Extent.Height - m_Viewport.Height));
            if (ScrollOwner != null)
                ScrollOwner.InvalidateScrollInfo();
            InvalidateMeasure();
        }

        /// <summary>Scrolls the tile's row fully into view.</summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            int i = InternalChildren.IndexOf(visual as UIElement);
            if (i < 0)
                return rectangle;
            double top = ItemContainerGenerator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0)) / ItemsPerRow * ChildHeight;
            if (top < m_Offset.Y)
                SetVerticalOffset(top);
            else if (top + ChildHeight > m_Offset.Y + m_Viewport.Height)
                SetVerticalOffset(top + ChildHeight - m_Viewport.Height);
            return rectangle;
        }

        #endregion
    }
}
