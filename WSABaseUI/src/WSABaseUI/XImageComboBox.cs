/*
 * Defines a ComboBox subclass whose dependency properties hold image paths for the normal, hover,
 * pressed and disabled states, plus an image size and a border visibility, for a style keyed to
 * this type to bind to. The static constructor registers each property with its default, and the
 * CLR properties only wrap GetValue and SetValue. All four image properties share
 * ImageSourceChanged, which opens the new path as an application pack resource and disposes the
 * stream at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace WSABaseUI
{
    public class XImageComboBox : ComboBox
    {
        public static readonly DependencyProperty BorderVisibilityProperty;
        public static readonly DependencyProperty DisabledImageProperty;
        public static readonly DependencyProperty HoverImageProperty;
        public static readonly DependencyProperty ImageSizeProperty;
        public static readonly DependencyProperty NormalImageProperty;
        public static readonly DependencyProperty PressedImageProperty;

        /// <summary>
        /// Every property is registered with AffectsRender, so a change invalidates rendering. The
        /// defaults are a Hidden border, empty image paths and an image size of 30.0.
        /// </summary>
        static XImageComboBox()
        {
            BorderVisibilityProperty = DependencyProperty.Register("BorderVisibility", typeof(Visibility), typeof(XImageComboBox), new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.AffectsRender));
            DisabledImageProperty = DependencyProperty.Register("DisabledImage", typeof(string), typeof(XImageComboBox), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));
            HoverImageProperty = DependencyProperty.Register("HoverImage", typeof(string), typeof(XImageComboBox), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));
            ImageSizeProperty = DependencyProperty.Register("ImageSize", typeof(double), typeof(XImageComboBox), new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsRender));
            NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(string), typeof(XImageComboBox), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));
            PressedImageProperty = DependencyProperty.Register("PressedImage", typeof(string), typeof(XImageComboBox), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, ImageSourceChanged));

            // Overriding the default style key makes WPF look for a theme style keyed by
            // XImageComboBox rather than the ComboBox one, so the control's template comes from
            // that style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XImageComboBox), new FrameworkPropertyMetadata(typeof(XImageComboBox)));
        }

        public Visibility BorderVisibility
        {
            get
            {
                return (Visibility)GetValue(BorderVisibilityProperty);
            }
            set
            {
                SetValue(BorderVisibilityProperty, value);
            }
        }

        public string DisabledImage
        {
            get
            {
                return (string)GetValue(DisabledImageProperty);
            }
            set
            {
                SetValue(DisabledImageProperty, value);
            }
        }

        public string HoverImage
        {
            get
            {
                return (string)GetValue(HoverImageProperty);
            }
            set
            {
                SetValue(HoverImageProperty, value);
            }
        }

        /// <summary>
        /// No range check is applied, and the 30.0 default holds until a value is set.
        /// </summary>
        public double ImageSize
        {
            get
            {
                return (double)GetValue(ImageSizeProperty);
            }
            set
            {
                SetValue(ImageSizeProperty, value);
            }
        }

        public string NormalImage
        {
            get
            {
                return (string)GetValue(NormalImageProperty);
            }
            set
            {
                SetValue(NormalImageProperty, value);
            }
        }

        public string PressedImage
        {
            get
            {
                return (string)GetValue(PressedImageProperty);
            }
            set
            {
                SetValue(PressedImageProperty, value);
            }
        }

        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            StreamResourceInfo streamResourceInfo = Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
            if (streamResourceInfo != null && streamResourceInfo.Stream != null)
            {
                streamResourceInfo.Stream.Dispose();
            }
        }
    }
}
