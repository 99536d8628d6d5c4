using System;
using System.IO;
using System.Linq;
using MiriVio;
using WSAPrintTemplate;
using WSBGlobal;
using WSBUtility;
using Xunit;

namespace WCSevenX.Tests.WSAPrint
{
    /// <summary>
    /// PrintTemplateManager as WSAPrintPanel creates it: the product's template folder with the shipped
    /// default templates, and a project folder for the user's templates. Only the paths that load no
    /// WPF type run under Mono (template headers, files, categories).
    /// </summary>
    public class PrintTemplateManagerTests : IDisposable
    {
        private readonly string userFolder = Path.Combine(Path.GetTempPath(), "wsaprint-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly PrintTemplateManager manager;

        public PrintTemplateManagerTests()
        {
            EnviObj envi = new EnviObj { LogPath = userFolder + "Log" + Path.DirectorySeparatorChar, LogLevel = (ulong)LOG_LEVEL.TRACE };
            string productFolder = new WSProduct(envi).GetPath(ProductFolderID.WCPF_PRINT_TEMPLATE);
            manager = new PrintTemplateManager(productFolder, userFolder, envi);
        }

        public void Dispose()
        {
            if (Directory.Exists(userFolder))
                Directory.Delete(userFolder, true);
        }

        private string UserFile(string strCat, string strFile)
        {
            return Path.Combine(userFolder, "Template", strCat, strFile);
        }

        [Fact]
        public void DefaultTemplatesAreListedByCategoryWithTheirNames()
        {
            TempalteInfo label = manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_LABEL, WCUI_CharSet.ENGLISH).Single();
            Assert.Equal("Label.template", label.FileName);
            Assert.Equal("Address label", label.TemplateName);
            Assert.True(label.IsDefultRoot);

            // A language without a name of its own falls back to the English name.
            TempalteInfo list = manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_ADDRESSBOOK, WCUI_CharSet.JAPANESE).Single();
            Assert.Equal("Address book", list.TemplateName);

            Assert.Empty(manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_USERDEFINE, WCUI_CharSet.ENGLISH));
        }

        [Fact]
        public void ExportedTemplateIsListedAsUserTemplateAndOnlyUserTemplatesAreDeleted()
        {
            TempalteInfo label = manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_LABEL, WCUI_CharSet.ENGLISH).Single();
            string strTarget = UserFile("UserDefine", "Mine.template");
            Assert.Equal(0, manager.ExportTemplate(label, strTarget));

            TempalteInfo mine = manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_USERDEFINE, WCUI_CharSet.ENGLISH).Single();
            Assert.Equal("Mine.template", mine.FileName);
            Assert.Equal("Address label", mine.TemplateName);
            Assert.False(mine.IsDefultRoot);

            Assert.Equal(5, manager.DeleteTemplate(label));
            Assert.Single(manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_LABEL, WCUI_CharSet.ENGLISH));
            Assert.Equal(0, manager.DeleteTemplate(mine));
            Assert.False(File.Exists(strTarget));
        }

        [Fact]
        public void ExportToAMissingFolderFailsAndAFileThatIsNoTemplateIsNotImported()
        {
            TempalteInfo label = manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_LABEL, WCUI_CharSet.ENGLISH).Single();
            Assert.Equal(3, manager.ExportTemplate(label, Path.Combine(userFolder, "missing", "x.template")));

            string strOther = Path.Combine(userFolder, "Other.template");
            File.WriteAllText(strOther, "not a template");
            Assert.Null(manager.ImportTemplate(strOther));
            Assert.False(File.Exists(UserFile("UserDefine", "Other.template")));
        }
    }
}
