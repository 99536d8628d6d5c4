/*
 * The picture that follows the mouse while cards are dragged: a half-transparent copy of the dragged
 * items drawn in the adorner layer of the drag scope, moved by LeftOffset and TopOffset.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WSAUtilityUI
{
    public class DragAdorner : Adorner
    {
        private UIElement m_Child;
        private double m_Left;
        private double m_Top;

        public DragAdorner(UIElement owner, UIElement adornElement, bool useVisualBrush, double opacity, double width, double height)
            : base(owner)
        {
            IsHitTestVisible = false;
            if (useVisualBrush)
            {
                VisualBrush brush = new VisualBrush(adornElement);
                brush.Opacity = opacity;
                Rectangle rect = new Rectangle();
                rect.Width = width;
                rect.Height = height;
                rect.Fill = brush;
                m_Child = rect;
            }
            else
            {
                adornElement.Opacity = opacity;
                m_Child = adornElement;
            }
            AddVisualChild(m_Child);
        }

        public double LeftOffset
        {
            get { return m_Left; }
            set { m_Left = value; UpdatePosition(); }
        }

        public double TopOffset
        {
            get { return m_Top; }
            set { m_Top = value; UpdatePosition(); }
        }

        private void UpdatePosition()
        {
            AdornerLayer layer = Parent as AdornerLayer;
            if (layer != null)
                layer.Update(AdornedElement);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            m_Child.Measure(constraint);
            return m_Child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_Child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_Child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(m_Left, m_Top));
            return result;
        }
    }
}
