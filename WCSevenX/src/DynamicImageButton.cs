/*
 * A button whose icon can be given either as a BitmapImage or as a URI string. Setting
 * IconImageUri builds a relative or absolute Uri, loads a BitmapImage from it and stores it in
 * IconImage. The default style key is this type, so the button's look comes from a style keyed to
 * DynamicImageButton.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace WCSevenX
{
#region DynamicImageButton
    /// <summary>
    /// 1.allowing we bind the IconImageUri in the button directly
    /// 2.換圖片
    /// </summary>
    public class DynamicImageButton : System.Windows.Controls.Primitives.ButtonBase
    {
        #region dependency properties
        /// <summary>
        /// IconImage defaults to null. IconImageUri defaults to an empty string and has a change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty IconImageProperty;
        public static readonly DependencyProperty IconImageUriProperty;
        #endregion    

        static DynamicImageButton()
        {
            IconImageProperty = DependencyProperty.Register(
                    "IconImage", typeof(BitmapImage), typeof(DynamicImageButton),
                    new UIPropertyMetadata(null));
            // The callback runs only when the value changes, so the default empty string never
            // triggers a load; loading starts only once a URI is set.
            IconImageUriProperty = DependencyProperty.Register(
                    "IconImageUri", typeof(string), typeof(DynamicImageButton),
                    new UIPropertyMetadata(string.Empty, (o, e) =>
                    {
                        try
                        {
                            // new Uri throws for a null or malformed string, and the exception
                            // reaches the code that set the property.
                            Uri uriResult = new Uri((string)e.NewValue, UriKind.RelativeOrAbsolute);
                            if (uriResult != null)
                            {
                                var button = o as DynamicImageButton;
                                var image = new BitmapImage(uriResult);
                                button.SetValue(IconImageProperty, image);
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }));

            // Without this override the button would use ButtonBase's default style and never pick
            // up a style keyed to DynamicImageButton.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DynamicImageButton), new FrameworkPropertyMetadata(typeof(DynamicImageButton)));
        }

        public BitmapImage IconImage
        {
            get { return (BitmapImage)GetValue(IconImageProperty); }
            set { SetValue(IconImageProperty, value); }
        }

        public string IconImageUri
        {
            get { return (string)GetValue(IconImageUriProperty); }
            set { SetValue(IconImageUriProperty, value); }
        }

    }

    #endregion
}
