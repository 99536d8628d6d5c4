/*
 * Defines five attached properties of type ImageSource, one for each button look: checked,
 * disabled, mouse-over, normal and pressed. Each property is registered on the static class
 * ButtonImage and has a matching Get/Set pair, which is the naming pattern XAML uses to resolve an
 * attribute such as ButtonImage.NormalButtonImage on an element. The class holds no state of its
 * own: every value is stored on the element it is set on, so each button can carry its own set of
 * images. No default metadata is given, so any image that was never set reads back as null.
 */
using System.Windows;
using System.Windows.Media;

namespace WSAEdit
{
    /// <summary>
    /// 按钮图片附加属性
    /// </summary>
    public static class ButtonImage
    {
        #region CheckedButtonImage 根据按钮选择状态更换相应的图片属性定义
        /// <summary>
        /// 根据按钮选择状态更换为相应的图片
        /// </summary>
        public static readonly DependencyProperty CheckedButtonImageProperty =
            DependencyProperty.RegisterAttached("CheckedButtonImage", typeof(ImageSource), typeof(ButtonImage));
        /// <summary>
        /// 获取根据按钮选择状态更换图片的值
        /// </summary>
        public static ImageSource GetCheckedButtonImage(DependencyObject obj)
        {
            // GetValue returns object; casting null to ImageSource succeeds, so an unset checked
            // image comes back as null rather than throwing.
            return (ImageSource)obj.GetValue(CheckedButtonImageProperty);
        }
        /// <summary>
        /// 设置根据按钮选择状态更换图片的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetCheckedButtonImage(DependencyObject obj, ImageSource value)
        {
            // Because the parameter is already typed ImageSource, the value always matches the
            // registered property type; passing null clears the image to null.
            obj.SetValue(CheckedButtonImageProperty, value);
        }
        #endregion
        #region DisabledButtonImage 根据按钮禁用状态更换相应的图片属性定义
        /// <summary>
        /// 根据按钮禁用状态更换为相应的图片
        /// </summary>
        public static readonly DependencyProperty DisabledButtonImageProperty =
            DependencyProperty.RegisterAttached("DisabledButtonImage", typeof(ImageSource), typeof(ButtonImage));
        /// <summary>
        /// 获取根据按钮禁用状态更换图片的值
        /// </summary>
        public static ImageSource GetDisabledButtonImage(DependencyObject obj)
        {
            // Reads the disabled-state image stored on this element, or null if none was assigned.
            return (ImageSource)obj.GetValue(DisabledButtonImageProperty);
        }
        /// <summary>
        /// 设置根据按钮禁用状态更换图片的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetDisabledButtonImage(DependencyObject obj, ImageSource value)
        {
            // Stores the disabled-state image on this element only; other elements keep their own
            // values.
            obj.SetValue(DisabledButtonImageProperty, value);
        }
        #endregion
        #region MouseOverButtonImage 根据按钮鼠标Over状态更换相应的图片属性定义
        /// <summary>
        /// 根据按钮鼠标Over状态更换为相应的图片
        /// </summary>
        public static readonly DependencyProperty MouseOverButtonImageProperty =
            DependencyProperty.RegisterAttached("MouseOverButtonImage", typeof(ImageSource), typeof(ButtonImage));
        /// <summary>
        ///  获取根据按钮鼠标Over状态更换图片的值
        /// </summary>
        public static ImageSource GetMouseOverButtonImage(DependencyObject obj)
        {
            // Reads the mouse-over image; the cast follows the same rule as the other getters,
            // giving null when unset.
            return (ImageSource)obj.GetValue(MouseOverButtonImageProperty);
        }
        /// <summary>
        /// 设置根据按钮鼠标Over状态更换图片的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetMouseOverButtonImage(DependencyObject obj, ImageSource value)
        {
            // Writes the mouse-over image through the dependency property system, so a style or
            // binding can also supply it.
            obj.SetValue(MouseOverButtonImageProperty, value);
        }
        #endregion
        #region NormalButtonImage 根据按钮正常状态更换相应的图片属性定义
        /// <summary>
        /// 根据按钮正常状态更换为相应的图片
        /// </summary>
        public static readonly DependencyProperty NormalButtonImageProperty =
            DependencyProperty.RegisterAttached("NormalButtonImage", typeof(ImageSource), typeof(ButtonImage));
        /// <summary>
        ///  获取根据按钮正常状态更换图片的值
        /// </summary>
        public static ImageSource GetNormalButtonImage(DependencyObject obj)
        {
            // Reads the normal-state image; there is no fallback to another state, so an unset
            // value stays null.
            return (ImageSource)obj.GetValue(NormalButtonImageProperty);
        }
        /// <summary>
        /// 设置根据按钮正常状态更换图片的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetNormalButtonImage(DependencyObject obj, ImageSource value)
        {
            // Sets the normal-state image on the given element.
            obj.SetValue(NormalButtonImageProperty, value);
        }
        #endregion
        #region PressedButtonImage 根据按钮按下状态更换相应的图片属性定义
        /// <summary>
        /// 根据按钮按下状态更换为相应的图片
        /// </summary>
        public static readonly DependencyProperty PressedButtonImageProperty =
            DependencyProperty.RegisterAttached("PressedButtonImage", typeof(ImageSource), typeof(ButtonImage));
        /// <summary>
        ///  获取根据按钮按下状态更换图片的值
        /// </summary>
        public static ImageSource GetPressedButtonImage(DependencyObject obj)
        {
            // Reads the pressed-state image, or null when it was never assigned.
            return (ImageSource)obj.GetValue(PressedButtonImageProperty);
        }
        /// <summary>
        /// 设置根据按钮按下状态更换图片的值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetPressedButtonImage(DependencyObject obj, ImageSource value)
        {
            // Sets the pressed-state image on the given element.
            obj.SetValue(PressedButtonImageProperty, value);
        }
        #endregion
    }
}
