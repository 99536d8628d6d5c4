/*
 * Supplies column descriptions, each a ColumnDefine naming a WCFieldID and a width. GetDefault and
 * GetDefaultOld rebuild fixed sets. GetDispaly reads the current project's "ColumnDef" setting;
 * when that gives no columns, it deserializes a ColumnDef.SettingX file from the product setting
 * folder and writes what it found back into the project through SaveDispaly. Every getter clears
 * and refills one of the two lists owned by the instance and returns that same list object. A
 * caller holding an earlier result therefore sees it change on the next call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WSBUtility;
using WSBGlobal;
using MiriVio;
using System.Xml.Serialization;
using System.Windows;

namespace WSBSystem
{
    public class ListColumn
    {
        /// <summary>
        /// Shared by GetDefaultOld and GetDispaly, so a call to either clears the list the other
        /// returned earlier.
        /// </summary>
        private List<ColumnDefine> m_ColumnDefList;
        /// <summary>
        /// Filled only by GetDefault.
        /// </summary>
        private List<ColumnDefine> m_DefaultColumnDefList;
        public ListColumn()
        {
            m_ColumnDefList = new List<ColumnDefine>();
            m_DefaultColumnDefList = new List<ColumnDefine>();
        }

        ~ListColumn()
        {
            m_ColumnDefList = null;
            m_DefaultColumnDefList = null;
        }

        /// <summary>
        /// Fourteen columns: Name1, then Company1 and Position1, then the rest of the GetDefault
        /// set with the same widths. All are left-aligned and unnamed, so ToString gives null.
        /// </summary>
        public List<ColumnDefine> GetDefaultOld()
        {
            m_ColumnDefList.Clear();
            ColumnDefine thdef = new ColumnDefine(WCFieldID.Name1, 120);
            m_ColumnDefList.Add(thdef);

            ColumnDefine siglevel = new ColumnDefine(WCFieldID.Company1, 120);
            m_ColumnDefList.Add(siglevel);

            ColumnDefine laytype = new ColumnDefine(WCFieldID.Position1, 120);
            m_ColumnDefList.Add(laytype);

            ColumnDefine datatype = new ColumnDefine(WCFieldID.Department1, 140);
            m_ColumnDefList.Add(datatype);

            ColumnDefine goldenstandard = new ColumnDefine(WCFieldID.Office_TEL1, 140);
            m_ColumnDefList.Add(goldenstandard);

            ColumnDefine wcpath = new ColumnDefine(WCFieldID.Mobile1, 160);
            m_ColumnDefList.Add(wcpath);

            ColumnDefine leftxspace = new ColumnDefine(WCFieldID.Office_FAX1, 80);
            m_ColumnDefList.Add(leftxspace);

            ColumnDefine leftyspace = new ColumnDefine(WCFieldID.Office_Email1, 80);
            m_ColumnDefList.Add(leftyspace);

            ColumnDefine repeatname = new ColumnDefine(WCFieldID.Office_Address1, 160);
            m_ColumnDefList.Add(repeatname);

            ColumnDefine detcrit = new ColumnDefine(WCFieldID.Office_Web1, 140);
            m_ColumnDefList.Add(detcrit);

            ColumnDefine setfocusdef = new ColumnDefine(WCFieldID.Birthday, 140);
            m_ColumnDefList.Add(setfocusdef);

            ColumnDefine cutpass = new ColumnDefine(WCFieldID.Note, 120);
            m_ColumnDefList.Add(cutpass);

            ColumnDefine lockcolor = new ColumnDefine(WCFieldID.Crt_Time, 80);
            m_ColumnDefList.Add(lockcolor);

            ColumnDefine unlockcolor = new ColumnDefine(WCFieldID.Mdy_Time, 80);
            m_ColumnDefList.Add(unlockcolor);

            return m_ColumnDefList;
        }


        /// <summary>
        /// Twelve columns: the GetDefaultOld set without Company1 and Position1. Clearing first
        /// stops repeated calls from appending duplicates.
        /// </summary>
        public List<ColumnDefine> GetDefault()
        {
            m_DefaultColumnDefList.Clear();
            ColumnDefine thdef = new ColumnDefine(WCFieldID.Name1, 120);
            m_DefaultColumnDefList.Add(thdef);

            ColumnDefine datatype = new ColumnDefine(WCFieldID.Department1, 140);
            m_DefaultColumnDefList.Add(datatype);

            ColumnDefine goldenstandard = new ColumnDefine(WCFieldID.Office_TEL1, 140);
            m_DefaultColumnDefList.Add(goldenstandard);

            ColumnDefine wcpath = new ColumnDefine(WCFieldID.Mobile1, 160);
            m_DefaultColumnDefList.Add(wcpath);

            ColumnDefine leftxspace = new ColumnDefine(WCFieldID.Office_FAX1, 80);
            m_DefaultColumnDefList.Add(leftxspace);

            ColumnDefine leftyspace = new ColumnDefine(WCFieldID.Office_Email1, 80);
            m_DefaultColumnDefList.Add(leftyspace);

            ColumnDefine repeatname = new ColumnDefine(WCFieldID.Office_Address1, 160);
            m_DefaultColumnDefList.Add(repeatname);

            ColumnDefine detcrit = new ColumnDefine(WCFieldID.Office_Web1, 140);
            m_DefaultColumnDefList.Add(detcrit);

            ColumnDefine setfocusdef = new ColumnDefine(WCFieldID.Birthday, 140);
            m_DefaultColumnDefList.Add(setfocusdef);

            ColumnDefine cutpass = new ColumnDefine(WCFieldID.Note, 120);
            m_DefaultColumnDefList.Add(cutpass);

            ColumnDefine lockcolor = new ColumnDefine(WCFieldID.Crt_Time, 80);
            m_DefaultColumnDefList.Add(lockcolor);

            ColumnDefine unlockcolor = new ColumnDefine(WCFieldID.Mdy_Time, 80);
            m_DefaultColumnDefList.Add(unlockcolor);

            return m_DefaultColumnDefList;
        }

        public List<ColumnDefine> GetDispaly()
        {
            List<ColumnDefine> cols = new List<ColumnDefine>();

            // The empty list is boxed so it can go by ref to GetSettingValue, which may replace
            // it. Its runtime type later also tells XmlSerializer what to read.
            Object vColumn = cols;
            m_ColumnDefList.Clear();
            //获取用户col def总列表。
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    try
                    {
                        // If the setting is null or not a List<ColumnDefine>, the loop below
                        // throws. So does a failure while building the file path. The outer catch
                        // logs at INFO level, and the list returned is empty.
                        WSSystem.GetSystem().GetCurrProject().GetSettingValue("ColumnDef", ref vColumn);

                        foreach (ColumnDefine col in (List<ColumnDefine>)vColumn)
                        {
                            m_ColumnDefList.Add(col);
                        }

                        if (m_ColumnDefList.Count == 0) //如果项目中没有对应的选项内容则认为是读取产品中保存的navigator格式信息。
                        {
                            // No separator is put before ColumnDef, so the folder path must end
                            // with one: X:\Set\ gives X:\Set\ColumnDef.SettingX.
                            string xmlFile = WSSystem.GetSystem().GetProduct().GetPath(ProductFolderID.WCPF_PRODUCT_SETTING);
                            xmlFile += "ColumnDef";
                            xmlFile = Path.ChangeExtension(xmlFile, ".SettingX");

                            if (File.Exists(xmlFile))
                            {
                                try
                                {
                                    XmlSerializer serializer = new XmlSerializer(vColumn.GetType());
                                    using (StreamReader tr = new StreamReader(xmlFile))
                                    {
                                        // XmlSerializer restores only the public fields wcField,
                                        // uWidth and colAlign; the private names stay unset.
                                        vColumn = serializer.Deserialize(tr);
                                    }

                                    List<ColumnDefine> tmpColList = (List<ColumnDefine>)vColumn;
                                    foreach (ColumnDefine logCol in tmpColList)
                                    {
                                        m_ColumnDefList.Add(logCol);
                                    }
                                    // Saving the file's columns into the project means the next
                                    // call finds them there and skips the file.
                                    if (m_ColumnDefList.Count > 0)
                                        SaveDispaly(m_ColumnDefList); //保存到项目中去
                                }
                                catch (System.Exception err)
                                {
                                    // A bad or unreadable file is logged and leaves the list
                                    // empty. If only SaveDispaly fails, the columns already added
                                    // are still returned.
                                    WSSystem.GetSystem().WriteLog("DisplayColumn", LOG_LEVEL.INFO, "Can't getting product column setting:" + err.Message);
                                }
                            }
                        }
                    }
                    catch (System.Exception err)
                    {
                        WSSystem.GetSystem().WriteLog("DisplayColumn", LOG_LEVEL.INFO, "Can't getting user column define:" + err.Message);
                    }
                }
            }
            // Empty when there is no system or current project, or when neither the project nor
            // the file supplied any columns.
            return m_ColumnDefList;
        }

        public void SaveDispaly(List<ColumnDefine> vColumn)
        {
            // Does nothing when there is no system or current project: nothing is stored and no
            // error is raised.
            if (WSSystem.GetSystem() != null)
            {
                if (WSSystem.GetSystem().GetCurrProject() != null)
                {
                    WSSystem.GetSystem().GetCurrProject().SetSettingValue<List<ColumnDefine>>("ColumnDef", vColumn);
                }
            }
        }
    }
}
