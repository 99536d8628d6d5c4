/*
 * Turns pasted or dropped text into a new card by parsing it. When the window loads, it copies
 * clipboard text into the empty input box and hooks text-composition handlers. Through ImeFlag,
 * those handlers detach the TextChanged handler while an input-method composition is in progress
 * and reattach it when the composition ends, so the hint and the recognize button stay put
 * mid-composition. The recognize button builds a blank card in the current add category and label,
 * asks the kernel to fill it from the text, and adds it at the top of the list. It then records
 * the count in analytics, makes the card the identified and current card, and closes with a true
 * dialog result. A help button opens a manual page chosen by the UI language.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

using WSBSystem;

namespace WSAUtilityUI
{
    /// <summary>
    /// DigitalSigntureDlg.xaml 的互動邏輯
    /// </summary>
    public partial class DigitalSigntureDlg : Window, IComponentConnector
    {
        /// <summary>
        /// Created once per dialog and handed out read-only through the Text property.
        /// </summary>
        private MLG_WOPTIONDLG m_Mlg = new();
        public DigitalSigntureDlg()
        {
            InitializeComponent();
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        public MLG_WOPTIONDLG Text
        {
            get
            {
                return m_Mlg;
            }
        }

        /// <summary>
        /// Looks up a localized string from the dialog's string table by ID, falling back to an
        /// empty string when no system instance exists yet.
        /// </summary>
        public string GetString(MLG_WOPTIONDLG.strID sID)
        {
            if (WSSystem.GetSystem() != null)
            {
                return WSSystem.GetSystem().GetUIString("WOPTIONDLG.MLG", (int)sID);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Keeps the empty-state look in step with the box. Any non-empty text hides the background
        /// tip, shows the text at full opacity and enables recognition. Clearing the box to ""
        /// brings back the tip, dims the text to half opacity and disables the button, so
        /// recognition cannot run on empty input.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tbRecogText.Text))
            {
                lbBackTip.Visibility = Visibility.Collapsed;
                tbRecogText.Opacity = 1;
                btnRecog.IsEnabled = true;
            }
            else
            {
                lbBackTip.Visibility = Visibility.Visible;
                tbRecogText.Opacity = 0.5;
                btnRecog.IsEnabled = false;
            }
        }

        private void tbRecogText_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // 停用拖曳時程式造成難以使用問題
            }
        }

        /// <summary>
        /// Left empty, so the default drag feedback applies.
        /// </summary>
        private void tbRecogText_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
        }

        private void tbRecogText_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void tbRecogText_DragLeave(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Sets Copy only when the dragged data carries a non-empty string; any other data keeps
        /// the effect WPF assigned.
        /// </summary>
        private void tbRecogText_DragOver(object sender, DragEventArgs e)
        {
            // 允許接收拖曳

            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                //取得被拖放的文字
                string pString = (string)e.Data.GetData(DataFormats.StringFormat);

                if (!string.IsNullOrEmpty(pString))
                {
                    e.Effects = DragDropEffects.Copy;
                }
            }
        }

        private void tbRecogText_Drop(object sender, DragEventArgs e)
        {
            // Copy is set before the data check, so every drop reports a copy even when nothing is
            // taken.
            e.Effects = DragDropEffects.Copy;

            if (e.Data.GetDataPresent(DataFormats.StringFormat))
            {
                //取得被拖放的文字
                string pString = (string)e.Data.GetData(DataFormats.StringFormat);

                // A dropped string replaces the box contents rather than appending to them. An
                // empty or non-string drop leaves the current text as it is.
                if (!string.IsNullOrEmpty(pString))
                {
                    tbRecogText.Text = pString;
                }
            }
        }
        /// <summary>
        /// Fills the box from the clipboard only when the box is empty and the clipboard holds
        /// text, so existing input is never overwritten.
        /// </summary>
        private void ClipBoardToClient()
        {
            string pString = System.Windows.Clipboard.GetText(); //從剪貼簿取得文字
            if (string.IsNullOrEmpty(tbRecogText.Text) && !string.IsNullOrEmpty(pString))
            {
                tbRecogText.Text = pString;
            }
        }

        /// <summary>
        /// Parses the box text into a new card and adds it. Both a parse failure and a failed add
        /// show the same failure message and leave the dialog open, so the user can edit the text
        /// and try again.
        /// </summary>
        private void btnRecog_Click(object sender, RoutedEventArgs e)
        {
            string pString = tbRecogText.Text;

            // A new card marked for database insertion, new status, single side and recognition
            // creation, placed in the collection's current add category and current label.
            MiriVio.WSCard legWSCard = new(MiriVio.CARD_USE_FOR.CUF_INSTER_TO_DB, GetSystem().GetGlobalObj().CardCollection.GetCurrentAddCategoryID(),
                GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel(), MiriVio.CARD_STATUS.CC_NEW, MiriVio.CARD_SIDE_TYPE.CST_SINGLE,
                MiriVio.CARD_CREATE_TYPE.CCT_RECOG);

            // The kernel fills the card through the ref parameter, using the project's front
            // recognition charset; only ER_SUCESS counts as success.
            if (GetSystem().GetKernel().ParserWord(pString, ref legWSCard, GetSystem().GetCurrProject().GetProjectSetting().FrontRecogCharset) == MiriVio.WSKernel.ER_REG.ER_SUCESS)
            {
                // The card is added without switching the category to the default, and it is
                // placed at the top.
                if (GetSystem().AddCard(ref legWSCard, false, true, bSwitchCategoryToDefault: false, bAddToTop: true))
                {
                    // Counts one added card under the signature source.
                    GetSystem().GetMatomoAnalytics().TrackAddCardCount(MatomoAnalytics.PADD_CARD_SOURCE.EmailSignature, 1);
                    // The raw input text is kept on the card as its note.
                    legWSCard.Note = pString;
                    GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_RECOG_SUCCESS), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                    // Gives the caller's ShowDialog a true result, marking that a card was
                    // created.
                    DialogResult = true;
                    GetSystem().GetGlobalObj().IdentifyCard = legWSCard;
                    GetSystem().GetGlobalObj().CardCollection.SetCurrentCard(legWSCard);
                    Close();
                }
                else
                {
                    GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_RECOG_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                GetSystem().ShowMessageBox(GetString(MLG_WOPTIONDLG.strID.ID_RECOG_FAIL), MessageBoxButton.OK, null, MessageBoxImage.Asterisk);
            }
        }

        private void btnRecancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Chooses a localized manual page. Twelve UI languages have a page of their own; any other
        /// language, English included, falls through to the default page.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string pURL = "";
            switch (GetSystem().GetProduct().UILanguage)
            {
                case MiriVio.WCUI_CharSet.ARABIC:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/ARB/ARB_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.CHINESE_SC:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/CHS/CHS_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.CHINESE_TC:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/CHT/CHT_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.SPANISH:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/ESP/ESP_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.FRENCH:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/FRN/FRN_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.GERMAN:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/GER/GER_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.ITALIAN:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/ITA/ITA_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.JAPANESE:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/JPN/JPN_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.KOREAN:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/KOR/KOR_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.DUTCH:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/NDL/NDL_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.POLISH:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/POL/POL_eSign.html";
                        break;
                    }

                case MiriVio.WCUI_CharSet.PORTUGUESE:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/PRT/PRT_eSign.html";
                        break;
                    }

                default:
                    {
                        pURL = "http://downloads.example/public/Download/manual/WorldCard/eSign/ENG/EN_eSign.html";
                        break;
                    }
            }
            WSSystem.GetSystem().GoURL(pURL);
        }

        /// <summary>
        /// The clipboard text goes in before the composition handlers are registered. The three
        /// registrations attach preview handlers to the input box through TextCompositionManager.
        /// </summary>
        private void MainWnd_Loaded(object sender, RoutedEventArgs e)
        {
            ClipBoardToClient();
            TextCompositionManager.AddPreviewTextInputHandler(tbRecogText, OnPreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(tbRecogText, OnPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(tbRecogText, OnPreviewTextInputUpdate);
        }

        private void MainWnd_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A committed composition ends the input-method session, so the TextChanged handler is
        /// reattached.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ImeFlag = false;
        }

        /// <summary>
        /// A starting composition detaches TextChanged, so partial composition text does not toggle
        /// the tip or the button.
        /// </summary>
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            ImeFlag = true;
        }

        private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            //未輸入或刪除輸入為回復ASIC輸入
            if (e.TextComposition.CompositionText.Length == 0)
                ImeFlag = false;
        }

        bool _imeFlag = false;
        /// <summary>
        /// The setter returns early when the value is unchanged, so the handler is never removed or
        /// added twice in a row. For example, Start sets true and removes it, Input sets false and
        /// adds it back, and a second Input call does nothing.
        /// </summary>
        bool ImeFlag
        {
            get => _imeFlag;
            set
            {
                if (_imeFlag == value)
                    // 值不相等才處理
                    return;
                if (value)
                {
                    tbRecogText.TextChanged -= new TextChangedEventHandler(TextBox_TextChanged);
                }
                else
                {
                    tbRecogText.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);
                }
                _imeFlag = value;
            }
        }
    }
}
