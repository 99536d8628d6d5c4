/*
 * Stores print templates as XML files in two folder trees, a default root and a user root. Each
 * root holds a Template subfolder with one folder per category, and that folder's name is read
 * from a setting file in the same root. Public calls take a TempalteInfo and turn it into a path
 * through GetTemplatePath and the setting lookups. They then pass that path to ReadXMLFile or
 * WriteXMLFile, which convert between a Template object and a TemplateFile document by walking
 * child elements in a fixed position order, so every writer and reader pair must agree on element
 * order. The user setting file also keeps a recently used list under a RecentleyTemplate element,
 * which is rewritten in full on each change and is not allowed to grow once it reaches ten
 * entries. The constructor seeds the user category settings and folders before any other call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Xml;
using MiriVio;
using WSBUtility;

namespace WSAPrintTemplate
{
    /// <summary>
    /// Holds only the two root paths, the derived setting file paths and the logging context, all
    /// set in the constructor. Every method re-reads or rewrites files on each call, so no template
    /// data is cached between calls and two instances over the same roots see each other's changes.
    /// </summary>
    public sealed class PrintTemplateManager
    {
        /// <summary>
        /// Written into the header of every template that CreateTemplate builds. ReadXMLHeader
        /// takes the version from the file instead, so templates read back keep whatever version
        /// they were saved with.
        /// </summary>
        System.Version VERSION = new System.Version(1, 0);

        /// <summary>
        /// Cap on the recent list. SetRecentlyTemplate drops the front entry instead of
        /// de-duplicating once the queue holds this many or more, so the count stops growing at
        /// ten.
        /// </summary>
        const int MAXRECENTLYTEMPLATENUM = 10;
        /// <summary>
        /// Used for the save dialog filter and for listing. GetTemplatesInfoByCatID compares it
        /// with Path.GetExtension using ordinary string equality, so the match is case-sensitive
        /// and includes the dot.
        /// </summary>
        const string TEMPLATEEXTENSIONNAME = ".template";
        /// <summary>
        /// Subfolder placed after either root path. Category folder names from the setting file are
        /// appended directly to it, which is why it ends with a backslash.
        /// </summary>
        const string TEMPLATEPARENTROOT = @"Template\";
        /// <summary>
        /// Setting file name. It is joined straight onto each root path with no separator added, so
        /// both roots must end with a path separator for the result to name a file inside them.
        /// </summary>
        const string TEMPLATESETTINGNAME = "WPrintModel.setting";


        /// <summary>
        /// Logging context passed to every WSLog.WriteLog call in this class.
        /// </summary>
        private WSBUtility.EnviObj m_envobj = null;
        /// <summary>
        /// Root for shipped templates. Templates listed from here are flagged IsDefultRoot, and
        /// DeleteTemplate refuses to remove them.
        /// </summary>
        private string m_strAbsDefaultPath = "";
        private string m_strAbsDefaultSettingPath = "";
        /// <summary>
        /// Root for user templates and the user setting file. Imports, the category folders made by
        /// CreatCheck and the recent list all live under it.
        /// </summary>
        private string m_strAbsUserPath = "";
        /// <summary>
        /// Full path of the user setting file. The recent-list methods and InitialCheck check and
        /// load it directly instead of going through the setting helpers.
        /// </summary>
        private string m_strAbsUserSettingPath = "";

        /// <summary>
        /// Category ids. Each member's ToString text is the key under the CategoryRoot section and
        /// the CatID text stored in the recent list, so renaming a member breaks lookups of already
        /// stored entries. TC_RECENTLY is a virtual category: it gets a setting entry but no
        /// folder.
        /// </summary>
        public enum eTemplateCat
        {
            TC_RECENTLY = 0,
            TC_USERDEFINE,
            TC_ADDRESSBOOK,
            TC_LETTER,
            TC_PHONEBOOK,
            TC_LABEL,
            TC_CARD
        };

        /// <summary>
        /// Stores both roots and derives the setting file paths by plain concatenation, then runs
        /// InitialCheck. InitialCheck writes the category settings and creates folders under the
        /// user root, so the user root must be writable. A folder failure surfaces here as the
        /// exception thrown by CreatCheck.
        /// </summary>
        public PrintTemplateManager(string strAbsDefaultPath, string strAbsUserPath, WSBUtility.EnviObj envobj)
        {
            m_envobj = envobj;
            m_strAbsDefaultPath = strAbsDefaultPath;

            m_strAbsUserPath = strAbsUserPath;
            m_strAbsUserSettingPath = m_strAbsUserPath + TEMPLATESETTINGNAME;
            m_strAbsDefaultSettingPath = m_strAbsDefaultPath + TEMPLATESETTINGNAME;

            // Must run after the path fields are set, because CreatCheck and the setting helpers
            // build every path from them.
            InitialCheck();
        }

        /// <summary>
        /// Seeds the user setting file with the seven category folder names, then creates Template
        /// plus one folder per category except Recently. Only bUserSettingFileOK is consulted.
        /// Folder names are read back from the setting file rather than taken from the literals
        /// just written, so the folders match whatever GetUserSettingValue returns. If a read
        /// fails, the name is empty and the path collapses to the Template folder itself, which
        /// already exists at that point.
        /// </summary>
        private void CreatCheck(bool bUserSettingFileOK, bool bDefaultSettingFileOK)
        {
            string strRootCatPath = "";
            string strTemplateCatValue = "";
            string strfullPath = "";
            try
            {
                if (!bUserSettingFileOK)
                {
                    //Creat New One
                    SetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_RECENTLY.ToString(), "Recently");
                    // Keys are enum names such as TC_LETTER and values are folder names.
                    // SetUserSettingValue logs and swallows its own errors, so a failed write
                    // never reaches the catch below.
                    SetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_USERDEFINE.ToString(), "UserDefine");
                    SetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_ADDRESSBOOK.ToString(), "Addressbook");
                    SetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_LETTER.ToString(), "Letter");
                    SetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_LABEL.ToString(), "Label");
                    SetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_PHONEBOOK.ToString(), "Phonebook");
                    SetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_CARD.ToString(), "Card");

                    // The Template folder is made first because every category folder is nested
                    // inside it.
                    strRootCatPath = m_strAbsUserPath + TEMPLATEPARENTROOT;
                    if (!Directory.Exists(strRootCatPath))
                    {
                        Directory.CreateDirectory(strRootCatPath);
                    }

                    // TC_RECENTLY is left out of the folder creation. It has no folder of its own,
                    // and GetTemplatePath returns an empty path for a category whose folder
                    // setting is Recently.
                    GetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_USERDEFINE.ToString(), out strTemplateCatValue);
                    strfullPath = strRootCatPath + strTemplateCatValue;
                    if (!Directory.Exists(strfullPath))
                    {
                        Directory.CreateDirectory(strfullPath);
                    }

                    GetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_ADDRESSBOOK.ToString(), out strTemplateCatValue);
                    strfullPath = strRootCatPath + strTemplateCatValue;
                    if (!Directory.Exists(strfullPath))
                    {
                        Directory.CreateDirectory(strfullPath);
                    }
                    GetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_LETTER.ToString(), out strTemplateCatValue);
                    strfullPath = strRootCatPath + strTemplateCatValue;
                    if (!Directory.Exists(strfullPath))
                    {
                        Directory.CreateDirectory(strfullPath);
                    }
                    GetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_LABEL.ToString(), out strTemplateCatValue);
                    strfullPath = strRootCatPath + strTemplateCatValue;
                    if (!Directory.Exists(strfullPath))
                    {
                        Directory.CreateDirectory(strfullPath);
                    }
                    GetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_PHONEBOOK.ToString(), out strTemplateCatValue);
                    strfullPath = strRootCatPath + strTemplateCatValue;
                    if (!Directory.Exists(strfullPath))
                    {
                        Directory.CreateDirectory(strfullPath);
                    }
                    GetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", eTemplateCat.TC_CARD.ToString(), out strTemplateCatValue);
                    strfullPath = strRootCatPath + strTemplateCatValue;
                    if (!Directory.Exists(strfullPath))
                    {
                        Directory.CreateDirectory(strfullPath);
                    }

                    
                }
            }
            catch (Exception ex)
            {
                // Any failure here, such as a denied CreateDirectory, is replaced by this generic
                // exception without the original as inner exception, and it propagates out of the
                // constructor.
                throw new Exception("Creat Template Path fail");
            }
            
        }
        /// <summary>
        /// Both flags start false, so the condition below always holds and CreatCheck runs on every
        /// construction, rewriting the seven category entries each time. The block after it looks
        /// in the user setting file for a Configuration element with a CategoryRoot child. Any
        /// error while loading or scanning is swallowed.
        /// </summary>
        private void InitialCheck()
        {
            bool bUserSettingFileOK = false;
            bool bDefaultSettingFileOK = false;

            if (!bUserSettingFileOK || !bDefaultSettingFileOK)
            {
                CreatCheck(bUserSettingFileOK, bDefaultSettingFileOK);
            }

            try
            {
                System.Xml.XmlDocument outXmlDoc = new XmlDocument();

                if (System.IO.Directory.Exists(m_strAbsUserSettingPath))
                {
                    outXmlDoc.Load(m_strAbsUserSettingPath);

                    // Walks the top-level nodes, which include the XML declaration and comments,
                    // and looks only at direct children of Configuration. The first CategoryRoot
                    // found sets the flag and ends the inner loop.
                    for (int iDepth = 0; iDepth < outXmlDoc.ChildNodes.Count; ++iDepth)
                    {
                        if (outXmlDoc.ChildNodes.Item(iDepth).Name == "Configuration")
                        {
                            for (int iCategoryCount = 0; iCategoryCount < outXmlDoc.ChildNodes.Item(iDepth).ChildNodes.Count; ++iCategoryCount)
                            {
                                if (outXmlDoc.ChildNodes.Item(iDepth).ChildNodes.Item(iCategoryCount).Name == "CategoryRoot")
                                {
                                    bUserSettingFileOK = true;
                                    break;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Read-modify-write: loads the full template from its path, replaces the name for the
        /// given charset and writes the whole file back. The template file must exist and parse,
        /// because GetTemplate yields null otherwise and the call on that result would throw.
        /// </summary>
        public void ChangeTemplateName(TempalteInfo TemplateInfo, MiriVio.WCUI_CharSet charset, string strName)
        {
            Template aTemplate = GetTemplate(TemplateInfo);
            aTemplate.SetTemplateName(charset, strName);
            // Returns nothing, so the 0 or 3 code from WriteTemplate is not passed on to the
            // caller.
            WriteTemplate(TemplateInfo, aTemplate);
        }
        /// <summary>
        /// Builds a blank template of the given type, writes it at once to the path for
        /// TemplateInfo and returns the in-memory object. Later edits to that object reach disk
        /// only through another WriteTemplate.
        /// </summary>
        public Template CreateTemplate(TempalteInfo TemplateInfo, eTemplateType eTemplateType, MiriVio.WCUI_CharSet charset, string strTemplateName)
        {
            Template aTemplate = null;


            Version aVersion = new Version(1, 0);
            List<TemplateName> pTemplateNames = new List<TemplateName>();
            TemplateName templateName = new TemplateName(charset, strTemplateName);
            pTemplateNames.Add(templateName);
            // The name is stored twice, under the requested charset and under ENGLISH. This lets
            // the English fallback in GetTemplatesInfoByCatID find it when the list is shown in
            // another charset. When ENGLISH is requested, both entries carry the same charset.
            TemplateName templateName2 = new TemplateName(WCUI_CharSet.ENGLISH, strTemplateName);
            pTemplateNames.Add(templateName2);




            // The header version comes from the VERSION field, so new files are stamped 1.0.
            HeaderData headerData = new HeaderData(VERSION, eTemplateType, pTemplateNames);
            PaperData paperData = null;

            // Fully transparent: alpha and all colour channels are 0.
            System.Windows.Media.Color backGroundColor = Color.FromArgb(0, 0, 0, 0);

            // Model list handed to PaperData. For an eTemplateType other than Label or List,
            // neither case runs, paperData stays null, and the written file holds only a header.
            List<object> modelInfo = new List<object>();
            switch (eTemplateType)
            {
                case eTemplateType.Label:
                    // Opaque black model border. The ModelLabel gets width 591, height 591, no
                    // items and border thickness 3. GetModelLabel rebuilds it with the same
                    // argument order, width first.
                    System.Windows.Media.Color modelBoarderColor = Color.FromArgb(255, 0, 0, 0);
                    ModelLabel aModelLabel = new ModelLabel(591, 591, null, 3, modelBoarderColor);
                    modelInfo.Add(aModelLabel);
                    // Label paper. PaperData arguments run: paper type, 1 row, 1 column, row
                    // distance 0, column distance 0, direction, borders top 0, bottom 0, left 295,
                    // right 0, background, print border true, no page items, page type, page
                    // position, models, width 898, height 591 and DPI 300. ReadPaper passes its
                    // values in this same order.
                    paperData = new PaperData(ePaperType.Custom, 1, 1, 0, 0, eDataDirection.TopToButtom, 0, 0, 295, 0, backGroundColor, true, null, ePageType.None, ePagePosition.Down, modelInfo, 898, 591, 300);
                    break;
                case eTemplateType.List:
                    System.Windows.Media.Color ModelListBoarderColor = Color.FromArgb(255, 0, 0, 0);
                    // List model: title shown on all pages, title height 100, content height 100,
                    // no columns yet, border thickness 3 in opaque black.
                    ModelList aModelList = new ModelList(eShowTtitle.AllPage, 100, 100, null, 3, ModelListBoarderColor);
                    modelInfo = new List<object>();
                    modelInfo.Add(aModelList);
                    // List paper: one row and one column, borders top 236, bottom 236, left 177,
                    // right 177, width 2480 and height 3508 at 300 DPI.
                    paperData = new PaperData(ePaperType.Custom, 1, 1, 0, 0, eDataDirection.TopToButtom, 236, 236, 177, 177, backGroundColor, true, null, ePageType.None, ePagePosition.Down, modelInfo, 2480, 3508, 300);
                    break;
            }


            // Pairs the header with the paper, which is null for types other than Label and List.
            aTemplate = new Template(headerData, paperData);

            // Written before returning, so the file already exists under its category when the
            // caller lists the category again.
            WriteTemplate(TemplateInfo, aTemplate);

            return aTemplate;
        }

        /// <summary>
        /// Returns 0 when the user file was deleted, 4 when File.Delete threw, and 5 for a
        /// default-root template, which is never deleted. File.Delete does not throw for a missing
        /// file, so a stale entry also returns 0. The recent list is left as is; the entry drops
        /// out of it later, when GetTemplatesInfoByCatID fails to read the file.
        /// </summary>
        public int DeleteTemplate(TempalteInfo TemplateInfo)
        {
            int iReturn = 0;

            // The path is resolved before the root check. A TC_RECENTLY category gives an empty
            // path, and File.Delete then throws, which yields 4.
            string strPath = GetTemplatePath(TemplateInfo);

            if (!TemplateInfo.IsDefultRoot)
            {
                try
                {
                    File.Delete(strPath);
                }
                catch (Exception e)
                {
                    return 4;
                }
            }
            else
            {
                return 5;
            }
            return iReturn;
        }
        /// <summary>
        /// Copies the stored file byte for byte to strPath, overwriting any existing file there.
        /// Success returns 0; any failure is logged and returns 3. The content is not parsed, so a
        /// damaged template is exported as it is.
        /// </summary>
        public int ExportTemplate(TempalteInfo TemplateInfo, string strPath)
        {
            int iReturn = 0;
            try
            {
                File.Copy(GetTemplatePath(TemplateInfo), strPath, true);
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "ExportTemplate fail with Path" + strPath + "\r\n" + ex.Message);
                return 3;
            }
            return iReturn;
        }
        /// <summary>
        /// Full read of header and paper. Returns null when the file is missing or fails to parse,
        /// because ReadXMLFile logs and swallows parse errors.
        /// </summary>
        public Template GetTemplate(TempalteInfo TemplateInfo)
        {
            string strPath = GetTemplatePath(TemplateInfo);
            Template aTemplate = ReadXMLFile(strPath);
            return aTemplate;

        }
        /// <summary>
        /// Parses the whole file first and copies it only when that succeeds. The copy goes into
        /// the user-defined category under its own file name, overwriting a template of the same
        /// name. Returns the parsed template or null. Copy errors are not caught here and reach the
        /// caller.
        /// </summary>
        public Template ImportTemplate(string strPath)
        {
            Template aTemplate = null;
            aTemplate = ReadXMLFile(strPath);
            if (aTemplate != null)
            {
                // The display name is empty and the root flag false, so GetTemplatePath resolves
                // the destination under the user root's UserDefine folder name.
                TempalteInfo TemplateInfo = new TempalteInfo(eTemplateCat.TC_USERDEFINE, Path.GetFileName(strPath), "", false);
                File.Copy(strPath, GetTemplatePath(TemplateInfo), true);
            }
            return aTemplate;
        }
        /// <summary>
        /// Asks for a destination through a save dialog limited to *.template, writes aTemplate
        /// there through WriteXMLFile, and returns its code, 0 or 3.
        /// </summary>
        public int TemplateSaveAs(TempalteInfo TemplateInfo, Template aTemplate)
        {
            int iR = 0;
            string strDestinationPath = "";

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.DefaultExt = "*" + TEMPLATEEXTENSIONNAME;
            // The text before the bar is the label shown in the dialog and the text after it is
            // the match pattern; both are *.template.
            saveFileDialog.Filter = "*" + TEMPLATEEXTENSIONNAME + "|*" + TEMPLATEEXTENSIONNAME;

            bool? bRetDialog = saveFileDialog.ShowDialog();

            // A bool? is compared with true, so a cancelled (false) or null result skips taking
            // the file name.
            if (bRetDialog == true)
            {
                try
                {
                    strDestinationPath = saveFileDialog.FileName;

                }
                catch (Exception e)
                {

                    throw new System.Configuration.ConfigurationException("DeleteTemplate XML Fail\r\n" + e.Message, e);
                }
            }
            iR = WriteXMLFile(strDestinationPath, aTemplate);

            return iR;
        }
        /// <summary>
        /// Serializes the whole template to the path derived from TemplateInfo, replacing any file
        /// there. Returns 0 on success or 3 when saving fails. For a category whose folder setting
        /// is Recently the path is empty, so the save fails and returns 3.
        /// </summary>
        public int WriteTemplate(TempalteInfo TemplateInfo, Template aTemplate)
        {
            int iReturn = 0;

            string strPath = GetTemplatePath(TemplateInfo);

            iReturn = WriteXMLFile(strPath, aTemplate);

            return iReturn;
        }

        #region PrintTemplate
        /// <summary>
        /// Builds an ImageItem element whose children must stay in this order: Border,
        /// HoriAlignment, VertiAlignment, Rect, ZIndex, Opacity, Image. GetImageItem reads them by
        /// position, not by name. Enums and numbers are stored as ToString text and parsed back
        /// with Enum.Parse and uint or int parsing.
        /// </summary>
        private XmlNode AddImageItem(XmlDocument XmlFile, ImageItem imageItem)
        {
            XmlNode itemnode = XmlFile.CreateElement("ImageItem");



            //Border
            XmlNode Border = XmlFile.CreateElement("Border");

            // A border is Thinkness first, then a Color element holding Alpha, Red, Green and
            // Blue. The same nested shape is used for every border in the file.
            XmlElement Thinkness = XmlFile.CreateElement("Thinkness");
            Thinkness.InnerText = imageItem.border.Thinkness.ToString();
            Border.AppendChild(Thinkness);

            XmlNode BorderColor = XmlFile.CreateElement("Color");

            XmlElement bordercolorAlpha = XmlFile.CreateElement("Alpha");
            bordercolorAlpha.InnerText = imageItem.border.Color.A.ToString();
            BorderColor.AppendChild(bordercolorAlpha);

            XmlElement bordercolorRed = XmlFile.CreateElement("Red");
            bordercolorRed.InnerText = imageItem.border.Color.R.ToString();
            BorderColor.AppendChild(bordercolorRed);

            XmlElement bordercolorGreen = XmlFile.CreateElement("Green");
            bordercolorGreen.InnerText = imageItem.border.Color.G.ToString();
            BorderColor.AppendChild(bordercolorGreen);

            XmlElement bordercolorBlue = XmlFile.CreateElement("Blue");
            bordercolorBlue.InnerText = imageItem.border.Color.B.ToString();
            BorderColor.AppendChild(bordercolorBlue);

            Border.AppendChild(BorderColor);

            // Border is appended first, at position 0, where every item reader expects it.
            itemnode.AppendChild(Border);




            XmlElement HoriAlignment = XmlFile.CreateElement("HoriAlignment");
            HoriAlignment.InnerText = imageItem.HoriAlignment.ToString();
            itemnode.AppendChild(HoriAlignment);

            XmlElement VertiAlignment = XmlFile.CreateElement("VertiAlignment");
            VertiAlignment.InnerText = imageItem.VertiAlignment.ToString();
            itemnode.AppendChild(VertiAlignment);

            XmlNode Rect = XmlFile.CreateElement("Rect");

            XmlElement RectLeft = XmlFile.CreateElement("Left");
            RectLeft.InnerText = imageItem.Rect.Left.ToString();
            Rect.AppendChild(RectLeft);

            XmlElement RectTop = XmlFile.CreateElement("Top");
            RectTop.InnerText = imageItem.Rect.Top.ToString();
            Rect.AppendChild(RectTop);

            // The element is spelled Witdh in the file. Readers index Rect children by position,
            // so the name itself is never checked.
            XmlElement RectWitdh = XmlFile.CreateElement("Witdh");
            RectWitdh.InnerText = imageItem.Rect.Width.ToString();
            Rect.AppendChild(RectWitdh);

            XmlElement RectHeight = XmlFile.CreateElement("Height");
            RectHeight.InnerText = imageItem.Rect.Height.ToString();
            Rect.AppendChild(RectHeight);

            itemnode.AppendChild(Rect);

            XmlElement ZIndex = XmlFile.CreateElement("ZIndex");
            ZIndex.InnerText = imageItem.ZIndex.ToString();
            itemnode.AppendChild(ZIndex);


                // Opacity is read back as a uint, so the text stored here must be a whole
                // non-negative number.
                XmlElement Opacity = XmlFile.CreateElement("Opacity");
                Opacity.InnerText = imageItem.Opacity.ToString();
                itemnode.AppendChild(Opacity);
            
            // Image children are Src, FieldID, Size, Format and Buff, in the order GetImageItem
            // expects.
            XmlNode Image = XmlFile.CreateElement("Image");

            XmlElement imageSrc = XmlFile.CreateElement("Src");
            imageSrc.InnerText = imageItem.image.Src.ToString();
            Image.AppendChild(imageSrc);

            XmlElement imageFieldID = XmlFile.CreateElement("FieldID");
            imageFieldID.InnerText = imageItem.image.FieldID.ToString();
            Image.AppendChild(imageFieldID);

            XmlElement imageFieldSize = XmlFile.CreateElement("Size");
            imageFieldSize.InnerText = imageItem.image.Size.ToString();
            Image.AppendChild(imageFieldSize);

            XmlElement imageFormat = XmlFile.CreateElement("Format");
            imageFormat.InnerText = imageItem.image.Format.ToString();
            Image.AppendChild(imageFormat);

            XmlElement imageBuff = XmlFile.CreateElement("Buff");
           // Raw image bytes are turned into text with the system default code page, and
           // GetImageItem turns them back with the same encoding. A null buffer is written as an
           // empty element and reads back as an empty byte array.
           string strBuff="";
            if(imageItem.image.Buff != null)
            {
                strBuff = System.Text.Encoding.Default.GetString(imageItem.image.Buff);
            }
            imageBuff.InnerText =strBuff ;
            Image.AppendChild(imageBuff);


            // Image is the last child, at position 6.
            itemnode.AppendChild(Image);

            return itemnode;
        }
        /// <summary>
        /// Writes a ModelLabel element with children Height, Width, Border and ModelItems. Height
        /// is written before Width, and GetModelLabel reads them in that order before passing width
        /// first to the constructor.
        /// </summary>
        private XmlNode AddModelLabel(XmlDocument XmlFile, ModelLabel modelLabel)
        {
            XmlNode modelLabelnode = XmlFile.CreateElement("ModelLabel");

            XmlElement modelLabelHeight = XmlFile.CreateElement("Height");
            modelLabelHeight.InnerText = modelLabel.Height.ToString();
            modelLabelnode.AppendChild(modelLabelHeight);

            XmlElement modelLabelWidth = XmlFile.CreateElement("Width");
            modelLabelWidth.InnerText = modelLabel.Width.ToString();
            modelLabelnode.AppendChild(modelLabelWidth);

            XmlNode modelLabelBorder = XmlFile.CreateElement("Border");


            XmlElement modelLabelBorderThinkness = XmlFile.CreateElement("Thinkness");
            modelLabelBorderThinkness.InnerText = modelLabel.Border.Thinkness.ToString();
            modelLabelBorder.AppendChild(modelLabelBorderThinkness);
            XmlNode modelBordercolor = XmlFile.CreateElement("Color");

            XmlElement modelBordercolorAlpha = XmlFile.CreateElement("Alpha");
            modelBordercolorAlpha.InnerText = modelLabel.Border.Color.A.ToString();
            modelBordercolor.AppendChild(modelBordercolorAlpha);

            XmlElement modelBordercolorRed = XmlFile.CreateElement("Red");
            modelBordercolorRed.InnerText = modelLabel.Border.Color.R.ToString();
            modelBordercolor.AppendChild(modelBordercolorRed);

            XmlElement modelBordercolorGreen = XmlFile.CreateElement("Green");
            modelBordercolorGreen.InnerText = modelLabel.Border.Color.G.ToString();
            modelBordercolor.AppendChild(modelBordercolorGreen);

            XmlElement modelBordercolorBlue = XmlFile.CreateElement("Blue");
            modelBordercolorBlue.InnerText = modelLabel.Border.Color.B.ToString();
            modelBordercolor.AppendChild(modelBordercolorBlue);

            modelLabelBorder.AppendChild(modelBordercolor);

            modelLabelnode.AppendChild(modelLabelBorder);
           

            // ModelItems is always written, even when the label has no items, because
            // GetModelLabel looks for it at position 3.
            XmlNode modelLabelItems = XmlFile.CreateElement("ModelItems");
            // Items are checked by exact runtime type. A WordItem goes through AddWordItem and any
            // other item is treated as an ImageItem. A null list yields an empty ModelItems
            // element, which reads back as an empty list.
            List<Item> pModelItems = modelLabel.GetModelItems(false);
            if(pModelItems != null)
            {
                for (int i = 0; i < pModelItems.Count; ++i)
                {
                    if (pModelItems[i].GetType() == typeof(WordItem))
                    {
                        XmlNode itemnode = AddWordItem(XmlFile, pModelItems[i] as WordItem);
                        modelLabelItems.AppendChild(itemnode);
                    }
                    else
                    {
                        XmlNode itemnode = AddImageItem(XmlFile, pModelItems[i] as ImageItem);
                        modelLabelItems.AppendChild(itemnode);
                    }
                }
            }
            
            modelLabelnode.AppendChild(modelLabelItems);
            return modelLabelnode;
        }
        /// <summary>
        /// Writes a ModelList element with children ShowTitle, TitleHeight, ContentHeight, Border
        /// and ModelItems, the order GetModelList reads by position.
        /// </summary>
        private XmlNode AddModelList(XmlDocument XmlFile, ModelList modelList)
        {

            XmlNode modelListnode = XmlFile.CreateElement("ModelList");

            XmlElement modelListShowTitle = XmlFile.CreateElement("ShowTitle");
            modelListShowTitle.InnerText = modelList.ShowTitle.ToString();
            modelListnode.AppendChild(modelListShowTitle);

            XmlElement modelListTitleHeight = XmlFile.CreateElement("TitleHeight");
            modelListTitleHeight.InnerText = modelList.TitleHeight.ToString();
            modelListnode.AppendChild(modelListTitleHeight);

            XmlElement modelListContentHeight = XmlFile.CreateElement("ContentHeight");
            modelListContentHeight.InnerText = modelList.ContentHeight.ToString();
            modelListnode.AppendChild(modelListContentHeight);

            XmlNode modelListBorder = XmlFile.CreateElement("Border");


            XmlElement modelListBorderThinkness = XmlFile.CreateElement("Thinkness");
            modelListBorderThinkness.InnerText = modelList.Border.Thinkness.ToString();
            modelListBorder.AppendChild(modelListBorderThinkness);
            XmlNode modelListBordercolor = XmlFile.CreateElement("Color");

            XmlElement modelListBordercolorAlpha = XmlFile.CreateElement("Alpha");
            modelListBordercolorAlpha.InnerText = modelList.Border.Color.A.ToString();
            modelListBordercolor.AppendChild(modelListBordercolorAlpha);

            XmlElement modelListBordercolorRed = XmlFile.CreateElement("Red");
            modelListBordercolorRed.InnerText = modelList.Border.Color.R.ToString();
            modelListBordercolor.AppendChild(modelListBordercolorRed);

            XmlElement modelListBordercolorGreen = XmlFile.CreateElement("Green");
            modelListBordercolorGreen.InnerText = modelList.Border.Color.G.ToString();
            modelListBordercolor.AppendChild(modelListBordercolorGreen);

            XmlElement modelListBordercolorBlue = XmlFile.CreateElement("Blue");
            modelListBordercolorBlue.InnerText = modelList.Border.Color.B.ToString();
            modelListBordercolor.AppendChild(modelListBordercolorBlue);

            modelListBorder.AppendChild(modelListBordercolor);

            modelListnode.AppendChild(modelListBorder);
            XmlNode colModelListItems = XmlFile.CreateElement("ModelItems");

            // Each column becomes a ModelItem holding Width, TitleItem and ContentItem in that
            // order. The title and content wrappers each hold one WordItem or ImageItem, chosen by
            // exact runtime type, and are left empty for any other type.
            List<ListModelItem> pListModelItem = modelList.GetModelItems(false);
            if(pListModelItem != null)
            {
                for (int i = 0; i < pListModelItem.Count; ++i)
                {
                    XmlNode modelItems = XmlFile.CreateElement("ModelItem");


                    XmlElement Width = XmlFile.CreateElement("Width");
                    Width.InnerText = pListModelItem[i].Width.ToString();
                    modelItems.AppendChild(Width);

                    XmlElement TitleItem = XmlFile.CreateElement("TitleItem");
                    // The exact type comparison means a subclass of WordItem or ImageItem is not
                    // written.
                    if (pListModelItem[i].TitleItem.GetType() == typeof(WordItem))
                    {
                        XmlNode itemnode = AddWordItem(XmlFile, pListModelItem[i].TitleItem as WordItem);
                        TitleItem.AppendChild(itemnode);
                    }
                    else if (pListModelItem[i].TitleItem.GetType() == typeof(ImageItem))
                    {
                        XmlNode itemnode = AddImageItem(XmlFile, pListModelItem[i].TitleItem as ImageItem);
                        TitleItem.AppendChild(itemnode);
                    }
                    modelItems.AppendChild(TitleItem);

                    XmlElement ContentItem = XmlFile.CreateElement("ContentItem");
                    if (pListModelItem[i].ContentItem.GetType() == typeof(WordItem))
                    {
                        XmlNode itemnode = AddWordItem(XmlFile, pListModelItem[i].ContentItem as WordItem);
                        ContentItem.AppendChild(itemnode);
                    }
                    else if (pListModelItem[i].ContentItem.GetType() == typeof(ImageItem))
                    {
                        XmlNode itemnode = AddImageItem(XmlFile, pListModelItem[i].ContentItem as ImageItem);
                        ContentItem.AppendChild(itemnode);
                    }
                    modelItems.AppendChild(ContentItem);

                    colModelListItems.AppendChild(modelItems);
                }

            }
            
            modelListnode.AppendChild(colModelListItems);
            return modelListnode;
        }
        /// <summary>
        /// Writes the WordItem children in the order GetWordItem reads them: Border, HoriAlignment,
        /// VertiAlignment, Rect, ZIndex, BackgroundColor, Direction, TextTrimming, TextWrapping,
        /// Font, Text, TextColor. Inserting or reordering an element shifts every position the
        /// reader uses after it.
        /// </summary>
        private XmlNode AddWordItem(XmlDocument XmlFile, WordItem wordItem)
        {
            XmlNode itemnode = XmlFile.CreateElement("WordItem");

            //Border
            XmlNode Border = XmlFile.CreateElement("Border");

            XmlElement Thinkness = XmlFile.CreateElement("Thinkness");
            Thinkness.InnerText = wordItem.border.Thinkness.ToString();
            Border.AppendChild(Thinkness);

            XmlNode BorderColor = XmlFile.CreateElement("Color");

            XmlElement bordercolorAlpha = XmlFile.CreateElement("Alpha");
            bordercolorAlpha.InnerText = wordItem.border.Color.A.ToString();
            BorderColor.AppendChild(bordercolorAlpha);

            XmlElement bordercolorRed = XmlFile.CreateElement("Red");
            bordercolorRed.InnerText = wordItem.border.Color.R.ToString();
            BorderColor.AppendChild(bordercolorRed);

            XmlElement bordercolorGreen = XmlFile.CreateElement("Green");
            bordercolorGreen.InnerText = wordItem.border.Color.G.ToString();
            BorderColor.AppendChild(bordercolorGreen);

            XmlElement bordercolorBlue = XmlFile.CreateElement("Blue");
            bordercolorBlue.InnerText = wordItem.border.Color.B.ToString();
            BorderColor.AppendChild(bordercolorBlue);

            Border.AppendChild(BorderColor);

            itemnode.AppendChild(Border);




            XmlElement HoriAlignment = XmlFile.CreateElement("HoriAlignment");
            HoriAlignment.InnerText = wordItem.HoriAlignment.ToString();
            itemnode.AppendChild(HoriAlignment);

            XmlElement VertiAlignment = XmlFile.CreateElement("VertiAlignment");
            VertiAlignment.InnerText = wordItem.VertiAlignment.ToString();
            itemnode.AppendChild(VertiAlignment);

            XmlNode Rect = XmlFile.CreateElement("Rect");

            XmlElement RectLeft = XmlFile.CreateElement("Left");
            RectLeft.InnerText = wordItem.Rect.Left.ToString();
            Rect.AppendChild(RectLeft);

            XmlElement RectTop = XmlFile.CreateElement("Top");
            RectTop.InnerText = wordItem.Rect.Top.ToString();
            Rect.AppendChild(RectTop);

            XmlElement RectWitdh = XmlFile.CreateElement("Witdh");
            RectWitdh.InnerText = wordItem.Rect.Width.ToString();
            Rect.AppendChild(RectWitdh);

            XmlElement RectHeight = XmlFile.CreateElement("Height");
            RectHeight.InnerText = wordItem.Rect.Height.ToString();
            Rect.AppendChild(RectHeight);

            itemnode.AppendChild(Rect);

            XmlElement ZIndex = XmlFile.CreateElement("ZIndex");
            ZIndex.InnerText = wordItem.ZIndex.ToString();
            itemnode.AppendChild(ZIndex);

            // The background colour holds its four channels directly, without the nested Color
            // element that Border uses. GetWordItem reads them at child indexes 0 to 3.
            XmlNode BackgroundColor = XmlFile.CreateElement("BackgroundColor");

            XmlElement Alpha = XmlFile.CreateElement("Alpha");
            Alpha.InnerText = wordItem.BackGroundColor.A.ToString();
            BackgroundColor.AppendChild(Alpha);

            XmlElement Red = XmlFile.CreateElement("Red");
            Red.InnerText = wordItem.BackGroundColor.R.ToString();
            BackgroundColor.AppendChild(Red);

            XmlElement Green = XmlFile.CreateElement("Green");
            Green.InnerText = wordItem.BackGroundColor.G.ToString();
            BackgroundColor.AppendChild(Green);

            XmlElement Blue = XmlFile.CreateElement("Blue");
            Blue.InnerText = wordItem.BackGroundColor.B.ToString();
            BackgroundColor.AppendChild(Blue);

            itemnode.AppendChild(BackgroundColor);

            XmlElement Direction = XmlFile.CreateElement("Direction");
            Direction.InnerText = wordItem.Direction.ToString();
            itemnode.AppendChild(Direction);

            XmlElement TextTrimming = XmlFile.CreateElement("TextTrimming");
            TextTrimming.InnerText = wordItem.TextTrimming.ToString();
            itemnode.AppendChild(TextTrimming);

            XmlElement TextWrapping = XmlFile.CreateElement("TextWrapping");
            TextWrapping.InnerText = wordItem.TextWrapping.ToString();
            itemnode.AppendChild(TextWrapping);

            // Font children are FontFamily, Size, Style, Weight and TextDecorate. FontStyle and
            // FontWeight are stored as their ToString text, such as Italic or Bold, which
            // GetWordItem maps back through explicit switches.
            XmlNode Font = XmlFile.CreateElement("Font");

            XmlElement FontFamily = XmlFile.CreateElement("FontFamily");
            // FontFamily.ToString gives the family source text, which GetWordItem compares with
            // the Source of each installed font.
            FontFamily.InnerText = wordItem.font.FontFamily.ToString();
            Font.AppendChild(FontFamily);

            XmlElement Size = XmlFile.CreateElement("Size");
            Size.InnerText = wordItem.font.FontSize.ToString();
            Font.AppendChild(Size);

            XmlElement Style = XmlFile.CreateElement("Style");
            Style.InnerText = wordItem.font.FontStyle.ToString();
            Font.AppendChild(Style);

            XmlElement Weight = XmlFile.CreateElement("Weight");
            Weight.InnerText = wordItem.font.FontWeight.ToString();
            Font.AppendChild(Weight);

            XmlElement TextDecorate = XmlFile.CreateElement("TextDecorate");
            // TextDecorate holds a location name such as Underline, which GetWordItem matches
            // against the four TextDecorations sets. With no collection the element is left empty
            // and reads back as null.
            if (wordItem.font.TextDecorationCollection != null)
            {
                for (int i = 0; i < wordItem.font.TextDecorationCollection.Count; ++i)
                {
                    TextDecorate.InnerText = wordItem.font.TextDecorationCollection[i].Location.ToString();
                }
            }
            else
            {
                TextDecorate.InnerText = null;
            }


            Font.AppendChild(TextDecorate);

            itemnode.AppendChild(Font);

            // Text children are Src, FieldID and Content, with BFieldIDType added fourth below.
            XmlNode Text = XmlFile.CreateElement("Text");

            XmlElement TextSrc = XmlFile.CreateElement("Src");
            TextSrc.InnerText = wordItem.text.Src.ToString();
            Text.AppendChild(TextSrc);

            XmlElement TextFieldID = XmlFile.CreateElement("FieldID");
            TextFieldID.InnerText = wordItem.text.FieldID.ToString();
            Text.AppendChild(TextFieldID);

            XmlElement TextContent = XmlFile.CreateElement("Content");
            TextContent.InnerText = wordItem.text.Content.ToString();
            Text.AppendChild(TextContent);

            itemnode.AppendChild(Text);

            // BFieldIDType is added after Text is already attached. Appending Text again moves the
            // same node to the end, where it already is, so the document holds a single Text
            // element.
            XmlElement BFieldIDType = XmlFile.CreateElement("BFieldIDType");
            BFieldIDType.InnerText = wordItem.text.BFieldIDType.ToString();
            Text.AppendChild(BFieldIDType);

            itemnode.AppendChild(Text);

            // TextColor is the last child, again with the four channels in Alpha, Red, Green, Blue
            // order.
            XmlNode TextColor = XmlFile.CreateElement("TextColor");

            XmlElement TextColorALPHA = XmlFile.CreateElement("Alpha");
            TextColorALPHA.InnerText = wordItem.TextColor.A.ToString();
            TextColor.AppendChild(TextColorALPHA);

            XmlElement TextColorRED = XmlFile.CreateElement("Red");
            TextColorRED.InnerText = wordItem.TextColor.R.ToString();
            TextColor.AppendChild(TextColorRED);

            XmlElement TextColorGREEN = XmlFile.CreateElement("Green");
            TextColorGREEN.InnerText = wordItem.TextColor.G.ToString();
            TextColor.AppendChild(TextColorGREEN);

            XmlElement TextColorBLUE = XmlFile.CreateElement("Blue");
            TextColorBLUE.InnerText = wordItem.TextColor.B.ToString();
            TextColor.AppendChild(TextColorBLUE);

            itemnode.AppendChild(TextColor);

            return itemnode;
        }
        /// <summary>
        /// Rebuilds an ImageItem purely by child position. Three counters index the element, its
        /// child and the grandchild, and each group resets the inner counters before moving on.
        /// Element names are never checked, so a file with an extra or missing child gives wrong
        /// fields or an exception. Any exception is wrapped in a ConfigurationException, which
        /// ReadXMLFile catches.
        /// </summary>
        private ImageItem GetImageItem(XmlNode aXmlNode)
        {
            try
            {
                int iMainLayer = 0;
                int iSecondLayer = 0;
                int iThridLayer = 0;

                // Position 0 is Border. Its child 0 is Thinkness and child 1 is the Color element,
                // whose four children are read as bytes.
                uint uintBorderThinkness = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;


                //boarder
                byte byteborderColorAlpha = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThridLayer).InnerText);
                ++iThridLayer;
                byte byteborderColorRed = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThridLayer).InnerText);
                ++iThridLayer;
                byte byteborderColorGreen = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThridLayer).InnerText);
                ++iThridLayer;
                byte byteborderColorBlue = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThridLayer).InnerText);
                ++iThridLayer;
                // FromArgb takes alpha first. A value outside 0 to 255 has already failed in
                // byte.Parse.
                System.Windows.Media.Color borderColor = System.Windows.Media.Color.FromArgb(byteborderColorAlpha, byteborderColorRed, byteborderColorGreen, byteborderColorBlue);

                iSecondLayer = 0;
                iThridLayer = 0;
                ++iMainLayer;
                //HoriAlignment
                string strHoriAlignment = aXmlNode.ChildNodes.Item(iMainLayer).InnerText;
                // Enum.Parse takes the member names that ToString wrote, such as Left or Center.
                HorizontalAlignment hoAligment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), strHoriAlignment);
                ++iMainLayer;

                //VertiAlignment
                string strVertiAlignment = aXmlNode.ChildNodes.Item(iMainLayer).InnerText;
                VerticalAlignment veAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), strVertiAlignment);
                ++iMainLayer;

                //Rect
                uint iRectLeft = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                uint iRectTop = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                uint iRectWitdh = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                uint iRectHeight = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                // Rect fields are parsed as uint. A fractional or negative coordinate written from
                // a Rect therefore throws here.
                System.Windows.Rect boundary = new Rect(iRectLeft, iRectTop, iRectWitdh, iRectHeight);


                iSecondLayer = 0;
                ++iMainLayer;

                //Z
                int zIndex = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).InnerText);



                ++iMainLayer;
                // Opacity sits at position 5, right after ZIndex.
                uint opacity = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).InnerText);



                ++iMainLayer;
                //image

                string strimageSrc = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                // Image is position 6. Its children are read from index 0 because iSecondLayer was
                // reset after Rect.
                eItemSrc imageSrc = (eItemSrc)Enum.Parse(typeof(eItemSrc), strimageSrc);
                ++iSecondLayer;
                string strimageFieldID = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                WCFieldID imageFieldID = (WCFieldID)Enum.Parse(typeof(WCFieldID), strimageFieldID);
                ++iSecondLayer;
                uint imageFieldSize = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                string strimageFormat = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                eImageFormat imageFormat = (eImageFormat)Enum.Parse(typeof(eImageFormat), strimageFormat);
                ++iSecondLayer;
                string strimageBuff = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;

                // The Buff text is turned back into bytes with the same default encoding that
                // AddImageItem used.
                byte[] byteimageBuff = Encoding.Default.GetBytes(strimageBuff);

                ppBorder pBorder = new ppBorder(uintBorderThinkness, borderColor);
                ppImage pImage = new ppImage(imageSrc, imageFieldID, imageFieldSize, imageFormat, byteimageBuff);


                // Constructor order: z-index, alignments, bounds, opacity, border, image.
                ImageItem aImageItem = new ImageItem(zIndex, hoAligment, veAlignment, boundary, opacity, pBorder, pImage);

                return aImageItem;

            }
            catch (Exception ex)
            {
                throw new System.Configuration.ConfigurationException("Read ImageItem XML Fail\r\n" + ex.Message, ex);
            }
        }
        /// <summary>
        /// Reads Height, Width, Border and ModelItems by position and builds a ModelLabel with
        /// width passed before height. Children of ModelItems are matched by name, so unknown
        /// elements are skipped. If the fourth child is not named ModelItems, the label gets an
        /// empty item list.
        /// </summary>
        private ModelLabel GetModelLabel(XmlNode aXmlNode)
        {
            try
            {

                int iMainLayer = 0;
                int iSecondLayer = 0;
                int iThirdLayer = 0;
                // Stored order is Height then Width, as AddModelLabel writes them.
                uint uHight = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).InnerText);
                ++iMainLayer;
                uint uWidth = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).InnerText);
                ++iMainLayer;

                //Border
                uint uintBorderThinkness = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;

                byte byteborderColorAlpha = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).InnerText);
                ++iThirdLayer;
                byte byteborderColorRed = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).InnerText);
                ++iThirdLayer;
                byte byteborderColorGreen = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).InnerText);
                ++iThirdLayer;
                byte byteborderColorBlue = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).InnerText);
                ++iThirdLayer;
                System.Windows.Media.Color borderColor = System.Windows.Media.Color.FromArgb(byteborderColorAlpha, byteborderColorRed, byteborderColorGreen, byteborderColorBlue);
                ++iMainLayer;

                List<Item> pModelLabelItems = new List<Item>();
                // Only this name check guards the item list. A different element at position 3 is
                // ignored rather than reported.
                if (aXmlNode.ChildNodes.Item(iMainLayer).Name == "ModelItems")
                {
                    for (int iItemNum = 0; iItemNum < aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Count; iItemNum++)
                    {
                        if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).Name == "WordItem")
                        {
                            //WordItem

                            WordItem wordItem = GetWordItem(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum));
                            pModelLabelItems.Add(wordItem);
                        }
                        else if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).Name == "ImageItem")
                        {
                            //ImageItem
                            ImageItem imgItem = GetImageItem(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum));
                            pModelLabelItems.Add(imgItem);
                        }
                    }

                }

                ++iMainLayer;

                // Width is passed first. For example, a stored Height of 591 and Width of 898
                // gives ModelLabel(898, 591, …).
                ModelLabel aModelLabel = new ModelLabel(uWidth, uHight, pModelLabelItems, uintBorderThinkness, borderColor);

                return aModelLabel;


            }
            catch (Exception ex)
            {

                throw new System.Configuration.ConfigurationException("Read ModelLabel XML Fail\r\n" + ex.Message, ex);
            }
        }
        /// <summary>
        /// Reads ShowTitle, TitleHeight, ContentHeight, Border and ModelItems by position. Each
        /// ModelItem is read as Width at index 0, TitleItem at 1 and ContentItem at 2. The first
        /// child of each wrapper is dispatched on its name to GetWordItem or GetImageItem. A
        /// wrapper with any other name leaves that slot as the ListModelItem constructor set it.
        /// </summary>
        private ModelList GetModelList(XmlNode aXmlNode)
        {
            try
            {

                int iMainLayer = 0;
                int iSecondLayer = 0;
                int iThirdLayer = 0;
                int iFourthLayer = 0;

                //Show Title
                eShowTtitle showTitle;

                string strShowTitle = aXmlNode.ChildNodes.Item(iMainLayer).InnerText;

                showTitle = (eShowTtitle)Enum.Parse(typeof(eShowTtitle), strShowTitle);

                ++iMainLayer;

                //TitleHeight
                uint uTitleHeight = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).InnerText);
                ++iMainLayer;

                //Height
                uint uHeight = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).InnerText);
                ++iMainLayer;

                //Border
                uint uintBorderThinkness = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;

                byte byteborderColorAlpha = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).InnerText);
                ++iThirdLayer;
                byte byteborderColorRed = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).InnerText);
                ++iThirdLayer;
                byte byteborderColorGreen = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).InnerText);
                ++iThirdLayer;
                byte byteborderColorBlue = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).InnerText);
                ++iThirdLayer;
                System.Windows.Media.Color borderColor = System.Windows.Media.Color.FromArgb(byteborderColorAlpha, byteborderColorRed, byteborderColorGreen, byteborderColorBlue);
                ++iMainLayer;
                iSecondLayer = 0;

                List<ListModelItem> pAModelListItem = new List<ListModelItem>();

                // Children of ModelItems not named ModelItem are skipped, so columns keep their
                // document order.
                if (aXmlNode.ChildNodes.Item(iMainLayer).Name == "ModelItems")
                {
                    for (int iItemNum = 0; iItemNum < aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Count; iItemNum++)
                    {
                        if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).Name == "ModelItem")
                        {
                            // The column counters restart for each ModelItem. iThirdLayer stays at
                            // 0 because each wrapper holds exactly one item.
                            iSecondLayer = 0;
                            ListModelItem aListModelItem = new ListModelItem();
                            aListModelItem.Width = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).InnerText);
                            ++iSecondLayer;
                            iThirdLayer = 0;
                            if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).Name == "TitleItem")
                            {


                                if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).Name == "WordItem")
                                {
                                    //WordItem
                                    aListModelItem.TitleItem = GetWordItem(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer));
                                }
                                else if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).Name == "ImageItem")
                                {
                                    //ImageItem
                                    aListModelItem.TitleItem = GetImageItem(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer));
                                }
                            }
                            ++iSecondLayer;
                            // The same iThirdLayer value 0 is reused, so the content item must
                            // also be the first child of its wrapper.
                            if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).Name == "ContentItem")
                            {


                                if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).Name == "WordItem")
                                {
                                    //WordItem
                                    aListModelItem.ContentItem = GetWordItem(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer));
                                }
                                else if (aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer).Name == "ImageItem")
                                {
                                    //ImageItem
                                    aListModelItem.ContentItem = GetImageItem(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iItemNum).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThirdLayer));
                                }
                            }
                            pAModelListItem.Add(aListModelItem);
                        }
                    }

                }

                ++iMainLayer;

                // Constructor order: show-title mode, title height, content height, columns,
                // border thickness, border colour.
                ModelList aModelList = new ModelList(showTitle, uTitleHeight, uHeight, pAModelListItem, uintBorderThinkness, borderColor);
                return aModelList;
            }
            catch (Exception ex)
            {
                throw new System.Configuration.ConfigurationException("Read ModelList XML Fail\r\n" + ex.Message, ex);
            }
        }
        /// <summary>
        /// Mirror of AddWordItem, reading twelve children by position. An unknown font family,
        /// style, weight or decoration falls back to a default instead of failing. Enum, number and
        /// colour fields throw on bad text, and the error is wrapped in a ConfigurationException.
        /// </summary>
        private WordItem GetWordItem(XmlNode aXmlNode)
        {
            try
            {

                int iMainLayer = 0;
                int iSecondLayer = 0;
                int iThridLayer = 0;

                uint uintBorderThinkness = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;


                //boarder
                byte byteborderColorAlpha = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThridLayer).InnerText);
                ++iThridLayer;
                byte byteborderColorRed = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThridLayer).InnerText);
                ++iThridLayer;
                byte byteborderColorGreen = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThridLayer).InnerText);
                ++iThridLayer;
                byte byteborderColorBlue = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).ChildNodes.Item(iThridLayer).InnerText);
                ++iThridLayer;
                System.Windows.Media.Color borderColor = System.Windows.Media.Color.FromArgb(byteborderColorAlpha, byteborderColorRed, byteborderColorGreen, byteborderColorBlue);

                iSecondLayer = 0;
                iThridLayer = 0;
                ++iMainLayer;
                //HoriAlignment
                string strHoriAlignment = aXmlNode.ChildNodes.Item(iMainLayer).InnerText;
                HorizontalAlignment hoAligment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), strHoriAlignment);
                ++iMainLayer;

                //VertiAlignment
                string strVertiAlignment = aXmlNode.ChildNodes.Item(iMainLayer).InnerText;
                VerticalAlignment veAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), strVertiAlignment);
                ++iMainLayer;

                //Rect
                uint iRectLeft = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                uint iRectTop = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                uint iRectWitdh = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                uint iRectHeight = uint.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                System.Windows.Rect boundary = new Rect(iRectLeft, iRectTop, iRectWitdh, iRectHeight);


                iSecondLayer = 0;
                ++iMainLayer;

                //Z
                int zIndex = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).InnerText);
                ++iMainLayer;

                //BackgroundColor


                byte bytebackgoundColorAlpha = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                byte bytebackgoundColorRed = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                byte bytebackgoundColorGreen = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                byte bytebackgoundColorBlue = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                System.Windows.Media.Color backgroundColor = System.Windows.Media.Color.FromArgb(bytebackgoundColorAlpha, bytebackgoundColorRed, bytebackgoundColorGreen, bytebackgoundColorBlue);
                iSecondLayer = 0;
                ++iMainLayer;

                //Direction
                string strDirection = aXmlNode.ChildNodes.Item(iMainLayer).InnerText;
                eTextDirection eTextDirection = (eTextDirection)Enum.Parse(typeof(eTextDirection), strDirection);
                ++iMainLayer;

                //TextTrimming
                string strTextTrimming = aXmlNode.ChildNodes.Item(iMainLayer).InnerText;
                // TextTrimming and TextWrapping are the WPF enums, parsed from the names ToString
                // wrote, such as CharacterEllipsis or Wrap.
                TextTrimming eTextTrimming = (TextTrimming)Enum.Parse(typeof(TextTrimming), strTextTrimming);
                ++iMainLayer;

                //TextWrapping
                string strTextWrapping = aXmlNode.ChildNodes.Item(iMainLayer).InnerText;
                TextWrapping eTextWrapping = (TextWrapping)Enum.Parse(typeof(TextWrapping), strTextWrapping);
                ++iMainLayer;

                //font
                string strFontFamily = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                System.Windows.Media.FontFamily FontFamily = null;
                // The family is accepted only if an installed system font has exactly this Source
                // text. Otherwise the caption font family is used, so a template made with a font
                // missing on this machine still loads.
                foreach (System.Windows.Media.FontFamily aff in System.Windows.Media.Fonts.SystemFontFamilies)
                {
                    if (aff.Source == strFontFamily)
                    {
                        FontFamily = new System.Windows.Media.FontFamily(strFontFamily);
                        break;
                    }
                }
                if (FontFamily == null)
                {
                    FontFamily = System.Windows.SystemFonts.CaptionFontFamily;
                }
                ++iSecondLayer;
                // The size is parsed as a double from the text that FontSize.ToString produced.
                double strFontSize = double.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                string strFontStyle = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                FontStyle FontFontStyle = FontStyles.Normal;
                // FontStyle.ToString writes Normal, Italic or Oblique. Normal has no case here but
                // matches the default, and any unmatched text also ends up Normal.
                switch (strFontStyle)
                {
                    case "Regular":
                        FontFontStyle = FontStyles.Normal;
                        break;
                    case "Italic":
                        FontFontStyle = FontStyles.Italic;
                        break;
                    case "Oblique":
                        FontFontStyle = FontStyles.Oblique;
                        break;

                }
                ++iSecondLayer;
                string strFontWeight = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                FontWeight FontFontFontWeight = FontWeights.Regular;

                // Every named FontWeights value maps back by name. Unmatched text becomes Normal,
                // the same weight as the Regular default.
                switch (strFontWeight)
                {
                    case "Black":
                        FontFontFontWeight = FontWeights.Black;
                        break;
                    case "Bold":
                        FontFontFontWeight = FontWeights.Bold;
                        break;
                    case "DemiBold":
                        FontFontFontWeight = FontWeights.DemiBold;
                        break;
                    case "ExtraBlack":
                        FontFontFontWeight = FontWeights.ExtraBlack;
                        break;
                    case "ExtraBold":
                        FontFontFontWeight = FontWeights.ExtraBold;
                        break;
                    case "ExtraLight":
                        FontFontFontWeight = FontWeights.ExtraLight;
                        break;
                    case "Heavy":
                        FontFontFontWeight = FontWeights.Heavy;
                        break;
                    case "Light":
                        FontFontFontWeight = FontWeights.Light;
                        break;
                    case "Medium":
                        FontFontFontWeight = FontWeights.Medium;
                        break;
                    case "Normal":
                        FontFontFontWeight = FontWeights.Normal;
                        break;
                    case "Regular":
                        FontFontFontWeight = FontWeights.Regular;
                        break;
                    case "SemiBold":
                        FontFontFontWeight = FontWeights.SemiBold;
                        break;
                    case "Thin":
                        FontFontFontWeight = FontWeights.Thin;
                        break;
                    case "UltraBlack":
                        FontFontFontWeight = FontWeights.UltraBlack;
                        break;
                    case "UltraBold":
                        FontFontFontWeight = FontWeights.UltraBold;
                        break;
                    case "UltraLight":
                        FontFontFontWeight = FontWeights.UltraLight;
                        break;
                    default:
                        FontFontFontWeight = FontWeights.Normal;
                        break;

                }
                ++iSecondLayer;
                string strFontTextDecorate = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                TextDecorationCollection TextDecorateCollection = null;
                // Empty text means no decoration. The four names are TextDecorationLocation member
                // names, and any other value also gives null.
                if (string.IsNullOrEmpty(strFontTextDecorate))
                {
                    TextDecorateCollection = null;
                }
                else
                {
                    if (strFontTextDecorate == "Baseline")
                        TextDecorateCollection = TextDecorations.Baseline;
                    else if (strFontTextDecorate == "OverLine")
                        TextDecorateCollection = TextDecorations.OverLine;
                    else if (strFontTextDecorate == "Strikethrough")
                        TextDecorateCollection = TextDecorations.Strikethrough;
                    else if (strFontTextDecorate == "Underline")
                        TextDecorateCollection = TextDecorations.Underline;
                    else
                        TextDecorateCollection = null;

                }
                // Position 10 is Text. The Font counters end here and iSecondLayer is reset before
                // reading it.
                ++iMainLayer;

                //Text

                iSecondLayer = 0;

                //Text
                string strTextSrc = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                // The Text element holds Src, FieldID, Content and BFieldIDType. The last one is
                // parsed into WSBinField.SERIALTYPE.
                eItemSrc TextSrc = (eItemSrc)Enum.Parse(typeof(eItemSrc), strTextSrc);
                ++iSecondLayer;
                WCFieldID TextFieldID = (WCFieldID)Enum.Parse(typeof(WCFieldID), aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                string TextContent = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                ++iSecondLayer;
                WSBinField.SERIALTYPE iBFieldIDType = (WSBinField.SERIALTYPE)Enum.Parse(typeof(WSBinField.SERIALTYPE), aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iMainLayer;

                iSecondLayer = 0;
                //TextColor
                byte byteTextColorAlpha = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                byte byteTextColorRed = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                byte byteTextColorGreen = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                byte byteTextColorBlue = byte.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                System.Windows.Media.Color TextColor = System.Windows.Media.Color.FromArgb(byteTextColorAlpha, byteTextColorRed, byteTextColorGreen, byteTextColorBlue);

                iSecondLayer = 0;
                ++iMainLayer;

                ppBorder pBorder = new ppBorder(uintBorderThinkness, borderColor);
                ppText pText = new ppText(TextSrc, TextFieldID, TextContent, iBFieldIDType);
                // ppFont takes style before size, although the file stores Size before Style.
                ppFont pFont = new ppFont(FontFamily, FontFontStyle, strFontSize, FontFontFontWeight, TextDecorateCollection);

                // WordItem constructor order: z-index, alignments, background, text colour,
                // bounds, direction, trimming, wrapping, border, text, font.
                WordItem aWordItem = new WordItem(zIndex, hoAligment, veAlignment, backgroundColor, TextColor, boundary, eTextDirection, eTextTrimming, eTextWrapping, pBorder, pText, pFont);


                return aWordItem;
            }
            catch (Exception ex)
            {

                throw new System.Configuration.ConfigurationException("Read WordItem XML Fail\r\n" + ex.Message, ex);
            }
        }
        /// <summary>
        /// Reads the first Paper element anywhere in the document, child by child in the order
        /// WriteXMLPaper writes them, and builds PaperData. Only PageItems and Models are checked
        /// by name; every earlier field is trusted to be at its position. Errors are wrapped in a
        /// ConfigurationException that ReadXMLFile catches.
        /// </summary>
        private PaperData ReadPaper(XmlDocument XmlFile)
        {

            try
            {
                int iLayerCounter = 0;

                //BackgroundColor Channel
                byte bytebackgroundColorAlpha = byte.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(0).InnerText);
                byte bytebackgroundColorRed = byte.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(1).InnerText);
                byte bytebackgroundColorGreen = byte.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(2).InnerText);
                byte bytebackgroundColorBlue = byte.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(3).InnerText);
                System.Windows.Media.Color backgroundColor = System.Windows.Media.Color.FromArgb(bytebackgroundColorAlpha, bytebackgroundColorRed, bytebackgroundColorGreen, bytebackgroundColorBlue);
                ++iLayerCounter;
                // Positions 1 to 7 are BorderTop, BorderBottom, BorderLeft, BorderRight, DPI,
                // Height and Width.
                uint iBorderTop = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iBorderBottom = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iBorderLeft = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iBorderRight = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iDPI = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iHeight = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iWidth = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;

                // Positions 8 to 12 are PaperType, RowNum, ColNum, RowDistance and ColDistance.
                // Only PaperType goes through Enum.Parse.
                string strPaperType = XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText;
                ePaperType ePaperType = (ePaperType)Enum.Parse(typeof(ePaperType), strPaperType);
                ++iLayerCounter;

                uint iRowNum = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iColNum = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iRowDistance = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;
                uint iColDistance = uint.Parse(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;

                string strDataDirection = XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText;
                eDataDirection DataDirection = (eDataDirection)Enum.Parse(typeof(eDataDirection), strDataDirection);
                ++iLayerCounter;

                // Convert.ToBoolean accepts the True or False text written by bool.ToString.
                bool btIsPrintBorder = Convert.ToBoolean(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText);
                ++iLayerCounter;

                //pagetype
                string strPageType = XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText;
                ePageType eAPageType = (ePageType)Enum.Parse(typeof(ePageType), strPageType);
                ++iLayerCounter;

                string strPagePosition = XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).InnerText;
                ePagePosition eAPagePosition = (ePagePosition)Enum.Parse(typeof(ePagePosition), strPagePosition);
                ++iLayerCounter;


                List<Item> pAPageItems = new List<Item>();
                // If the element at this position is not PageItems, the page item list stays
                // empty. Inside it, only WordItem and ImageItem children are read.
                if (XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).Name == "PageItems")
                {
                    for (int iItemNum = 0; iItemNum < XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Count; iItemNum++)
                    {
                        if (XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(iItemNum).Name == "WordItem")
                        {
                            //WordItem

                            WordItem wordItem = GetWordItem(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(iItemNum));
                            pAPageItems.Add(wordItem);
                        }
                        else if (XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(iItemNum).Name == "ImageItem")
                        {
                            //ImageItem
                            ImageItem imgItem = GetImageItem(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(iItemNum));
                            pAPageItems.Add(imgItem);
                        }
                    }

                }



                ++iLayerCounter;

                List<object> pModelInfo = new List<object>();
                // Model children named ModelList go to GetModelList. Any other name is read as a
                // ModelLabel.
                if (XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).Name == "Models")
                {
                    for (int iModelNum = 0; iModelNum < XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Count; iModelNum++)
                    {
                        if (XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(iModelNum).Name == "ModelList")
                        {
                            //ModelList
                            ModelList modelList = GetModelList(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(iModelNum));
                            pModelInfo.Add(modelList);
                        }
                        else
                        {
                            //ModelLabel
                            ModelLabel modelLabel = GetModelLabel(XmlFile.GetElementsByTagName("Paper").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(iModelNum));
                            pModelInfo.Add(modelLabel);
                        }
                    }
                }
                // A stored DPI of 0 becomes 300, and any positive value passes through; for
                // example, 600 stays 600. Width comes before height in the constructor, although
                // the file stores Height first.
                PaperData aPaper = new PaperData(ePaperType, iRowNum, iColNum, iRowDistance, iColDistance, DataDirection, iBorderTop, iBorderBottom, iBorderLeft, iBorderRight, backgroundColor, btIsPrintBorder, pAPageItems, eAPageType, eAPagePosition,
                    pModelInfo, iWidth, iHeight, (uint)((iDPI > 0) ? (int)iDPI : 300));
                
                return aPaper;
            }
            catch (Exception ex)
            {
                throw new System.Configuration.ConfigurationException("Read Paper XML Fail\r\n" + ex.Message, ex);
            }

        }
        /// <summary>
        /// Returns null when the file does not exist, or when any header or paper read fails, after
        /// logging the failure; callers treat null as an unreadable template. With bOnlyHeader the
        /// paper is skipped and left null. Such a template is enough for listing names, but writing
        /// it back would save only the header.
        /// </summary>
        private Template ReadXMLFile(string strFilePath, bool bOnlyHeader = false)
        {
            if (File.Exists(strFilePath) == true)
            {
                try
                {
                    XmlDocument outXmlDoc = new XmlDocument();
                    outXmlDoc.Load(strFilePath);

                    HeaderData aHeaderData = ReadXMLHeader(outXmlDoc);

                    PaperData aPaperData = null;
                    if (!bOnlyHeader)
                    {
                        // Header-only reads skip ReadPaper entirely, so a file with a damaged
                        // paper section still lists as long as its header parses.
                        aPaperData = ReadPaper(outXmlDoc);
                    }
                    Template aTemplate = new Template(aHeaderData, aPaperData);
                    return aTemplate;
                }
                catch (Exception ex)
                {
                    WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "ReadXMLFile with Path" + strFilePath + "\r\n" + ex.Message, ex);
                    return null;
                }

            }
            return null;
        }

        /// <summary>
        /// Expects Version (with MainVersion and SubVersion), then TemplateType, then zero or more
        /// TemplateName elements, each holding Language and Name. Names are collected until the
        /// first child that is not a TemplateName. Only the major and minor version numbers are
        /// kept.
        /// </summary>
        private HeaderData ReadXMLHeader(XmlDocument XmlFile)
        {
            try
            {
                int iLayerCounter = 0;
                System.Version aVersion = null;
                // Child 0 is Version. Its first child is parsed as the major number and its second
                // as the minor number.
                aVersion = new Version(int.Parse(XmlFile.GetElementsByTagName("Header").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(0).InnerText), int.Parse(XmlFile.GetElementsByTagName("Header").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(1).InnerText));
                ++iLayerCounter;

                string stemplateType = XmlFile.GetElementsByTagName("Header").Item(0).ChildNodes.Item(iLayerCounter).InnerText;
                eTemplateType aetTemplateType = (eTemplateType)Enum.Parse(typeof(eTemplateType), stemplateType);
                ++iLayerCounter;

                List<TemplateName> pTemplateNames = new List<TemplateName>();
                // iNameCounter only bounds the loop; iLayerCounter advances in step with it and is
                // the index actually read. Example: with children Version, TemplateType and two
                // TemplateName elements, iLayerCounter reads 2 and 3, and the loop ends at 4.
                for (int iNameCounter = iLayerCounter; iNameCounter < XmlFile.GetElementsByTagName("Header").Item(0).ChildNodes.Count; ++iNameCounter)
                {
                    if (XmlFile.GetElementsByTagName("Header").Item(0).ChildNodes.Item(iLayerCounter).Name != "TemplateName")
                    {
                        break;
                    }

                    WCUI_CharSet charset = WCUI_CharSet.ENGLISH;
                    string strCharset = XmlFile.GetElementsByTagName("Header").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(0).InnerText;
                    // An empty Language falls back to ENGLISH. A non-empty unknown name throws and
                    // fails the whole header.
                    if (!string.IsNullOrEmpty(strCharset))
                    {
                        charset = (WCUI_CharSet)Enum.Parse(typeof(WCUI_CharSet), strCharset);
                    }
                    else
                    {
                        charset = WCUI_CharSet.ENGLISH;
                    }

                    string strName = XmlFile.GetElementsByTagName("Header").Item(0).ChildNodes.Item(iLayerCounter).ChildNodes.Item(1).InnerText;

                    TemplateName pATemplateName = new TemplateName(charset, strName);
                    pTemplateNames.Add(pATemplateName);

                    ++iLayerCounter;
                }

                HeaderData aHeader = new HeaderData(aVersion, aetTemplateType, pTemplateNames);

                return aHeader;
            }
            catch (Exception ex)
            {
                throw new System.Configuration.ConfigurationException("Read Head XML Fail\r\n" + ex.Message, ex);
            }


        }
        /// <summary>
        /// Builds a fresh document with a UTF-8 declaration and a TemplateFile root holding Header
        /// and Paper when they are present, then saves it over strFilePath. Returns 0 on success,
        /// or 3 when saving fails, after logging the error.
        /// </summary>
        private int WriteXMLFile(string strFilePath, Template template)
        {

            XmlDocument XmlFile = new XmlDocument();
            // The third argument is the standalone value; passing an empty string omits it from
            // the declaration.
            XmlFile.AppendChild(XmlFile.CreateXmlDeclaration("1.0", "UTF-8", ""));


            XmlNode rootnode = XmlFile.CreateNode(
                 XmlNodeType.Element,
                 "TemplateFile", //Element name
                 "");

            //Header
            if (template.GetHeaderData() != null)
                rootnode.AppendChild(WriteXMLHeader(XmlFile, template.GetHeaderData()));


            //PaperData
            if (template.Paper != null)
            {
                rootnode.AppendChild(WriteXMLPaper(XmlFile, template.Paper));
            }

            XmlFile.AppendChild(rootnode);


            try
            {
                strFilePath = strFilePath.Replace("'", "'");
                // Double quotes are stripped from the path before saving.
                strFilePath = strFilePath.Replace("\"", "");
                XmlFile.Save(strFilePath);

            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "WriteXMLFile WriteFileFail With Path" + strFilePath + "\r\n" + ex.Message, ex);
                return 3;
            }
            return 0;
        }
        /// <summary>
        /// Writes Version (Major and Minor only), TemplateType as its enum name, then one
        /// TemplateName per entry with Language and Name. This is the order ReadXMLHeader expects.
        /// A null name list writes no TemplateName elements.
        /// </summary>
        private XmlNode WriteXMLHeader(XmlDocument XmlFile, HeaderData Headerdata)
        {
            XmlNode headernode = XmlFile.CreateNode(
                 XmlNodeType.Element,
                 "Header", //Element name
                 "");

            XmlNode Versionnode = XmlFile.CreateElement("Version");

            XmlElement MainVersion = XmlFile.CreateElement("MainVersion");
            XmlElement SubVersion = XmlFile.CreateElement("SubVersion");

            MainVersion.InnerText = Headerdata.Version.Major.ToString();
            SubVersion.InnerText = Headerdata.Version.Minor.ToString();

            Versionnode.AppendChild(MainVersion);
            Versionnode.AppendChild(SubVersion);
            headernode.AppendChild(Versionnode);


            XmlElement TemplateType = XmlFile.CreateElement("TemplateType");



            TemplateType.InnerText = Headerdata.TemplateType.ToString();
            headernode.AppendChild(TemplateType);

            // The name entries keep list order, so the first name written is the first one read
            // back.
            if (Headerdata.TemplateName != null)
            {
                for (int i = 0; i < Headerdata.TemplateName.Count; ++i)
                {
                    XmlNode MemplateNamenode = XmlFile.CreateElement("TemplateName");


                    XmlElement Language = XmlFile.CreateElement("Language");
                    Language.InnerText = Headerdata.TemplateName[i].CharSet.ToString();

                    XmlElement Name = XmlFile.CreateElement("Name");
                    Name.InnerText = Headerdata.TemplateName[i].Name;

                    MemplateNamenode.AppendChild(Language);
                    MemplateNamenode.AppendChild(Name);

                    headernode.AppendChild(MemplateNamenode);
                }

            }

            return headernode;
        }

        /// <summary>
        /// Writes the paper fields in the fixed order ReadPaper indexes: BackgroundColor, four
        /// borders, DPI, Height, Width, PaperType, RowNum, ColNum, RowDistance, ColDistance,
        /// DataDirection, IsPrintBorder, PageType, PagePosition, PageItems, Models. PageItems and
        /// Models are always written, empty when there is nothing to hold.
        /// </summary>
        private XmlNode WriteXMLPaper(XmlDocument XmlFile, PaperData Paper)
        {
            XmlNode papernode = XmlFile.CreateNode(
                 XmlNodeType.Element,
                 "Paper", //Element name
                 "");

            XmlNode BackgroundColor = XmlFile.CreateElement("BackgroundColor");
            XmlElement Alpha = XmlFile.CreateElement("Alpha");
            Alpha.InnerText = Paper.BackGroundColor.A.ToString();
            BackgroundColor.AppendChild(Alpha);

            XmlElement Red = XmlFile.CreateElement("Red");
            Red.InnerText = Paper.BackGroundColor.R.ToString();
            BackgroundColor.AppendChild(Red);

            XmlElement Green = XmlFile.CreateElement("Green");
            Green.InnerText = Paper.BackGroundColor.G.ToString();
            BackgroundColor.AppendChild(Green);

            XmlElement Blue = XmlFile.CreateElement("Blue");
            Blue.InnerText = Paper.BackGroundColor.B.ToString();
            BackgroundColor.AppendChild(Blue);

            papernode.AppendChild(BackgroundColor);

            XmlElement BorderTop = XmlFile.CreateElement("BorderTop");
            BorderTop.InnerText = Paper.BorderTop.ToString();
            papernode.AppendChild(BorderTop);

            XmlElement BorderBottom = XmlFile.CreateElement("BorderBottom");
            BorderBottom.InnerText = Paper.BorderBottom.ToString();
            papernode.AppendChild(BorderBottom);

            
            XmlElement BorderLeft = XmlFile.CreateElement("BorderLeft");
            BorderLeft.InnerText = Paper.BorderLeft.ToString();
            papernode.AppendChild(BorderLeft);

            XmlElement BorderRight = XmlFile.CreateElement("BorderRight");
            BorderRight.InnerText = Paper.BorderRight.ToString();
            papernode.AppendChild(BorderRight);

            XmlElement DPI = XmlFile.CreateElement("DPI");
            DPI.InnerText = Paper.DPI.ToString();
            papernode.AppendChild(DPI);

            XmlElement Height = XmlFile.CreateElement("Height");
            Height.InnerText = Paper.Height.ToString();
            papernode.AppendChild(Height);

            XmlElement Width = XmlFile.CreateElement("Width");
            Width.InnerText = Paper.Width.ToString();
            papernode.AppendChild(Width);

            XmlElement PaperType = XmlFile.CreateElement("PaperType");
            PaperType.InnerText = Paper.PaperType.ToString();
            papernode.AppendChild(PaperType);

            XmlElement RowNum = XmlFile.CreateElement("RowNum");
            RowNum.InnerText = Paper.RowNum.ToString();
            papernode.AppendChild(RowNum);

            XmlElement ColNum = XmlFile.CreateElement("ColNum");
            ColNum.InnerText = Paper.ColNum.ToString();
            papernode.AppendChild(ColNum);

            XmlElement RowDistance = XmlFile.CreateElement("RowDistance");
            RowDistance.InnerText = Paper.RowDistance.ToString();
            papernode.AppendChild(RowDistance);

            XmlElement ColDistance = XmlFile.CreateElement("ColDistance");
            ColDistance.InnerText = Paper.ColDistance.ToString();
            papernode.AppendChild(ColDistance);

            XmlElement DataDirection = XmlFile.CreateElement("DataDirection");
            DataDirection.InnerText = Paper.DataDirection.ToString();
            papernode.AppendChild(DataDirection);

            XmlElement IsPrintBorder = XmlFile.CreateElement("IsPrintBorder");
            IsPrintBorder.InnerText = Paper.IsPrintBorder.ToString();
            papernode.AppendChild(IsPrintBorder);

            XmlElement PageType = XmlFile.CreateElement("PageType");
            PageType.InnerText = Paper.PageType.ToString();
            papernode.AppendChild(PageType);

            XmlElement PagePosition = XmlFile.CreateElement("PagePosition");
            PagePosition.InnerText = Paper.PagePosition.ToString();
            papernode.AppendChild(PagePosition);



            XmlNode PageItems = XmlFile.CreateElement("PageItems");
            if (Paper.GetPageItems() != null)
            {
                for (int i = 0; i < Paper.GetPageItems().Count; ++i)
                {
                    // Exact type checks: an item of any other type, including a subclass, is left
                    // out of the file.
                    if (Paper.GetPageItems()[i].GetType() == typeof(WordItem))
                    {
                        WordItem word1 = Paper.GetPageItems()[i] as WordItem;
                        XmlNode itemnode = AddWordItem(XmlFile, word1);
                        PageItems.AppendChild(itemnode);
                    }
                    else if (Paper.GetPageItems()[i].GetType() == typeof(ImageItem))
                    {
                        XmlNode itemnode = AddImageItem(XmlFile, Paper.GetPageItems()[i] as ImageItem);
                        PageItems.AppendChild(itemnode);
                    }
                }
            }
            papernode.AppendChild(PageItems);


            // Models is always the last child of Paper, the position ReadPaper checks after
            // PageItems.
            XmlNode Models = XmlFile.CreateElement("Models");

            for (int i = 0; i < Paper.GetModelItemCount(); ++i)
            {
                object obj = Paper.GetModelInfo(i);
                // A ModelList goes through AddModelList. Every other model object is cast directly
                // to ModelLabel, so an object of another type throws InvalidCastException here.
                if (obj.GetType() == typeof(ModelList))
                {
                    ModelList aModelList = (ModelList)Paper.GetModelInfo(i);
                    XmlNode modelListnode = AddModelList(XmlFile, aModelList);
                    Models.AppendChild(modelListnode);
                }
                else
                {
                    XmlNode modelLabenode = AddModelLabel(XmlFile, (ModelLabel)Paper.GetModelInfo(i));
                    Models.AppendChild(modelLabenode);
                }
            }
            papernode.AppendChild(Models);
            return papernode;
        }

        #endregion
        /// <summary>
        /// Lists templates for a category, each with a display name in the requested charset or,
        /// failing that, the English name. The recent category is taken from the user setting file.
        /// Every other category scans the default folder, then the user folder, reading only
        /// headers. Default entries come first and are flagged as default root.
        /// </summary>
        public List<TempalteInfo> GetTemplatesInfoByCatID(eTemplateCat TemplateCat, MiriVio.WCUI_CharSet CharSet)
        {
            string strTemplateCatSettingValue = "";

            List<string> TemplateNames = null;
            string[] TemplateNamesfromIO = null;

            string strTemplateFolderPath = "";
            string strTemplateRootPath = "";

            string strPath = "";

            List<TempalteInfo> pATemplateInfos = new List<TempalteInfo>();

            switch (TemplateCat)
            {
                case eTemplateCat.TC_RECENTLY:
                    {
                        // Each recent entry is resolved to a path through its own category. An
                        // entry whose file is missing or unreadable is removed from the stored
                        // recent list, and each removal rewrites the setting file.
                        List<TempalteInfo> pRecentlyTemplateInfo = GetRecentlyTemplate();
                        for (int i = 0; i < pRecentlyTemplateInfo.Count; ++i)
                        {
                            strPath = GetTemplatePath(pRecentlyTemplateInfo[i]);
                            Template aTemplate = ReadXMLFile(strPath, true);
                            if (aTemplate != null)
                            {
                                string strTemplateName = aTemplate.GetTemplateNameByCharSet(CharSet);
                                if (string.IsNullOrEmpty(strTemplateName))
                                    strTemplateName = aTemplate.GetTemplateNameByCharSet(WCUI_CharSet.ENGLISH);
                                // The display name is recomputed for this charset. The name stored
                                // in the recent list is not shown, but it is kept in the entry's
                                // identity.
                                TempalteInfo pATemplateInfo = new TempalteInfo(pRecentlyTemplateInfo[i].CatID, pRecentlyTemplateInfo[i].FileName, strTemplateName, pRecentlyTemplateInfo[i].IsDefultRoot);
                                pATemplateInfos.Add(pATemplateInfo);
                            }
                            else
                            {
                                // Removing entries while looping is fine here, because the loop
                                // walks a list that was read before any removal.
                                DeleteRecentlyTemplate(pRecentlyTemplateInfo[i]);
                            }
                        }
                    }
                    break;
                default:
                    {
                        //Default Cat
                        if (System.IO.Directory.Exists(m_strAbsDefaultPath))
                        {
                            // The folder name comes from the default root's setting file. A failed
                            // lookup yields an empty folder name.
                            GetDefaultSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", TemplateCat.ToString(), out strTemplateCatSettingValue);
                            strTemplateRootPath = m_strAbsDefaultPath + TEMPLATEPARENTROOT;
                            strTemplateFolderPath = strTemplateRootPath + strTemplateCatSettingValue + @"\";
                            if (Directory.Exists(strTemplateFolderPath))
                            {

                                TemplateNames = new List<string>();
                                TemplateNamesfromIO = Directory.GetFiles(strTemplateFolderPath);
                                for (int i = 0; i < TemplateNamesfromIO.Length; ++i)
                                {
                                    // Path.GetExtension is compared with an exact-case string, so
                                    // a file ending in .TEMPLATE is not listed.
                                    if (Path.GetExtension(TemplateNamesfromIO[i]) == TEMPLATEEXTENSIONNAME)
                                        TemplateNames.Add(Path.GetFileName(TemplateNamesfromIO[i]));
                                }


                                for (int i = 0; i < TemplateNames.Count; ++i)
                                {
                                    strPath = strTemplateFolderPath + TemplateNames[i];
                                    TempalteInfo aTemplateInfo = null;
                                    // Header-only read. Files that fail to parse are skipped
                                    // without an entry; ReadXMLFile logs their errors.
                                    Template aTemplate = ReadXMLFile(strPath, true);
                                    if (aTemplate != null)
                                    {
                                        string strTemplateName = aTemplate.GetTemplateNameByCharSet(CharSet);
                                        if (string.IsNullOrEmpty(strTemplateName))
                                            strTemplateName = aTemplate.GetTemplateNameByCharSet(WCUI_CharSet.ENGLISH);
                                        // Marked as default root, so DeleteTemplate returns 5 for
                                        // it, and GetTemplatePath resolves it against the default
                                        // root again.
                                        aTemplateInfo = new TempalteInfo(TemplateCat, TemplateNames[i], strTemplateName, true);
                                        pATemplateInfos.Add(aTemplateInfo);
                                    }



                                }
                                TemplateNames = null;
                            }

                        }

                        //UserCat

                        if (System.IO.Directory.Exists(m_strAbsUserPath))
                        {
                            // The user folder for the same category is listed after the default
                            // entries. These are flagged as not default root, so they can be
                            // deleted.
                            GetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", TemplateCat.ToString(), out strTemplateCatSettingValue);
                            strTemplateRootPath = m_strAbsUserPath + TEMPLATEPARENTROOT;
                            strTemplateFolderPath = strTemplateRootPath + strTemplateCatSettingValue + @"\";
                            if (Directory.Exists(strTemplateFolderPath))
                            {

                                TemplateNames = new List<string>();
                                TemplateNamesfromIO = Directory.GetFiles(strTemplateFolderPath);
                                for (int i = 0; i < TemplateNamesfromIO.Length; ++i)
                                {
                                    if (Path.GetExtension(TemplateNamesfromIO[i]) == TEMPLATEEXTENSIONNAME)
                                        TemplateNames.Add(Path.GetFileName(TemplateNamesfromIO[i]));
                                }

                                for (int i = 0; i < TemplateNames.Count; ++i)
                                {
                                    TempalteInfo aTemplateInfo = null;
                                    strPath = strTemplateFolderPath + TemplateNames[i];
                                    Template aTemplate = ReadXMLFile(strPath, true);

                                    if (aTemplate != null)
                                    {
                                        string strTemplateName = aTemplate.GetTemplateNameByCharSet(CharSet);
                                        if (string.IsNullOrEmpty(strTemplateName))
                                            strTemplateName = aTemplate.GetTemplateNameByCharSet(WCUI_CharSet.ENGLISH);
                                        aTemplateInfo = new TempalteInfo(TemplateCat, TemplateNames[i], strTemplateName, false);
                                        pATemplateInfos.Add(aTemplateInfo);
                                    }

                                }
                                TemplateNames = null;
                            }
                        }
                    }
                    break;
            }
            return pATemplateInfos;




        }
        /// <summary>
        /// Builds root + Template\ + category folder + \ + file name, taking the folder name from
        /// the matching root's setting file. When the Template folder is missing, the lookup is
        /// skipped and the folder name is empty. Example: a user template in TC_LETTER whose
        /// setting value is Letter, with file a.template, resolves to the user root +
        /// Template\Letter\a.template.
        /// </summary>
        private string GetTemplatePath(TempalteInfo TemplateInfo)
        {
            string strPath = "";
            string strTemplatePath = "";
            string strTemplateRootPath = "";
            string strTemplateCatSettingValue = "";
            if (TemplateInfo.IsDefultRoot)
            {
                strTemplateRootPath = m_strAbsDefaultPath + TEMPLATEPARENTROOT;
                if (System.IO.Directory.Exists(strTemplateRootPath))
                    GetDefaultSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", TemplateInfo.CatID.ToString(), out strTemplateCatSettingValue);
            }
            else
            {
                strTemplateRootPath = m_strAbsUserPath + TEMPLATEPARENTROOT;
                if (System.IO.Directory.Exists(strTemplateRootPath))
                    GetUserSettingValue(TEMPLATESETTINGNAME, "CategoryRoot", TemplateInfo.CatID.ToString(), out strTemplateCatSettingValue);
            }

            strTemplatePath = strTemplateRootPath + strTemplateCatSettingValue + @"\";

            // A category whose folder setting is Recently yields an empty path. Reads of it then
            // return null, and writes fail with 3.
            if (strTemplateCatSettingValue != "Recently")
                strPath = strTemplatePath + TemplateInfo.FileName;
            else
                strPath = "";
            return strPath;
        }
        /// <summary>
        /// Reads a key from a setting file in the default root. Any exception from WCSetting is
        /// logged and turned into an empty value.
        /// </summary>
        private void GetDefaultSettingValue(string stFileName, string strSection, string strKey, out string strValue)
        {
            try
            {
                WCSetting.GetValue(m_strAbsDefaultPath + stFileName, strSection, strKey, out strValue);
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "GetSettingValue fail file=" + stFileName + "sec=" + strSection + "Key=" + strKey);
                strValue = "";
            }


        }
        /// <summary>
        /// The same lookup against the user root. Callers treat an empty value as an empty folder
        /// name.
        /// </summary>
        private void GetUserSettingValue(string stFileName, string strSection, string strKey, out string strValue)
        {
            try
            {
                WCSetting.GetValue(m_strAbsUserPath + stFileName, strSection, strKey, out strValue);
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "GetSettingValue fail file=" + stFileName + "sec=" + strSection + "Key=" + strKey);
                strValue = "";
            }
        }
        /// <summary>
        /// Writes a key into a setting file in the default root. Failures are logged and otherwise
        /// ignored, so callers get no signal.
        /// </summary>
        private void SetDefaultSettingValue(string stFileName, string strSection, string strKey, string strValue)
        {
            try
            {
                WCSetting.SetValue(m_strAbsDefaultPath + stFileName, strSection,  strKey, strValue);
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "SetSettingValue fail file=" + stFileName + "sec=" + strSection + "Key=" + strKey + "value=" + strValue);
               
            }
        }
        /// <summary>
        /// User-root counterpart. CreatCheck relies on it to seed the category names.
        /// </summary>
        private void SetUserSettingValue(string stFileName, string strSection, string strKey, string strValue)
        {
            try
            {
                WCSetting.SetValue(m_strAbsUserPath + stFileName, strSection, strKey, strValue);
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "SetSettingValue fail file=" + stFileName + "sec=" + strSection + "Key=" + strKey + "value=" + strValue);

            }
        }

        #region SettingFile

        /// <summary>
        /// One recent-list entry: the template identity plus the time it was recorded. For
        /// de-duplication, identity is the four TempalteInfo fields compared in SetRecentlyTemplate
        /// and DeleteRecentlyTemplate. The time is stored and read back but does not affect order;
        /// the queue order decides which entry is dropped.
        /// </summary>
        private class RecentlyTemplateInfo
        {
            System.DateTime m_dModifyTime = new DateTime();
            TempalteInfo m_TemplateInfo;

            public RecentlyTemplateInfo(TempalteInfo TemplateInfo, DateTime dModifyTime)
            {
                m_TemplateInfo = TemplateInfo;
                m_dModifyTime = dModifyTime;
            }
            public DateTime ModifyTime { get { return m_dModifyTime; } }
            public TempalteInfo TemplateInfo { get { return m_TemplateInfo; } }
        };
        /// <summary>
        /// Moves the given template to the back of the recent queue, newest last, and rewrites the
        /// list. It returns 0 or 2 from WriteXMLRecentlyFileSetting. With fewer than ten entries,
        /// any entry matching on root flag, category, file name and template name is dropped before
        /// the new one is appended. With ten or more, the front entry is dropped and the new one is
        /// appended without matching. Example: nine entries with no match grow to ten; the next
        /// call removes the oldest.
        /// </summary>
        public int SetRecentlyTemplate(TempalteInfo CurrentTemplateInfo)
        {
            int iReturn = 0;

            System.DateTime dateTimeNow = DateTime.Now;

            RecentlyTemplateInfo aRecentlyTemplateInfo = new RecentlyTemplateInfo(CurrentTemplateInfo, dateTimeNow);


            // Creating an empty setting file first means WriteXMLRecentlyFileSetting has a
            // Configuration root to load.
            if (!File.Exists(m_strAbsUserSettingPath))
            {
                CreatNewSetting(m_strAbsUserSettingPath);
            }
            Queue<RecentlyTemplateInfo> pRTs = ReadXMLRecentlyTemplateFileSetting();

            if (pRTs != null)
            {
                if (pRTs.Count < MAXRECENTLYTEMPLATENUM)
                {
                    //不足十個
                    Queue<RecentlyTemplateInfo> NewRecentlyTemplates = new Queue<RecentlyTemplateInfo>();
                    foreach(RecentlyTemplateInfo aRTs in pRTs )
                    {
                        // All four fields must be equal. The same file stored under a different
                        // template name counts as a separate entry.
                        if (aRTs.TemplateInfo.IsDefultRoot == aRecentlyTemplateInfo.TemplateInfo.IsDefultRoot &&
                            aRTs.TemplateInfo.CatID == aRecentlyTemplateInfo.TemplateInfo.CatID &&
                            aRTs.TemplateInfo.FileName == aRecentlyTemplateInfo.TemplateInfo.FileName &&
                            aRTs.TemplateInfo.TemplateName == aRecentlyTemplateInfo.TemplateInfo.TemplateName)
                        {
                            continue;
                        }
                        NewRecentlyTemplates.Enqueue(aRTs);
                    }
                    NewRecentlyTemplates.Enqueue(aRecentlyTemplateInfo);
                    pRTs = NewRecentlyTemplates;
                }
                else
                {
                    //如果超過十個

                    pRTs.Dequeue();

                    // This branch does not remove an older copy of the same template, so it can
                    // appear twice in the queue.
                    pRTs.Enqueue(aRecentlyTemplateInfo);
                }
            }
            else
            {
                //如果null
                pRTs = new Queue<RecentlyTemplateInfo>();
                // A null queue also comes from a failed read of an existing file. The rewrite then
                // keeps only this entry.
                pRTs.Enqueue(aRecentlyTemplateInfo);
            }



            iReturn = WriteXMLRecentlyFileSetting(pRTs);
            return iReturn;
        }
        /// <summary>
        /// Creates or overwrites strPath with an indented UTF-8 document holding a fixed comment
        /// and an empty Configuration root. WriteXMLRecentlyFileSetting later loads this shape and
        /// adds to it.
        /// </summary>
        private void CreatNewSetting(string strPath)
        {
            XmlTextWriter writer = new XmlTextWriter(strPath, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            // Passing false writes standalone="no" in the declaration.
            writer.WriteStartDocument(false);
            writer.WriteComment("Worldcard Application configuration file");
            writer.WriteStartElement("Configuration");
            writer.WriteEndElement();
            writer.Flush();
            writer.Close();
        }
        /// <summary>
        /// Removes every entry matching the given template on the same four fields that
        /// SetRecentlyTemplate uses, then rewrites the list with the other entries in order. The
        /// timestamp built here plays no part in matching. If the stored list cannot be read, null
        /// is written, which leaves the RecentleyTemplate element empty and so clears the list.
        /// </summary>
        private int DeleteRecentlyTemplate(TempalteInfo CurrentTemplateInfo)
        {
            int iReturn = 0;

            System.DateTime dateTimeNow = DateTime.Now;

            RecentlyTemplateInfo aRecentlyTemplateInfo = new RecentlyTemplateInfo(CurrentTemplateInfo, dateTimeNow);

            if (!File.Exists(m_strAbsUserSettingPath))
            {
                CreatNewSetting(m_strAbsUserSettingPath);
            }
            Queue<RecentlyTemplateInfo> pRTs = ReadXMLRecentlyTemplateFileSetting();

            if (pRTs != null)
            {
                Queue<RecentlyTemplateInfo> NewRecentlyTemplates = new Queue<RecentlyTemplateInfo>();
                foreach (RecentlyTemplateInfo aRTs in pRTs)
                {
                    if (aRTs.TemplateInfo.IsDefultRoot == aRecentlyTemplateInfo.TemplateInfo.IsDefultRoot &&
                        aRTs.TemplateInfo.CatID == aRecentlyTemplateInfo.TemplateInfo.CatID &&
                        aRTs.TemplateInfo.FileName == aRecentlyTemplateInfo.TemplateInfo.FileName &&
                        aRTs.TemplateInfo.TemplateName == aRecentlyTemplateInfo.TemplateInfo.TemplateName)
                    {
                        continue;
                    }
                    NewRecentlyTemplates.Enqueue(aRTs);
                }
                pRTs = NewRecentlyTemplates;
            }



            iReturn = WriteXMLRecentlyFileSetting(pRTs);
            return iReturn;
        }
        /// <summary>
        /// Flattens the stored queue into a list, oldest first. A missing or unreadable setting
        /// file gives an empty list.
        /// </summary>
        private List<TempalteInfo> GetRecentlyTemplate()
        {
            List<TempalteInfo> aTemplatesInfo = new List<TempalteInfo>();
            Queue<RecentlyTemplateInfo> pRecentlyTemplates = ReadXMLRecentlyTemplateFileSetting();
            if (pRecentlyTemplates != null)
            {
                foreach (RecentlyTemplateInfo rt in pRecentlyTemplates)
                {
                    TempalteInfo aTemplateInfo = rt.TemplateInfo;
                    aTemplatesInfo.Add(aTemplateInfo);
                }
            }
            return aTemplatesInfo;

        }
        /// <summary>
        /// Reads one Template element written by WriteRecentlyTemplateInfo. Child 0 is
        /// TemplateInfo, holding IsDefultRoot, CatID, FileName and TemplateName; child 1 is
        /// ModifyTime, holding Year through Millisecond. A bad value throws a
        /// ConfigurationException, which makes the whole list read return null.
        /// </summary>
        private RecentlyTemplateInfo GetRecentlyTemplateInfo(XmlNode aXmlNode)
        {
            int iMainLayer = 0;
            int iSecondLayer = 0;


            try
            {
                // bool.Parse accepts the True or False text written by bool.ToString, ignoring
                // case.
                bool bIsDefultRoot = bool.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);

                ++iSecondLayer;
                PrintTemplateManager.eTemplateCat eTemplateCat = (PrintTemplateManager.eTemplateCat)Enum.Parse(typeof(PrintTemplateManager.eTemplateCat), aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                string strFileName = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                ++iSecondLayer;
                string strTemplateName = aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText;
                ++iSecondLayer;

                TempalteInfo aTemplateInfo = new TempalteInfo(eTemplateCat, strFileName, strTemplateName, bIsDefultRoot);


                ++iMainLayer;
                iSecondLayer = 0;

                int iYear = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                int iMonth = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                int iDay = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                int iHour = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                int iMinute = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                int iSecond = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);
                ++iSecondLayer;
                int iMillisecond = int.Parse(aXmlNode.ChildNodes.Item(iMainLayer).ChildNodes.Item(iSecondLayer).InnerText);


                // The DateTime constructor throws for an impossible date, such as month 13; the
                // catch below reports it.
                DateTime dModifyTime = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond, iMillisecond);

                RecentlyTemplateInfo aRecentlyTemplateInfo = new RecentlyTemplateInfo(aTemplateInfo, dModifyTime);
                return aRecentlyTemplateInfo;
            }
            catch (Exception ex)
            {
                throw new System.Configuration.ConfigurationException("Read Get RecentlyTemplateInfo XML Fail\r\n" + ex.Message, ex);
            }


        }
        /// <summary>
        /// Returns null when the user setting file is missing, fails to load, or holds any entry
        /// that fails to parse. Returns an empty queue when there is no RecentleyTemplate element.
        /// Only the first such element is read, and its entries are queued in document order.
        /// </summary>
        private Queue<RecentlyTemplateInfo> ReadXMLRecentlyTemplateFileSetting()
        {

            Queue<RecentlyTemplateInfo> pRTQueue = new Queue<RecentlyTemplateInfo>();

            XmlDocument outXmlDoc = new XmlDocument();

            if (!System.IO.File.Exists(m_strAbsUserSettingPath))
            {

                return null;
            }
            try
            {
                outXmlDoc.Load(m_strAbsUserSettingPath);
            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "caonot load setting file  " + m_strAbsUserSettingPath + "\r\n" + ex.Message, ex);
                return null;
            }

            try
            {
                int iLayerCounter = 0;
                if (outXmlDoc.GetElementsByTagName("RecentleyTemplate").Count > 0)
                {
                    XmlNodeList xTemplate = outXmlDoc.GetElementsByTagName("RecentleyTemplate").Item(iLayerCounter).ChildNodes;
                    for (int i = 0; i < xTemplate.Count; ++i)
                    {
                        // Every child of RecentleyTemplate is parsed as an entry, so a single
                        // non-entry child fails the whole read.
                        RecentlyTemplateInfo aRecentlyTemplateInfo = GetRecentlyTemplateInfo(xTemplate.Item(i));
                        pRTQueue.Enqueue(aRecentlyTemplateInfo);
                    }

                }


            }
            catch (Exception ex)
            {
                WSLog.WriteLog(m_envobj, "WSAPrint", LOG_LEVEL.ERROR, "caonot load setting  RecentleyTemplate\r\n" + ex.Message, ex);
                return null;
            }
            return pRTQueue;


        }
        /// <summary>
        /// Serializes one entry as a Template element with TemplateInfo and ModifyTime children, in
        /// the positional order GetRecentlyTemplateInfo reads. The time is split into numeric parts
        /// as taken from DateTime.Now, local time, with no time zone stored.
        /// </summary>
        private  XmlNode WriteRecentlyTemplateInfo(XmlDocument XmlFile, RecentlyTemplateInfo rt)
        {
            XmlNode templatenode = XmlFile.CreateNode(
                 XmlNodeType.Element,
                 "Template", //Element name
                 "");

            XmlNode templateInfonode = XmlFile.CreateElement("TemplateInfo");


            XmlElement IsDefultRoot = XmlFile.CreateElement("IsDefultRoot");
            IsDefultRoot.InnerText = rt.TemplateInfo.IsDefultRoot.ToString();
            templateInfonode.AppendChild(IsDefultRoot);

            XmlElement CatID = XmlFile.CreateElement("CatID");
            CatID.InnerText = rt.TemplateInfo.CatID.ToString();
            templateInfonode.AppendChild(CatID);

            XmlElement FileName = XmlFile.CreateElement("FileName");
            FileName.InnerText = rt.TemplateInfo.FileName;
            templateInfonode.AppendChild(FileName);


            XmlElement TemplateName = XmlFile.CreateElement("TemplateName");
            TemplateName.InnerText = rt.TemplateInfo.TemplateName;
            templateInfonode.AppendChild(TemplateName);

            templatenode.AppendChild(templateInfonode);






            XmlNode ModifyTimeNode = XmlFile.CreateElement("ModifyTime");

            XmlElement Year = XmlFile.CreateElement("Year");
            Year.InnerText = rt.ModifyTime.Year.ToString();
            ModifyTimeNode.AppendChild(Year);

            XmlElement Month = XmlFile.CreateElement("Month");
            Month.InnerText = rt.ModifyTime.Month.ToString();
            ModifyTimeNode.AppendChild(Month);

            XmlElement Day = XmlFile.CreateElement("Day");
            Day.InnerText = rt.ModifyTime.Day.ToString();
            ModifyTimeNode.AppendChild(Day);

            XmlElement Hour = XmlFile.CreateElement("Hour");
            Hour.InnerText = rt.ModifyTime.Hour.ToString();
            ModifyTimeNode.AppendChild(Hour);

            XmlElement Minute = XmlFile.CreateElement("Minute");
            Minute.InnerText = rt.ModifyTime.Minute.ToString();
            ModifyTimeNode.AppendChild(Minute);

            XmlElement Second = XmlFile.CreateElement("Second");
            Second.InnerText = rt.ModifyTime.Second.ToString();
            ModifyTimeNode.AppendChild(Second);

            XmlElement Millisecond = XmlFile.CreateElement("Millisecond");
            Millisecond.InnerText = rt.ModifyTime.Millisecond.ToString();
            ModifyTimeNode.AppendChild(Millisecond);

            templatenode.AppendChild(ModifyTimeNode);
            return templatenode;
        }
        /// <summary>
        /// Loads the user setting file, empties or creates the RecentleyTemplate element under the
        /// root, refills it from the queue front to back, and saves. Other settings in the file,
        /// such as CategoryRoot, are kept. Returns 2 if the file cannot be loaded or saved,
        /// otherwise 0.
        /// </summary>
        private int WriteXMLRecentlyFileSetting(Queue<RecentlyTemplateInfo> RecentlyTemplates)
        {
            Queue<RecentlyTemplateInfo> pRTQueue = new Queue<RecentlyTemplateInfo>();

            XmlDocument xmlLang = new XmlDocument();
            XmlNode rtNode = null;


            try
            {
                xmlLang.Load(m_strAbsUserSettingPath);
            }
            catch
            {

                return 2;
            }


            // DocumentElement is the Configuration root that CreatNewSetting writes.
            XmlNode rootNode = xmlLang.DocumentElement;

            bool bCreatRtNode = false;
            for (int i = 0; i < rootNode.ChildNodes.Count; ++i )
            {
                if (rootNode.ChildNodes.Item(i).Name == "RecentleyTemplate")
                {
                    rtNode = rootNode.ChildNodes.Item(i);
                    // RemoveAll drops the existing element's children and attributes, so no old
                    // entries survive.
                    rtNode.RemoveAll();
                    bCreatRtNode = true;
                    break;
                }
            }

            if (!bCreatRtNode)
            {
                rtNode = xmlLang.CreateNode(
                 XmlNodeType.Element,
                 "RecentleyTemplate", //Element name
                 "");
            }

            // A null queue leaves the element empty, which is how DeleteRecentlyTemplate clears
            // the list after a failed read.
            if (RecentlyTemplates != null)
            {
                foreach (RecentlyTemplateInfo rt in RecentlyTemplates)
                {
                    rtNode.AppendChild(WriteRecentlyTemplateInfo(xmlLang, rt));
                }
            }

            // AppendChild moves an existing element to the end of the root, or attaches a newly
            // created one.
            rootNode.AppendChild(rtNode);



            try
            {
                xmlLang.Save(m_strAbsUserSettingPath);

            }
            catch
            {
                return 2;
            }
            return 0;
        }
        #endregion
    }
}
