/*
 * Describes one print template: its category, file name, display name and whether it is the
 * default root, all exposed read-only. Instances order themselves by template name through the
 * non-generic IComparable, so collections of them sort alphabetically by name.
 */
using System;

namespace WSAPrintTemplate
{
    public class TempalteInfo : System.IComparable
    {
        private PrintTemplateManager.eTemplateCat m_eTemplateCat    = PrintTemplateManager.eTemplateCat.TC_ADDRESSBOOK;
        private bool                              m_IsDefultRoot    = false;
        private string                            m_strFileName     = null;
        private string                            m_strTemplateName = "";
        
        
        /// <summary>
        /// This form leaves the category TC_ADDRESSBOOK, the file name null and the name empty, so
        /// such an instance sorts before any with a non-empty name.
        /// </summary>
        public TempalteInfo()
        {
        }


        public TempalteInfo(PrintTemplateManager.eTemplateCat TemplateCat,
                    string  strFileName, 
                    string  strTemplateName,
                    bool  bIsDefaultRoot)
        {
            m_eTemplateCat    = TemplateCat;
            m_strFileName     = strFileName;
            m_strTemplateName = strTemplateName;
            m_IsDefultRoot    = bIsDefaultRoot;

            return;
        }
        

        public PrintTemplateManager.eTemplateCat CatID
        {
            get
            {
                return m_eTemplateCat;
            }
        }
        
        public string FileName
        {
            get
            {
                return m_strFileName;
            }
        }


        public bool IsDefultRoot
        {
            get
            {
                return m_IsDefultRoot;
            }
        }


        public string TemplateName
        {
            get
            {
                return m_strTemplateName;
            }
        }


        /// <summary>
        /// Compares names with string.CompareTo, which is culture-sensitive; for example "Labels"
        /// sorts before "Letters" because 'a' precedes 'e'. Anything other than a TempalteInfo,
        /// including null, raises ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            TempalteInfo ot = obj as TempalteInfo;

            if (ot != null)
            {   
                string strThis    = this.TemplateName;
                string strOT      = ot.TemplateName;

                return (strThis.CompareTo(strOT));
            }
            else
            {
                throw new ArgumentException("Object is invalid");
            }
        }

    }
}
