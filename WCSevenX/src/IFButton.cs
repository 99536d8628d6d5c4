using System.Windows;

namespace WCSevenX
{
    public class IFButton: WSABaseUI.XImageButton
    {
         public MiriVio.WSCard.IndexFiledSettingType IndexFieldSettingType
        {
            get { return (MiriVio.WSCard.IndexFiledSettingType)GetValue(IndexFieldSettingTypeProperty); }
            set { SetValue(IndexFieldSettingTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IndexFiledSettingType.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IndexFieldSettingTypeProperty =
            DependencyProperty.Register("IndexFieldSettingType", typeof(MiriVio.WSCard.IndexFiledSettingType), typeof(IFButton ));
    }
}
