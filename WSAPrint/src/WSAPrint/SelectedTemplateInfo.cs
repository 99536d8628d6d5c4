/*
 * Plain data holders for print templates: a named category with its list of templates, and the
 * chosen template's category, file name and default flag.
 */
using System.Collections.Generic;
using WSAPrintTemplate;

namespace WSAPrint
{
    class SelectInfo
    {
        public SelectInfo()
        {
         
        }
    }

    class TemplateCatgory
    {
        public TemplateCatgory()
        {
            Name = "";
            vTemplate = new List<TempalteInfo>();
        }

        public string Name { get; set; }

        public List<TempalteInfo> vTemplate { get; set; }

        /// <summary>
        /// Lets list controls display the category by its Name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }

    public class SelectedTemplate
    {
        public WSAPrintTemplate.PrintTemplateManager.eTemplateCat CateID;
        public string FileName;
        public bool IsDefult;
        
        public SelectedTemplate()
        {

        }
    }
}
