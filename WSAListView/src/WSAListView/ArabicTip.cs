/*
 * Builds hover tips made of right-aligned labels, either from a block of text split into lines or
 * from a fixed set of a card's fields. For a card, each field becomes a row holding a caption
 * label and a value label laid out right to left, and the rows are stacked vertically. Fields that
 * are missing, or whose caption or value is empty, add no row. Each step of the card path is
 * written to the system log, so a trace shows which field was reached last. The shared system
 * object supplies both the log and the localized caption for the name row.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using WSBUtility;
using MiriVio;
using WSBSystem;

namespace WSAListView
{
    public class ArabicTip : ToolTip
    {
        /// <summary>
        /// Each non-empty line becomes its own right-aligned label, in the order given.
        /// </summary>
        public ArabicTip(string strTip)
        {
            // The tip itself stays left to right; direction and alignment are set on each row and
            // label instead.
            FlowDirection = FlowDirection.LeftToRight;

            // Only the platform newline separates lines, and empty pieces are kept here and
            // dropped below: A, newline, newline, B gives three pieces and two labels. A null text
            // throws at this split.
            string[] lines = strTip.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);

            StackPanel oneStackPanel = new StackPanel();
            oneStackPanel.Orientation = Orientation.Vertical;

            foreach (string oneLine in lines)
            {
                if (oneLine.Length > 0)
                {
                    Label oneLabel = new Label();
                    oneLabel.HorizontalAlignment = HorizontalAlignment.Right;

                    oneLabel.Content = oneLine;

                    oneStackPanel.Children.Add(oneLabel);
                }
            }

            Content = oneStackPanel;
        }

        /// <summary>
        /// Every log call and the name caption go through this accessor to the static system
        /// object.
        /// </summary>
        WSSystem GetSystem()
        {
            return WSSystem.GetSystem();            
        }

        /// <summary>
        /// Adds one caption and value row for a field to the given panel, using the field's Arabic
        /// text pair. A null field, or an empty name or value, adds nothing, so absent card data
        /// leaves no blank row.
        /// </summary>
        void Normal(WSField aField, StackPanel stackPanel)
        {
            if (aField != null)
            {
                string strName, strValue;
                aField.ToTextArabic(out strName, out strValue);
                if ((!string.IsNullOrEmpty(strName)) &&
                    (!string.IsNullOrEmpty(strValue)))
                {
                    StackPanel itemStackPanel = new StackPanel();
                    itemStackPanel.Orientation = Orientation.Horizontal;
                    // With right-to-left flow the first child, the caption, sits at the right edge
                    // and the value follows to its left, which is Arabic reading order.
                    itemStackPanel.FlowDirection = FlowDirection.RightToLeft;

                    Label oneLabel = new Label();
                    oneLabel.HorizontalAlignment = HorizontalAlignment.Right;
                    oneLabel.FlowDirection = FlowDirection.RightToLeft;
                    oneLabel.Content = strName + ":";
                    itemStackPanel.Children.Add(oneLabel);

                    oneLabel = new Label();
                    oneLabel.HorizontalAlignment = HorizontalAlignment.Right;
                    oneLabel.FlowDirection = FlowDirection.RightToLeft;
                    oneLabel.Content = strValue;
                    itemStackPanel.Children.Add(oneLabel);

                    stackPanel.Children.Add(itemStackPanel);
                }
            }
        }

        /// <summary>
        /// Rows appear in a fixed order: name, company, office phone, office email, department,
        /// position, office address, office fax, mobile, web, modified time, created time, then the
        /// user custom pair.
        /// </summary>
        public ArabicTip(WSCard aCard)
        {
            GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "ArabicTip(WSCard)...");
            FlowDirection = FlowDirection.LeftToRight;

            //one speacial label: Name
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Vertical;
            // Content is set before any rows are added, so a null card still yields a tip holding
            // an empty panel.
            Content = stackPanel;

            if (aCard != null)
            {
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Name...");
                //Name
                string strName = GetSystem().GetDisplayCard().CateName(WCFieldCateID.Name).ToString() + ":";
                // The caption comes from the display card's name category, with the colon appended
                // above instead of in the row code.
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, strName);
                // Only the first name entry is shown, and indexing it requires the name collection
                // to have at least one slot. The row is skipped when that entry is null or its
                // name is empty.
                if (aCard.Name[0] != null && (!string.IsNullOrEmpty(aCard.Name[0].Name)))
                {
                    GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "1...");
                    StackPanel itemStackPanel = new StackPanel();
                    itemStackPanel.Orientation = Orientation.Horizontal;
                    itemStackPanel.FlowDirection = FlowDirection.RightToLeft;

                    Label oneLabel = new Label();
                    oneLabel.HorizontalAlignment = HorizontalAlignment.Right;
                    oneLabel.FlowDirection = FlowDirection.RightToLeft;
                    oneLabel.Content = strName;
                    itemStackPanel.Children.Add(oneLabel);

                    oneLabel = new Label();
                    oneLabel.HorizontalAlignment = HorizontalAlignment.Right;
                    oneLabel.FlowDirection = FlowDirection.RightToLeft;
                    oneLabel.Content = aCard.Name[0].Name;
                    itemStackPanel.Children.Add(oneLabel);

                    stackPanel.Children.Add(itemStackPanel);
                    GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "2...");
                }
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Name...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Company1...");
                // Each call below hands the card's field, possibly null, to Normal, which decides
                // whether a row appears.
                Normal(aCard.GetField(WCFieldID.Company1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Company1...done");


                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_TEL1...");
                Normal(aCard.GetField(WCFieldID.Office_TEL1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_TEL1...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_Email1...");
                Normal(aCard.GetField(WCFieldID.Office_Email1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_Email1...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Department1...");
                Normal(aCard.GetField(WCFieldID.Department1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Department1...done");


                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Position1...");
                Normal(aCard.GetField(WCFieldID.Position1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Position1...done");


                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_Address1...");
                Normal(aCard.GetField(WCFieldID.Office_Address1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_Address1...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_FAX1...");
                Normal(aCard.GetField(WCFieldID.Office_FAX1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_FAX1...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Mobile1...");
                Normal(aCard.GetField(WCFieldID.Mobile1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Mobile1...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_Web1...");
                Normal(aCard.GetField(WCFieldID.Office_Web1), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Office_Web1...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Mdy_Time...");
                Normal(aCard.GetField(WCFieldID.Mdy_Time), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Mdy_Time...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Crt_Time...");
                Normal(aCard.GetField(WCFieldID.Crt_Time), stackPanel);
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "Crt_Time...done");

                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "UserCustom...");
                {
                    if (!string.IsNullOrEmpty(aCard.UserCustom.ToText())) 
                    {
                        string[] data = aCard.UserCustom.ToText().Split(new char[] { ':' });
                        // The custom text must split on colons into exactly two parts. For
                        // example, Hobby:Chess gives caption Hobby: and value Chess, while
                        // Time:10:30 gives three parts and adds no row.
                        if ((data != null) && (data.Length == 2))
                        {
                            StackPanel itemStackPanel = new StackPanel();
                            itemStackPanel.Orientation = Orientation.Horizontal;
                            itemStackPanel.FlowDirection = FlowDirection.RightToLeft;

                            Label oneLabel = new Label();
                            oneLabel.HorizontalAlignment = HorizontalAlignment.Right;
                            oneLabel.FlowDirection = FlowDirection.RightToLeft;
                            oneLabel.Content = data[0] + ":";
                            itemStackPanel.Children.Add(oneLabel);

                            oneLabel = new Label();
                            oneLabel.HorizontalAlignment = HorizontalAlignment.Right;
                            oneLabel.FlowDirection = FlowDirection.RightToLeft;
                            oneLabel.Content = data[1];
                            itemStackPanel.Children.Add(oneLabel);

                            stackPanel.Children.Add(itemStackPanel);
                        }
                    }
                }
                GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "UserCustom...done");
            }

            GetSystem().WriteLog("ArabicTip", LOG_LEVEL.DEBUG, "ArabicTip(WSCard)...done"); 
        }
    }
}
