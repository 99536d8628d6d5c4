using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace WCSevenX.Tests.WSAEdit
{
    /// <summary>
    /// The edit view builds its organization groups from the page that WEdit_Organize.InitializeComponent
    /// loads by the URI "/WSAEdit;component/wedit_organize.xaml".
    /// </summary>
    public class EditViewPageTests
    {
        [Fact]
        public void TheOrganizationPageLiesUnderTheNameItsCodeLoads()
        {
            Assembly edit = Assembly.Load("WSAEdit");
            using (ResourceReader reader = new ResourceReader(edit.GetManifestResourceStream("WSAEdit.g.resources")))
                Assert.Contains("wedit_organize.baml", reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
        }
    }
}
