/*
 * Builds a tool tip whose content is a vertical stack of right-aligned labels, either from lines
 * of text or from a card. The text constructor adds one label per non-empty line. The card
 * constructor adds one horizontal right-to-left row per item in a fixed order: the first name,
 * then each field passed through Normal, then the user custom text. Normal and the custom step
 * each add a row only when both the label and the value are non-empty, so missing data just
 * shortens the tip. The tool tip itself stays left-to-right while each row lays out right-to-left.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace WSAImageView
{
    /// <summary>
    /// Arabic tool tip
    /// </summary>
    public class ArabicTip : ToolTip
    {
        /// <summary>
        /// Builds one label per line. For example "A" + NewLine + NewLine + "B" splits into "A", ""
        /// and "B" and gives two labels. Only Environment.NewLine splits, so on Windows a bare "\n"
        /// stays inside one line.
        /// </summary>
        public ArabicTip(string strTip)
        {
            this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            // StringSplitOptions.None keeps empty entries between consecutive line breaks; the
            // length check below drops them.
            string[] aryTooltip = strTip.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            StackPanel tipMainPanel = new StackPanel();
            tipMainPanel.Orientation = System.Windows.Controls.Orientation.Vertical;

            foreach (string str in aryTooltip)
            {
                // Skips blank lines so they do not become empty labels that take up space.
                if (str.Length > 0)
                {
                    Label tipLabel = new Label();
                    tipLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    tipLabel.Content = str;
                    tipMainPanel.Children.Add(tipLabel);
                }
            }
            this.Content = tipMainPanel;
        }
        /// <summary>
        /// Get WSSystem
        /// </summary>
        /// <returns></returns>
        private WSBSystem.WSSystem GetSystem()
        {
            // Shared system instance, used by the card constructor to read the category name for
            // the name row.
            return WSBSystem.WSSystem.GetSystem();
        }

        /// <summary>
        /// Appends one "name: value" row for a field to the given panel. ToTextArabic supplies both
        /// parts through out parameters. A null field, or one whose name or value is empty, adds
        /// nothing.
        /// </summary>
        private void Normal(MiriVio.WSField aField, StackPanel stackPanel)
        {
            if (aField != null)
            {
                string fieldName;
                string fieldValue;
                aField.ToTextArabic(out fieldName, out fieldValue);

                if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(fieldValue))
                {
                    StackPanel smallpanel = new StackPanel();
                    smallpanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    // Right-to-left flow puts the first child, the name with its colon, at the
                    // right edge and the value to its left.
                    smallpanel.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                    Label tipLabel = new Label();
                    tipLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    tipLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    tipLabel.Content = fieldName + ":";
                    smallpanel.Children.Add(tipLabel);

                    tipLabel = new Label();
                    tipLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    tipLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    tipLabel.Content = fieldValue;
                    smallpanel.Children.Add(tipLabel);

                    stackPanel.Children.Add(smallpanel);
                }
            }
        }


        /// <summary>
        /// Rows appear in the order of the steps below: name, then the listed fields, then user
        /// custom text.
        /// </summary>
        public ArabicTip(MiriVio.WSCard aCard)
        {
            this.FlowDirection = System.Windows.FlowDirection.LeftToRight;

            StackPanel tipMainPanel = new StackPanel();
            tipMainPanel.Orientation = System.Windows.Controls.Orientation.Vertical;
            // Content is attached before any rows are added, so a null card still yields a tool
            // tip holding an empty panel.
            this.Content = tipMainPanel;

            if (aCard != null)
            {
                // The row caption comes from the display card's category name for Name, not from
                // the card, with a colon appended. It is computed even when the name row is then
                // skipped.
                string nameType = GetSystem().GetDisplayCard().CateName(MiriVio.WCFieldCateID.Name).ToString() + ":";
                // Only the first name entry is shown, and only when its Name text is non-empty.
                if (aCard.Name[0] != null && !string.IsNullOrEmpty(aCard.Name[0].Name))
                {
                    StackPanel smallpanel = new StackPanel();
                    smallpanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    smallpanel.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                    Label tipLabel = new Label();
                    tipLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    tipLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    tipLabel.Content = nameType;
                    smallpanel.Children.Add(tipLabel);

                    tipLabel = new Label();
                    tipLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    tipLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    tipLabel.Content = aCard.Name[0].Name;
                    smallpanel.Children.Add(tipLabel);


                    tipMainPanel.Children.Add(smallpanel);
                }

                //職
                Normal(aCard.GetField(MiriVio.WCFieldID.Position1), tipMainPanel);
                //部
                Normal(aCard.GetField(MiriVio.WCFieldID.Department1), tipMainPanel);
                //單位
                Normal(aCard.GetField(MiriVio.WCFieldID.Department2), tipMainPanel);
                //公司
                Normal(aCard.GetField(MiriVio.WCFieldID.Company1), tipMainPanel);
                //電子信箱
                Normal(aCard.GetField(MiriVio.WCFieldID.Office_Email1), tipMainPanel);
                //信箱
                Normal(aCard.GetField(MiriVio.WCFieldID.Office_Address1), tipMainPanel);
                //電話
                Normal(aCard.GetField(MiriVio.WCFieldID.Office_TEL1), tipMainPanel);
                //個人信箱
                Normal(aCard.GetField(MiriVio.WCFieldID.Home_Address1), tipMainPanel);
                //私人電話
                Normal(aCard.GetField(MiriVio.WCFieldID.Home_TEL1), tipMainPanel);
                //地區
                Normal(aCard.GetField(MiriVio.WCFieldID.Other_Address1), tipMainPanel);
                //備註
                Normal(aCard.GetField(MiriVio.WCFieldID.Note), tipMainPanel);

                // The custom text becomes a row only when it splits on ':' into exactly two parts.
                // "Hobby:Chess" gives "Hobby:" and "Chess"; "a:b:c" (three parts) or text without
                // a colon (one part) adds no row.
                if (!string.IsNullOrEmpty(aCard.UserCustom.ToText()))
                {
                    string[] split2 = aCard.UserCustom.ToText().Split(new Char[] { ':' });
                    if (split2 != null && split2.Length == 2)
                    {
                        StackPanel smallpanel = new StackPanel();
                        smallpanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        smallpanel.FlowDirection = System.Windows.FlowDirection.RightToLeft;

                        Label tipLabel = new Label();
                        tipLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        tipLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                        // Split removes the separator, so the colon is added back to the caption.
                        tipLabel.Content = split2[0] + ":";
                        smallpanel.Children.Add(tipLabel);

                        tipLabel = new Label();
                        tipLabel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                        tipLabel.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                        tipLabel.Content = split2[1];
                        smallpanel.Children.Add(tipLabel);

                        tipMainPanel.Children.Add(smallpanel);
                    }
                }
            }
        }
    }
}
