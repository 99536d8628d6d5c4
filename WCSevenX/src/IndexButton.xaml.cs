/*
 * User control exposing a TextOut string property whose default is "hello" and whose changes
 * re-render the control.
 */
using System.Windows;
using System.Windows.Controls;

namespace WCSevenX
{
    /// <summary>
    /// IndexButton.xaml 的互動邏輯
    /// </summary>
    public partial class IndexButton : UserControl
    {
        public static readonly DependencyProperty TextOutProperty =
            DependencyProperty.Register
            (
              "TextOut",
              typeof(string),
              typeof(IndexButton),
              new FrameworkPropertyMetadata
              (
                "hello",
                FrameworkPropertyMetadataOptions.AffectsRender

              )
            );

        public string TextOut
        {
            get
            {
                return (string)GetValue(TextOutProperty);
            }
            set
            {
                SetValue(TextOutProperty, value);
            }
        }

        public IndexButton()
        {
            InitializeComponent();
            // Setting it in code gives TextOut a local value, which outranks a style setter for
            // the same property.
            TextOut = "hello";
        }
    }
}
