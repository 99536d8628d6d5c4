/*
 * Defines a Button whose pictures for the normal, hover, pressed and disabled states are given as
 * resource path strings, along with a picture size and a border visibility value. Every property
 * is a dependency property marked AffectsRender, so changing one redraws the button. Each image
 * path is checked against the application's resources as soon as it changes.
 */
using System.Windows;
using System.Windows.Controls; // Button
using System;

namespace WSABaseUI
{
    #region XImageButton

    public class XImageButton : Button
    {
        static XImageButton()
        {
            // Points the default style key at this type, so the control takes its look from a
            // style keyed to XImageButton rather than from Button's own style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XImageButton), new FrameworkPropertyMetadata(typeof(XImageButton)));
        }

        #region Dependency Properties

        /// <summary>
        /// Defaults to Hidden, which unlike Collapsed still reserves layout space for whatever uses
        /// it.
        /// </summary>
        public static readonly DependencyProperty BorderVisibilityProperty
            = DependencyProperty.Register("BorderVisibility", typeof(Visibility), typeof(XImageButton),
            new FrameworkPropertyMetadata(Visibility.Hidden, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The four image paths default to an empty string and share ImageSourceChanged. WPF calls
        /// it only when a value actually changes, never for the default.
        /// </summary>
        public static readonly DependencyProperty DisabledImageProperty
            = DependencyProperty.Register("DisabledImage", typeof(string), typeof(XImageButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(XImageButton.ImageSourceChanged)));

        public static readonly DependencyProperty HoverImageProperty
            = DependencyProperty.Register("HoverImage", typeof(string), typeof(XImageButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(XImageButton.ImageSourceChanged)));

        public static readonly DependencyProperty ForeImageProperty
            = DependencyProperty.Register("ForeImage", typeof(string), typeof(XImageButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Width and height each default to 30 device-independent units.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty
            = DependencyProperty.Register("ImageHeight", typeof(double), typeof(XImageButton),
            new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ImageWidthProperty
            = DependencyProperty.Register("ImageWidth", typeof(double), typeof(XImageButton),
            new FrameworkPropertyMetadata(30.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty NormalImageProperty
            = DependencyProperty.Register("NormalImage", typeof(string), typeof(XImageButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(XImageButton.ImageSourceChanged)));

        public static readonly DependencyProperty PressedImageProperty
            = DependencyProperty.Register("PressedImage", typeof(string), typeof(XImageButton),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(XImageButton.ImageSourceChanged)));

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. XAML and bindings set the values
        /// through the dependency property directly, so logic added to a setter here would be
        /// skipped for them.
        /// </summary>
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

        public string ForeImage
        {
            get
            {
                return (string)GetValue(ForeImageProperty);
            }

            set
            {
                SetValue(ForeImageProperty, value);
            }
        }

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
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
        #endregion //Dependency Properties

        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // We just want to make sure we can create the image.
            // This call will raise an exception if pack Uri image
            // does not exist or cannot be created.
            System.Windows.Resources.StreamResourceInfo cS = Application.GetResourceStream(new Uri("pack://application:,,," + (string)e.NewValue));
            if (cS != null && cS.Stream != null) cS.Stream.Dispose();
        }
    }

    #endregion //XImageButton
}
