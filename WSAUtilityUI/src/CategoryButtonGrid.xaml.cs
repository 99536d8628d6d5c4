/*
 * Shows the currently chosen category on a button and lets the user change it through
 * CategorySettingDialog, whose callback, SetCategory, writes the pick back into the button, its
 * label and m_CurrentCategory.
 */
using System.Windows;
using System.Windows.Controls;

namespace WSAUtilityUI
{
    /// <summary>
    /// CategoryButtonGrid.xaml 的互動邏輯
    /// </summary>
    public partial class CategoryButtonGrid : System.Windows.Controls.UserControl
    {
        WCSQLDB.Category m_CurrentCategory = null;
        public WCSQLDB.Category currentCategory
        {
            get { return m_CurrentCategory; }
        }

        public CategoryButtonGrid()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(CategoryButtonGrid_Loaded);
        }

        private void CategoryButtonGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // The hint text comes from WSAUTILITYUI.mlg by numeric id and is wrapped in
            // parentheses.
            CategoryBtnInfo.Text = "(" + WSBSystem.WSSystem.GetSystem().GetUIString("WSAUTILITYUI.mlg",182 ) + ")";
        }

        private void CategoryBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog reports the user's choice through SetCategory, and the category kept in
            // the button's Tag is preselected.
            CategorySettingDialog sd = new CategorySettingDialog(true);
            sd.SelectCategoryCallBack = new CategorySettingDialog.SelectCategoryCallBackDelegate(SetCategory);

            if (CategoryBtn.Tag is WCSQLDB.Category)
            {
                WCSQLDB.Category cat = CategoryBtn.Tag as WCSQLDB.Category;
                sd.SetDefaultCategory(cat);
            }

            sd.Owner = Window.GetWindow(this);
            sd.ShowDialog();
        }

        /// <summary>
        /// Updates the label, the Tag and the current category together; the hint is hidden only
        /// for the unfiled category.
        /// </summary>
        public void SetCategory(WCSQLDB.Category aCategory)
        {
            CateText.Text = aCategory.CategoryName;
            CategoryBtn.Tag = aCategory;
            m_CurrentCategory = aCategory;

            if (WCSQLDB.WCSpecCategory.IsUnFiled (aCategory.CategoryID))
            {
                CategoryBtnInfo.Visibility = Visibility.Hidden;
            }
            else
            {
                CategoryBtnInfo.Visibility = Visibility.Visible ;
            }
        }
    }
}
