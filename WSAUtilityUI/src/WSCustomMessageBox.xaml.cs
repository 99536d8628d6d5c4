/*
 * Code-behind for a notice window saying the activation code is already tied to another device,
 * with a link to the page that releases it. On load, it chooses the message text and link address
 * from the current culture's LCID and fills the runs rnT1 and rnT2 and the hyperlink hlink.
 * Clicking the link passes its NavigateUri to WSSystem.GoURL, and the OK button only closes the
 * window. GetString and Text give access to strings from the WSAUTILITYUI language table.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// WSCustomMessageBox.xaml 的互動邏輯
    /// </summary>
    public partial class WSCustomMessageBox : Window
    {
        public WSCustomMessageBox()
        {
            this.InitializeComponent();
        }

        #region Define function
        private MLG_WSAUTILITYUI m_Mlg = new MLG_WSAUTILITYUI();

        public MLG_WSAUTILITYUI Text
        {
            get { return m_Mlg; }
        }

        /// <summary>
        /// Looks up sID and turns each literal backslash-r-backslash-n sequence in the result into
        /// a real line break. If the text comes back null or empty, the enum member's name is
        /// returned instead. With no WSSystem, the result is an empty string.
        /// </summary>
        public String GetString(MLG_WSAUTILITYUI.strID sID)
        {
            if (WSSystem.GetSystem() != null)

            {
                string text = WSSystem.GetSystem().GetUIString("WSAUTILITYUI.MLG", (int)sID);
                WSBUtility.WSUtility.ReplaceString(@"\r\n", "\r\n", ref text);

                if (!String.IsNullOrEmpty(text))
                {
                    return text;
                }
                else
                {
                    return sID.ToString();
                }
            }
            else return "";
        }
        #endregion

        #region Define Variables
        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }
        #endregion

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                GetSystem().GoURL(link.NavigateUri.ToString());
            }
        }

        /// <summary>
        /// 若亮龢已经被授权，且授权的硬件与此硬件不相同，彈出提示
        /// </summary>
        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            // English defaults. They apply when the LCID matches neither case below, or when
            // reading the culture throws.
            string t1 = "The software was activated in another device. Before you re-activate the software, please de-activate the software in original device via ";
            string t2 = "";
            string url = "http://www.activation.example/Userdativ/en/remove.asp";

            try
            {
                int outId = CultureInfo.CurrentCulture.LCID;

                switch (outId)
                {
                    case 1028://tw
                    case 3076://HK
                    case 5124://MO
                        {
                            t1 = "此軟體啟動碼已在其他裝置授權，請先連線至";
                            t2 = " 解除原裝置軟體授權，再用此啟動碼進行授權。";
                            url = "http://www.activation.example/Userdativ/tc/remove.asp";
                            break;
                        }
                    case 2052://cn
                    case 4100://sg
                        {
                            t1 = "此软件启动码已在其他装置授权，请先连线至";
                            t2 = " 解除原装置软件授权，再用此启动码进行授权。";
                            url = "http://www.activation.example/Userdativ/sc/remove.asp";
                            break;
                        }
                }
            }
            catch (Exception e1)
            {
                // A failure here is only logged. The defaults stay in place and the controls are
                // still filled below.
                GetSystem().WriteLog("WSAUtilityUI", WSBUtility.LOG_LEVEL.ERROR, "OnDeleteSoft Exception " + e1.Message);
            }


            // The same url string is both the link target and the link's visible text, and
            // Hyperlink_Click reads NavigateUri back from hlink. Inlines.Add appends, so every run
            // of this handler adds another copy of the text.
            hlink.NavigateUri = new Uri(url);
            this.rnT1.Text = t1;
            this.rnT2.Text = t2;
            hlink.Inlines.Add(url);

        }
    }
}
