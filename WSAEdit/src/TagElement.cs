/*
 * A toggle button that represents a tag item in the card list and carries the card id as a string
 * dependency property.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace WSAEdit
{
    /// <summary>
    /// 名片列表中的TagItem试图
    /// </summary>
    public class TagElement : ToggleButton
    {
        /// <summary>
        /// 卡片编号
        /// </summary>
        public string CardID
        {
            // The CLR wrapper only forwards to GetValue and SetValue; XAML and bindings write the
            // dependency property directly and bypass it.
            get
            {
                // ReSharper disable once PossibleNullReferenceException
                return (string) this.GetValue(CardIDProperty);
            }
            set
            {
                this.SetValue(CardIDProperty, value);
            }
        }

        /// <summary>
        /// No default metadata is given, so CardID is null until it is set.
        /// </summary>
        public static readonly DependencyProperty CardIDProperty = DependencyProperty.Register("CardID", typeof(string), typeof(TagElement));

    }
}
