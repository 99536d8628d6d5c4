using System.Windows.Controls;

namespace WSAPrint
{
    public class WSPreviewPanel : UserControl
    {
    }
}
