/*
 * Animates a GridLength, such as a grid column width, in a straight line from From to To.
 * GetCurrentValue interpolates the two numeric values by clock progress and takes the unit, star
 * or pixel, from To.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace WCSevenX
{
    /// <summary>
    /// CreateInstanceCore returns this type, so Freezable clones and frozen copies stay
    /// GridLengthAnimation instances.
    /// </summary>
    internal class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(GridLength), typeof(GridLengthAnimation));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(GridLength), typeof(GridLengthAnimation));

        public GridLength From
        {
            get { return (GridLength)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        public GridLength To
        {
            get { return (GridLength)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        /// <summary>
        /// Both branches give the same line. At progress 0.25, going from 100 to 200 gives
        /// 0.25*100+100 = 125, and going from 200 to 100 gives 0.75*100+100 = 175. The default
        /// origin and destination are ignored, so From and To must both be set. If From is star and
        /// To is pixel, the result is pixel throughout.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {

            double fromVal = ((GridLength)GetValue(FromProperty)).Value;
            double toVal = ((GridLength)GetValue(ToProperty)).Value;

            if (fromVal > toVal)
                return new GridLength((1 - animationClock.CurrentProgress.Value) * (fromVal - toVal) + toVal, To.IsStar ? GridUnitType.Star : GridUnitType.Pixel);
            else
                return new GridLength((animationClock.CurrentProgress.Value) * (toVal - fromVal) + fromVal, To.IsStar ? GridUnitType.Star : GridUnitType.Pixel);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }
    }
}
