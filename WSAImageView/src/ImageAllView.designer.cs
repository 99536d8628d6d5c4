using System.Windows.Controls;

namespace WSAImageView
{
    public partial class ImageAllView : UserControl
    {
    }
}
