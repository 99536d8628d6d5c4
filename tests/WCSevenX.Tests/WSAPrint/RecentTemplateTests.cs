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
    /// The recent-templates list as printing fills it (SetRecentlyTemplate) and the template tree
    /// reads it back, over the product's template folder and a project folder of its own.
    /// </summary>
    public class RecentTemplateTests : IDisposable
    {
        private readonly string userFolder = Path.Combine(Path.GetTempPath(), "wsaprint-recent-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        private readonly PrintTemplateManager manager;

        public RecentTemplateTests()
        {
            EnviObj envi = new EnviObj { LogPath = userFolder + "Log" + Path.DirectorySeparatorChar, LogLevel = (ulong)LOG_LEVEL.TRACE };
            manager = new PrintTemplateManager(new WSProduct(envi).GetPath(ProductFolderID.WCPF_PRINT_TEMPLATE), userFolder, envi);
        }

        public void Dispose()
        {
            Directory.Delete(userFolder, true);
        }

        [Fact]
        public void RecentlyUsedUserAndShippedTemplatesAreFoundAgainFromTheRecentList()
        {
            TempalteInfo label = manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_LABEL, WCUI_CharSet.ENGLISH).Single();
            Assert.Equal(0, manager.ExportTemplate(label, Path.Combine(userFolder, "Template", "UserDefine", "Mine.template")));
            TempalteInfo mine = manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_USERDEFINE, WCUI_CharSet.ENGLISH).Single();
            manager.SetRecentlyTemplate(label);
            manager.SetRecentlyTemplate(mine);

            var recent = manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_RECENTLY, WCUI_CharSet.ENGLISH);
            Assert.Equal(new[] { "Label.template", "Mine.template" }, recent.Select(t => t.FileName));
            Assert.Equal(new[] { true, false }, recent.Select(t => t.IsDefultRoot));
            string copy = Path.Combine(userFolder, "copy.template");
            Assert.Equal(0, manager.ExportTemplate(recent[1], copy));
            Assert.Equal(File.ReadAllBytes(Path.Combine(userFolder, "Template", "UserDefine", "Mine.template")), File.ReadAllBytes(copy));

            // A recent template whose file is gone leaves the list.
            Assert.Equal(0, manager.DeleteTemplate(recent[1]));
            Assert.Equal("Label.template", manager.GetTemplatesInfoByCatID(PrintTemplateManager.eTemplateCat.TC_RECENTLY, WCUI_CharSet.ENGLISH).Single().FileName);
        }
    }
}
