using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using ClosedXML.Excel;
using Dropbox;
using MiriVio;
using Office365;
using WCSQLDB;
using WSBSystem;
using WSBUtility;

namespace WSBSync
{
    /// <summary>
    /// Import and export of cards with the applications that PimSelWnd offers and that no sync
    /// window serves: CSV and Excel files (columns mapped to card fields), vCard (CardToVCard's
    /// records), text (WSCard.ToText), WCXF (the cards' fields as XML, addresses with their parts,
    /// and the names of each category from the first level down),
    /// the card images, old .wcf files through WCFImport, an Office 365 account and a Dropbox folder.
    /// Imported cards go to the project through WSSystem.AddCard, image files through the recogniser.
    /// </summary>
    public class DataExchange
    {
        /// <summary>The card fields a CSV file's columns can map to, and that a CSV export writes.</summary>
        public static readonly WCFieldID[] CardFields = { WCFieldID.First_Name1, WCFieldID.Last_Name1, WCFieldID.Company1,
            WCFieldID.Department1, WCFieldID.Position1, WCFieldID.Office_TEL1, WCFieldID.Mobile1, WCFieldID.Office_FAX1,
            WCFieldID.Home_TEL1, WCFieldID.Office_Email1, WCFieldID.Home_Email1, WCFieldID.Office_Web1,
            WCFieldID.Office_Address1, WCFieldID.Home_Address1, WCFieldID.Note };

        /// <summary>The attributes a WCXF address field writes its street, city, state, zip and country to.</summary>
        private static readonly string[] AddressParts = { "Street", "City", "State", "Zip", "Country" };

        private readonly AppSetting m_Setting;

        public DataExchange(AppSetting setting)
        {
            m_Setting = setting;
        }

        public string FileFilter
        {
            get
            {
                switch (m_Setting.AppID)
                {
                    case APPID.CSV: return "CSV (*.csv)|*.csv";
                    case APPID.VCard: return "vCard (*.vcf)|*.vcf";
                    case APPID.Text: return "Text (*.txt)|*.txt";
                    case APPID.WCF: return "WCF (*.wcf)|*.wcf";
                    case APPID.Image: return "JPEG (*.jpg)|*.jpg";
                    case APPID.Excel: return "Excel (*.xlsx)|*.xlsx";
                    case APPID.WCXF: return "WCXF (*.wcxf)|*.wcxf";
                }
                return "*.*|*.*";
            }
        }

        /// <summary>False for the services, whose files are not chosen by the user.</summary>
        public bool IsFileTarget
        {
            get { return m_Setting.AppID != APPID.Office365 && m_Setting.AppID != APPID.Dropbox; }
        }

        /// <summary>Writes the cards to strPath; returns how many were written.</summary>
        public int Export(List<WSCard> vCard, string strPath)
        {
            switch (m_Setting.AppID)
            {
                case APPID.CSV:
                    WriteCSV(vCard, strPath);
                    return vCard.Count;
                case APPID.VCard:
                    int nWritten = 0;
                    using (TextWriter writer = new StreamWriter(strPath, false, new UTF8Encoding(false)))
                    {
                        TextWriter w = writer;
                        CardToVCard vcf = new CardToVCard() { m_strEncoding = Encoding.UTF8.BodyName };
                        foreach (WSCard card in vCard)
                            if (vcf.WriteaCard(ref w, card))
                                nWritten++;
                    }
                    return nWritten;
                case APPID.Text:
                    File.WriteAllText(strPath, string.Join("\r\n", vCard.Select(c => c.ToText())), Encoding.UTF8);
                    return vCard.Count;
                case APPID.Image:
                    return ExportImages(vCard, Path.GetDirectoryName(strPath));
                case APPID.Excel:
                    using (XLWorkbook book = new XLWorkbook())
                    {
                        IXLWorksheet sheet = book.Worksheets.Add("Cards");
                        for (int j = 0; j < CardFields.Length; j++)
                        {
                            sheet.Cell(1, j + 1).SetValue(CardFields[j].ToString());
                            for (int i = 0; i < vCard.Count; i++)
                                sheet.Cell(i + 2, j + 1).SetValue(vCard[i].GetFieldString(CardFields[j]) ?? "").DataType = XLDataType.Text;
                        }
                        book.SaveAs(strPath);
                    }
                    return vCard.Count;
                case APPID.WCXF:
                    WCTreeView tree = CategoryTree();
                    new XElement("WCXF", vCard.Select(c =>
                    {
                        List<WCFieldID> vField = new List<WCFieldID>();
                        c.GetAllFieldID(ref vField);
                        return new XElement("Card", vField.Distinct().Select(f =>
                        {
                            WSBinField a = new WSField(f).GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR ? c.GetField(f).GetBinInfo() : null;
                            string[] vPart = a == null ? new string[0] : new[] { a.Street, a.city, a.state, a.zip, a.country };
                            return new XElement("Field", new XAttribute("ID", f), c.GetFieldString(f), vPart.Select((p, i) => new XAttribute(AddressParts[i], p ?? "")));
                        }), Enumerable.Range(0, c.Category.Count).Select(i => c.Category[i].ID).Where(id => !WCSpecCategory.IsDefaultCategory(id) && tree.IsCategoryExist(id))
                            .Select(id => new XElement("Category", CategoryPath(tree.GetTreeNode(id)).Select(n => new XElement("Name", n)))));
                    })).Save(strPath);
                    return vCard.Count;
                case APPID.Office365:
                    ContactsClient client = new ContactsClient(m_Setting.ID);
                    foreach (WSCard card in vCard)
                    {
                        TextWriter w = new StringWriter();
                        new CardToVCard() { m_strEncoding = Encoding.UTF8.BodyName }.WriteaCard(ref w, card);
                        client.AddContact(w.ToString());
                    }
                    return vCard.Count;
            }
            throw new NotSupportedException(m_Setting.FullName);
        }

        /// <summary>Adds the cards of the file at strPath to the project; returns how many were added.</summary>
        public int Import(string strPath)
        {
            switch (m_Setting.AppID)
            {
                case APPID.CSV:
                    List<string[]> vRow = ReadCSV(strPath);
                    return vRow.Count == 0 ? 0 : ImportCSV(vRow.Skip(1), MapColumns(vRow[0]));
                case APPID.WCF:
                    // Started on a pool thread: WCFImport reports through its creator's context, which this wait would block.
                    return Task.Run(() => ImportWcfAsync(strPath, null)).GetAwaiter().GetResult();
                case APPID.VCard:
                    return AddCards(ReadVCard(strPath));
                case APPID.WCXF:
                    WCTreeView tree = CategoryTree();
                    bool bOneCategory = WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_MLayerSCate;
                    return AddCards(XElement.Load(strPath).Elements("Card").Select(e =>
                    {
                        WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
                        foreach (XElement f in e.Elements("Field"))
                            SetField(card, (WCFieldID)Enum.Parse(typeof(WCFieldID), (string)f.Attribute("ID")), f.Value,
                                f.Attribute("Street") == null ? null : AddressParts.Select(n => (string)f.Attribute(n)).ToArray());
                        if (m_Setting.IsKeepCategoryInfo)
                            foreach (XElement c in e.Elements("Category").Take(bOneCategory ? 1 : int.MaxValue))
                                AddCategory(card, tree, c.Elements("Name").Select(n => n.Value).ToArray());
                        string strCateID;
                        if (card.Category.Count == 0 && (strCateID = CurrentAddCategoryID()).Length > 0)
                            card.Category.AddCate(strCateID, "");
                        return card;
                    }), !m_Setting.IsCheckDuplicate);
                case APPID.Image:
                    XRecogParam param = new XRecogParam() { FrontFile = strPath, FrontCharset = WSSystem.GetSystem().GetCurrProject().LangFront, CateID = CurrentAddCategoryID(),
                        LabelID = m_Setting.CurrTargetLabel, IsInsertToDB = true, IsAutoRecog = true };
                    WSSystem.GetSystem().AutoRecogCardtoDB(param, true);
                    return param.RecogRtn == XRecogParam.RecogAddRtn.RAR_FAIL ? 0 : 1;
                case APPID.Dropbox:
                    DropboxFolder dropbox = new DropboxFolder();
                    string strFolder = WSSystem.GetSystem().GetCurrProject().GetPath(WCProject.ProjectFolderID.WCP_DROPBOX_SETTING);
                    Directory.CreateDirectory(strFolder);
                    int nAdded = 0;
                    foreach (string name in dropbox.ListFiles())
                    {
                        string strLocal = Path.Combine(strFolder, name);
                        dropbox.Download(name, strLocal);
                        APPID app = OfExtension(Path.GetExtension(name));
                        if (app != APPID.Dropbox)
                            nAdded += new DataExchange(SettingOf(app)).Import(strLocal);
                    }
                    return nAdded;
            }
            throw new NotSupportedException(m_Setting.FullName);
        }

        /// <summary>The category chosen in the main window, which new cards go to (kept apart: the card collection needs WPF).</summary>
        private static string CurrentAddCategoryID()
        {
            return WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentAddCategoryID();
        }

        /// <summary>
        /// Runs WCFImport on an old .wcf file, with the key of an encrypted one, to its end; gives the
        /// cards it added, or -1 when WCFImport's delegate says the file needs a key that is missing or
        /// wrong. A file that can't be opened fails the task.
        /// </summary>
        public Task<int> ImportWcfAsync(string strPath, string strKey)
        {
            TaskCompletionSource<int> end = new TaskCompletionSource<int>();
            WSEvent events = WSSystem.GetSystem().GetEvent();
            int nBefore = CardCount(), nLast = 0;
            EventHandler onEnd = (s, e) => end.TrySetResult(CardCount() - nBefore);
            events.OnUpdateAllCategoryNumber += onEnd;
            WCFImport wcf = new WCFImport(strPath);
            wcf.ImportWcfDelegate = (nPercent, bNeedKey) =>
            {
                if (bNeedKey)
                    end.TrySetResult(-1);
                else if (nPercent < 0 && nLast < 20)
                    end.TrySetException(new InvalidDataException("The file can't be read: " + strPath));
                else if (nPercent >= 0)
                    nLast = nPercent;
            };
            wcf.begin(strKey);
            return end.Task.ContinueWith(t => { events.OnUpdateAllCategoryNumber -= onEnd; return t.GetAwaiter().GetResult(); });
        }

        private static int CardCount()
        {
            WSSystem sys = WSSystem.GetSystem();
            int nCount = 0;
            sys.GetDB().GetCardNumber(sys.GetCurrProject().DBID, (int)sys.GetDefaultLabel(), WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(sys.GetDefaultLabel())), ref nCount);
            return nCount;
        }

        private static APPID OfExtension(string strExt)
        {
            switch (strExt.ToLowerInvariant())
            {
                case ".csv": return APPID.CSV;
                case ".vcf": return APPID.VCard;
                case ".wcxf": return APPID.WCXF;
                case ".jpg": case ".jpeg": case ".png": case ".bmp": return APPID.Image;
            }
            return APPID.Dropbox;
        }

        private static AppSetting SettingOf(APPID app)
        {
            SyncFuncSetting sfs = WSSystem.GetSystem().GetSyncSetting();
            return Enumerable.Range(0, sfs.Count).Select(sfs.GetByIdx).First(a => a.AppID == app);
        }

        /// <summary>The default label's category tree of the project.</summary>
        private static WCTreeView CategoryTree()
        {
            WSSystem sys = WSSystem.GetSystem();
            WCTreeView tree;
            sys.GetDB().GetDBTree(sys.GetCurrProject().DBID, (int)sys.GetDefaultLabel(), out tree);
            return tree;
        }

        /// <summary>The names from the first-level category down to the node's.</summary>
        private static IEnumerable<string> CategoryPath(TreeNode node)
        {
            return node.Parent.Parent == null ? new string[0] : CategoryPath(node.Parent).Concat(new[] { node.Text });
        }

        /// <summary>
        /// Puts the card into the category of vName's path as WCFImport does: each level found by name,
        /// or made, the first one anywhere in the tree and made under the root; in a single-layer
        /// project a nested one by the merge method, as its first-level category or as one category
        /// named by the whole path.
        /// </summary>
        private void AddCategory(WSCard card, WCTreeView tree, string[] vName)
        {
            int nLabel = (int)WSSystem.GetSystem().GetDefaultLabel();
            if (vName.Length > 1 && WSSystem.GetSystem().GetCurrProject().UITreeMode == UI_TREEMODE.UTM_SLayerMCate)
                vName = new[] { m_Setting.CategoryMergeMetohd == DataExchangeUserSetting.CATEGORY_MERGE_METHOD.CMM_KEEP_ROOT ? vName[0] : string.Join("\\", vName) };
            string strParent = null;
            foreach (string strName in vName)
            {
                string strID = tree.GetCategoryID(nLabel, strName, strParent);
                if (strID.Length == 0)
                {
                    Category aNewCat = new Category() { ParentID = strParent ?? WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot((WCLabelID)nLabel)),
                        CategoryID = WSUtility.GetWCID(), LabelID = nLabel, CategoryName = strName };
                    if (!tree.AddCategoryNode(aNewCat, false).Success)
                        return;
                    strID = aNewCat.CategoryID;
                }
                strParent = strID;
            }
            if (strParent != null && !card.Category.Contains(strParent))
                card.Category.AddCate(strParent, vName[vName.Length - 1]);
        }

        /// <summary>Adds the cards; a card whose ID the project holds is replaced only with bReplaceExist, and only the cards written are counted.</summary>
        private static int AddCards(IEnumerable<WSCard> vCard, bool bReplaceExist = true)
        {
            int nAdded = 0;
            foreach (WSCard c in vCard)
            {
                WSCard card = c;
                if (WSSystem.GetSystem().AddCard(ref card, false, bReplaceExist: bReplaceExist))
                    nAdded++;
            }
            return nAdded;
        }

        /// <summary>The cards of a vCard file: name, organization, title, phones, e-mails, web, address and note.</summary>
        public static List<WSCard> ReadVCard(string strPath)
        {
            List<WSCard> vCard = new List<WSCard>();
            WSCard card = null;
            string text = File.ReadAllText(strPath).Replace("\r\n ", "").Replace("\n ", "");
            foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int n = line.IndexOf(':');
                if (n < 0)
                    continue;
                string[] vKey = line.Substring(0, n).ToUpperInvariant().Split(';');
                string[] v = line.Substring(n + 1).Split(';').Select(Unquote).ToArray();
                bool bHome = vKey.Contains("TYPE=HOME"), bCell = vKey.Contains("TYPE=CELL"), bFax = vKey.Contains("TYPE=FAX");
                switch (vKey[0])
                {
                    case "BEGIN": card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB); break;
                    case "END": if (card != null) vCard.Add(card); card = null; break;
                }
                if (card == null)
                    continue;
                switch (vKey[0])
                {
                    case "N":
                        Put(card, WCFieldID.Last_Name1, v[0]);
                        Put(card, WCFieldID.First_Name1, v.Length > 1 ? v[1] : "");
                        break;
                    case "ORG":
                        Put(card, WCFieldID.Company1, v[0]);
                        Put(card, WCFieldID.Department1, v.Length > 1 ? v[1] : "");
                        break;
                    case "TITLE": Put(card, WCFieldID.Position1, v[0]); break;
                    case "TEL": Put(card, bCell ? WCFieldID.Mobile1 : bFax ? WCFieldID.Office_FAX1 : bHome ? WCFieldID.Home_TEL1 : WCFieldID.Office_TEL1, v[0]); break;
                    case "EMAIL": Put(card, bHome ? WCFieldID.Home_Email1 : WCFieldID.Office_Email1, v[0]); break;
                    case "URL": Put(card, WCFieldID.Office_Web1, string.Join(";", v)); break;
                    case "ADR": Put(card, bHome ? WCFieldID.Home_Address1 : WCFieldID.Office_Address1, string.Join(" ", v.Where(a => a.Length > 0)), v.Skip(2).ToArray()); break;
                    case "NOTE": Put(card, WCFieldID.Note, string.Join(";", v)); break;
                }
            }
            return vCard;
        }

        private static string Unquote(string str)
        {
            str = str.Replace("\\n", "\n").Replace("\\,", ",");
            return str.Length > 1 && str[0] == '"' && str[str.Length - 1] == '"' ? str.Substring(1, str.Length - 2) : str;
        }

        /// <summary>Sets the first empty field of fid's kind, from fid on; an address takes its parts from vPart.</summary>
        private static void Put(WSCard card, WCFieldID fid, string strValue, string[] vPart = null)
        {
            if (string.IsNullOrEmpty(strValue))
                return;
            for (WCFieldID f = fid; WSField.GetCateID(f) == WSField.GetCateID(fid); f++)
                if (string.IsNullOrEmpty(card.GetFieldString(f)))
                {
                    SetField(card, f, strValue, vPart);
                    return;
                }
        }

        /// <summary>
        /// Sets a field from imported text. SetFieldString leaves address fields alone, so an address
        /// goes through SetAddressFieldString: vPart holds street, city, state, zip and country, and
        /// without it the whole text is the street.
        /// </summary>
        private static void SetField(WSCard card, WCFieldID fid, string strValue, string[] vPart = null)
        {
            if (new WSField(fid).GetContentType() != FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
            {
                card.SetFieldString(fid, strValue);
                return;
            }
            vPart = vPart ?? new[] { strValue };
            Func<int, string> part = i => i < vPart.Length ? vPart[i] : "";
            card.SetAddressFieldString(fid, part(0), part(1), part(2), part(3), part(4),
                WSKernel.UICharsetToRegCharset(WSSystem.GetSystem().GetProduct().UILanguage));
        }

        /// <summary>Copies each card's front and back image into strFolder as &lt;n&gt;_F.jpg and &lt;n&gt;_B.jpg.</summary>
        private static int ExportImages(List<WSCard> vCard, string strFolder)
        {
            int nCopied = 0;
            for (int i = 0; i < vCard.Count; i++)
            {
                string[] vPic = { vCard[i].Front_Pic, vCard[i].Back_Pic };
                for (int j = 0; j < 2; j++)
                    if (File.Exists(vPic[j]))
                    {
                        File.Copy(vPic[j], Path.Combine(strFolder, (i + 1) + (j == 0 ? "_F" : "_B") + Path.GetExtension(vPic[j])), true);
                        nCopied++;
                    }
            }
            return nCopied;
        }

        /// <summary>Reads a CSV file (comma separated, fields in double quotes may hold commas, quotes and line breaks).</summary>
        public static List<string[]> ReadCSV(string strPath)
        {
            List<string[]> vRow = new List<string[]>();
            List<string> vField = new List<string>();
            StringBuilder sb = new StringBuilder();
            string text = File.ReadAllText(strPath, Encoding.UTF8);
            bool bQuoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (bQuoted)
                {
                    if (c != '"')
                        sb.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        sb.Append(text[++i]);
                    else
                        bQuoted = false;
                }
                else if (c == '"')
                    bQuoted = true;
                else if (c == ',')
                {
                    vField.Add(sb.ToString());
                    sb.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    vField.Add(sb.ToString());
                    sb.Clear();
                    vRow.Add(vField.ToArray());
                    vField.Clear();
                }
                else
                    sb.Append(c);
            }
            if (sb.Length > 0 || vField.Count > 0)
            {
                vField.Add(sb.ToString());
                vRow.Add(vField.ToArray());
            }
            return vRow;
        }

        /// <summary>Writes a header of field names and one row of CardFields a card.</summary>
        public static void WriteCSV(List<WSCard> vCard, string strPath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Join(",", CardFields.Select(f => f.ToString())));
            foreach (WSCard card in vCard)
                sb.AppendLine(string.Join(",", CardFields.Select(f => Quote(card.GetFieldString(f)))));
            File.WriteAllText(strPath, sb.ToString(), Encoding.UTF8);
        }

        private static string Quote(string str)
        {
            str = str ?? "";
            return str.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? str : "\"" + str.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// The card field of each column, by the header's field name or display name;
        /// WCFieldID.NULLFIELD for a column that matches none.
        /// </summary>
        public static WCFieldID[] MapColumns(string[] vHeader)
        {
            WDisplayCard display = XGlobalStorage.GetGlobalX().DisplayCard;
            return vHeader.Select(h => CardFields.FirstOrDefault(f => string.Equals(h.Trim(), f.ToString(), StringComparison.OrdinalIgnoreCase)
                || string.Equals(h.Trim(), display.FieldName(f, true), StringComparison.OrdinalIgnoreCase))).ToArray();
        }

        /// <summary>Adds one card a row, each column's value to its mapped field; empty rows are skipped.</summary>
        public static int ImportCSV(IEnumerable<string[]> vRow, WCFieldID[] vColumn)
        {
            int nAdded = 0;
            foreach (string[] row in vRow)
            {
                WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
                bool bEmpty = true;
                for (int i = 0; i < row.Length && i < vColumn.Length; i++)
                    if (vColumn[i] != WCFieldID.NULLFIELD && !string.IsNullOrEmpty(row[i]))
                    {
                        SetField(card, vColumn[i], row[i]);
                        bEmpty = false;
                    }
                if (!bEmpty && WSSystem.GetSystem().AddCard(ref card, false))
                    nAdded++;
            }
            return nAdded;
        }
    }
}
