using System.Windows;
using System.Windows.Media;

using WSBSystem;
using WSBGlobal;

namespace WSAPrint
{
    /// <summary>
    /// Class ButtonImage.
    /// </summary>
    public class ButtonImage
    {
        /// <summary>
        /// Gets the checked button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>ImageSource.</returns>
        public static ImageSource GetCheckedButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(CheckedButtonImageProperty);
        }
        /// <summary>
        /// Gets the disabled button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>ImageSource.</returns>
        public static ImageSource GetDisabledButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(DisabledButtonImageProperty);
        }
        /// <summary>
        /// Gets the mouse over button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>ImageSource.</returns>
        public static ImageSource GetMouseOverButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(MouseOverButtonImageProperty);
        }
        /// <summary>
        /// Gets the normal button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>ImageSource.</returns>
        public static ImageSource GetNormalButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(NormalButtonImageProperty);
        }
        /// <summary>
        /// Gets the pressed button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>ImageSource.</returns>
        public static ImageSource GetPressedButtonImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(PressedButtonImageProperty);
        }
        /// <summary>
        /// Sets the checked button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">值</param>
        public static void SetCheckedButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(CheckedButtonImageProperty, value);
        }
        /// <summary>
        /// Sets the disabled button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">值</param>
        public static void SetDisabledButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(DisabledButtonImageProperty, value);
        }
        /// <summary>
        /// Sets the mouse over button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">值</param>
        public static void SetMouseOverButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(MouseOverButtonImageProperty, value);
        }
        /// <summary>
        /// Sets the normal button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">值</param>
        public static void SetNormalButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(NormalButtonImageProperty, value);
        }
        /// <summary>
        /// Sets the pressed button image.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="value">值</param>
        public static void SetPressedButtonImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(PressedButtonImageProperty, value);
        }
        /// <summary>
        /// Gets or sets the checked button.
        /// </summary>
        /// <value>The checked button.</value>
        public static readonly DependencyProperty CheckedButtonImageProperty =
            DependencyProperty.RegisterAttached("CheckedButtonImage", typeof(ImageSource), typeof(ButtonImage));

        /// <summary>
        /// Gets or sets the disabled button.
        /// </summary>
        /// <value>The disabled button.</value>
        public static readonly DependencyProperty DisabledButtonImageProperty =
            DependencyProperty.RegisterAttached("DisabledButtonImage", typeof(ImageSource), typeof(ButtonImage));

        /// <summary>
        /// Gets or sets the mouse over button.
        /// </summary>
        /// <value>The mouse over button.</value>
        public static readonly DependencyProperty MouseOverButtonImageProperty =
            DependencyProperty.RegisterAttached("MouseOverButtonImage", typeof(ImageSource), typeof(ButtonImage));

        /// <summary>
        /// Gets or sets the normal button.
        /// </summary>
        /// <value>The normal button.</value>
        public static readonly DependencyProperty NormalButtonImageProperty =
            DependencyProperty.RegisterAttached("NormalButtonImage", typeof(ImageSource), typeof(ButtonImage));

        /// <summary>
        /// Gets or sets the pressed button.
        /// </summary>
        /// <value>The pressed button.</value>
        public static readonly DependencyProperty PressedButtonImageProperty =
            DependencyProperty.RegisterAttached("PressedButtonImage", typeof(ImageSource), typeof(ButtonImage));
    }
}
