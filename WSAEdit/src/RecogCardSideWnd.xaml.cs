/*
 * Dialog that asks which side of a card to recognize: front, back or both. The constructor enables
 * and pre-selects the radio buttons according to which sides exist. OK maps the checked button to
 * RecogCardSide and closes the window, while Cancel closes it without changing anything. The
 * caller reads RecogCardSide after the window has closed, and None means nothing was chosen.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WSAEdit
{
    /// <summary>
    /// RecogCardSideWnd.xaml 的交互逻辑
    /// </summary>
    public partial class RecogCardSideWnd : Window
    {
        #region CardSide 警告面标记
        /// <summary>
        /// Front is 1, Back is 2 and Both is 3; None (0) is the result when the dialog was
        /// cancelled.
        /// </summary>
        public enum CardSide
        {
            /// <summary>
            /// 未选择
            /// </summary>
            None = 0,
            /// <summary>
            /// 前面
            /// </summary>
            Front = 1,
            /// <summary>
            /// 反面
            /// </summary>
            Back,
            /// <summary>
            /// 正反面 
            /// </summary>
            Both
        }
        #endregion
        /// <summary>
        /// 多语言信息
        /// </summary>
        private MLG_WEDIT m_Mlg = new MLG_WEDIT();
        public MLG_WEDIT Text
        {
            get
            {
                return m_Mlg;
            }
        }
        /// <summary>
        /// 识别名片面状态
        /// </summary>
        public CardSide RecogCardSide { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public RecogCardSideWnd(bool bFrontExist,bool bBackExist)
        {
            InitializeComponent();

            // RecogCardSide starts as None so that Cancel, or closing the window by other means,
            // reports that no side was chosen.
            RecogCardSide = CardSide.None;
            //如果正面不存在，就把正面按钮禁用
            if (!bFrontExist)
            {
                // Front missing: only Back can be chosen, so it is pre-checked and the Front and
                // Both options are disabled.
                ra_Back.IsChecked = true;
                ra_Front.IsEnabled = false;
                ra_Both.IsEnabled = false;				
            }
            //如果反面不存在，就把反面按钮禁用
            if (!bBackExist)
            {
                // Back missing: Front is pre-checked. If both sides are missing, the previous
                // block also ran, so every option ends up disabled and Front is the last one
                // checked.
                ra_Front.IsChecked = true;
                ra_Back.IsEnabled = false;
                ra_Both.IsEnabled = false;
            }
            else if (bFrontExist)
            {
                // Reached only when both sides exist; Front is the default and all three options
                // stay enabled.
                ra_Front.IsChecked = true;
            }
        }
        /// <summary>
        /// 窗口关闭
        /// </summary>
        ~RecogCardSideWnd()
        {
 
        }
        #region Click 按钮点击事件
        /// <summary>
        /// 当按下OK按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            //只选择了正面环境
            if (ra_Front.IsChecked == true)
                RecogCardSide = CardSide.Front;
            //只选择了反面环境
            else if (ra_Back.IsChecked == true)
                RecogCardSide = CardSide.Back;
            //正反面同时选择
            else if (ra_Both.IsChecked == true)
                RecogCardSide = CardSide.Both;
            // If no option is checked, RecogCardSide stays None even though OK was pressed.
            Close();
        }
        /// <summary>
        /// 当按下Cancel按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching RecogCardSide, so it keeps the None set in the constructor.
            Close();
        }
        #endregion

        private void RecogWnd_Loaded(object sender, RoutedEventArgs e)
        {

        }


    }
}
