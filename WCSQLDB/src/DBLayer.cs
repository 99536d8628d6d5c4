using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;
using MiriVio;

namespace WCSQLDB
{
    /// <summary>
    /// The program's card database over SQLite. A card is a Contact row (label, categories joined
    /// by ';', recycle-bin flag) plus one ContactField row per field; the view CardView joins the
    /// two, one row per field, and is what every QueryCondiction runs against. A password keys the
    /// file's encryption, so a wrong one fails the open.
    /// </summary>
    public class DBLayer
    {
        public delegate void ReturnGetCard(Guid CommandID, ref WSCard aCard, SQLCommandState state, bool bUpdate);

        private const string SCHEMA =
            "Create Table If Not Exists DBInfo (Name Text Primary Key, Value Text);" +
            "Create Table If Not Exists Category (CategoryID Text Primary Key, CategoryName Text, ParentID Text, LabelID Integer, CreateTime Text, ModifyTime Text);" +
            "Create Table If Not Exists Contact (ContactID Text Primary Key, LabelID Integer, CategoryID Text Not Null Default '', bDelete Integer Not Null Default 0);" +
            "Create Table If Not Exists ContactField (ContactID Text Not Null, FieldID Integer Not Null, Value Text, Primary Key (ContactID, FieldID));" +
            "Create View If Not Exists CardView As Select c.ContactID, c.LabelID, c.CategoryID, c.bDelete, f.FieldID, f.Value" +
            " From Contact c Left Join ContactField f On f.ContactID = c.ContactID;";

        private readonly Dictionary<Guid, DBObject> m_vDB = new Dictionary<Guid, DBObject>();
        private readonly HashSet<Guid> m_vSuspended = new HashSet<Guid>();
        private readonly Dictionary<Guid, string> m_vClosedPassword = new Dictionary<Guid, string>();
        private int? m_nQueryLabel;

        static DBLayer()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        private static string P(object value)
        {
            return QueryCondiction.Param(value);
        }

        #region open and close

        /// <summary>Opens the file, creating it and its folder when bCreate allows, and adds the
        /// labels' special categories that it lacks.</summary>
        public WSResult OpenDB(string strFile, List<DBLabel> vLabel, bool bCreate, out Guid dbID, string strPassword)
        {
            dbID = Guid.Empty;
            bool bNew = !File.Exists(strFile);
            if (bNew && !bCreate)
                return new WSResult { RetMsg = "Database file not found: " + strFile };
            SqliteConnection conn = null;
            try
            {
                if (bNew)
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(strFile)));
                conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = strFile, Pooling = false }.ToString());
                conn.Open();
                if (!string.IsNullOrEmpty(strPassword))
                    SQLitePCL.raw.sqlite3_key(conn.Handle, Encoding.UTF8.GetBytes(strPassword));
                DBObject db = new DBObject(conn, strFile, strPassword ?? "", !bNew && new FileInfo(strFile).IsReadOnly);
                WSResult result = db.Run(() =>
                {
                    db.Execute(SCHEMA);
                    db.Execute("Insert Or Ignore Into DBInfo (Name, Value) Values ('Version', " + P(DBVersion.WC7_0) + "), ('Type', " + P(DBType.WCL_DBType) + ")");
                    foreach (DBLabel label in vLabel ?? new List<DBLabel>())
                        foreach (WCSpecCategory spec in label)
                        {
                            string strRoot = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(label.LabelID));
                            string strID = WCSpecCategory.ConvertID2String(spec.SpecCate);
                            string strNow = DateTime.UtcNow.ToString("s");
                            db.Execute("Insert Into Category (CategoryID, CategoryName, ParentID, LabelID, CreateTime, ModifyTime) Values ("
                                + P(strID) + ", " + P(spec.Name ?? "") + ", " + P(strID == strRoot ? "" : strRoot) + ", " + P((int)label.LabelID) + ", "
                                + P(strNow) + ", " + P(strNow) + ") On Conflict (CategoryID) Do Update Set CategoryName = excluded.CategoryName");
                        }
                });
                if (!result.Success)
                {
                    conn.Dispose();
                    return result;
                }
                dbID = Guid.NewGuid();
                lock (m_vDB)
                    m_vDB[dbID] = db;
                return result;
            }
            catch (Exception e)
            {
                if (conn != null)
                    conn.Dispose();
                return DBObject.Fail(e);
            }
        }

        public void CloseDB(Guid dbID)
        {
            DBObject db = GetDB(dbID);
            if (db == null)
                return;
            lock (db)
            {
                while (db.TransactionDepth > 0)
                    db.End(true);
                db.Connection.Dispose();
            }
            lock (m_vDB)
            {
                m_vDB.Remove(dbID);
                m_vClosedPassword[dbID] = db.Password;
            }
        }

        public DBObject GetDB(Guid dbID)
        {
            DBObject db;
            lock (m_vDB)
                return m_vDB.TryGetValue(dbID, out db) ? db : null;
        }

        public string GetDBFullPath(Guid dbID)
        {
            DBObject db = GetDB(dbID);
            return db != null ? Path.GetFullPath(db.FilePath) : null;
        }

        /// <summary>The password the database was open with; a closed one keeps it, so that the
        /// database dialogs can open the file again after closing it.</summary>
        public string GetDBPassword(Guid dbID)
        {
            DBObject db = GetDB(dbID);
            string strPassword;
            lock (m_vDB)
                return db != null ? db.Password : m_vClosedPassword.TryGetValue(dbID, out strPassword) ? strPassword : null;
        }

        /// <summary>Re-encrypts the file with the new password; an empty one removes it.</summary>
        public WSResult ChangePassword(Guid dbID, string strPassword)
        {
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            lock (db)
            {
                int nRet = SQLitePCL.raw.sqlite3_rekey(db.Connection.Handle, Encoding.UTF8.GetBytes(strPassword ?? ""));
                if (nRet != SQLitePCL.raw.SQLITE_OK)
                    return new WSResult { RetCode = nRet, RetMsg = SQLitePCL.raw.sqlite3_errmsg(db.Connection.Handle).utf8_to_string() };
                db.Password = strPassword ?? "";
                return new WSResult { Success = true };
            }
        }

        public WSResult GetDataBaseVersion(Guid dbID, out DBVersion nVersion)
        {
            string strValue;
            WSResult result = GetInfo(dbID, "Version", out strValue);
            nVersion = result.Success ? (DBVersion)Enum.Parse(typeof(DBVersion), strValue) : DBVersion.DBVERSION_NONE;
            return result;
        }

        public void SetDataBaseVersion(Guid dbID, DBVersion nVersion)
        {
            DBObject db = GetDB(dbID);
            if (db != null)
                db.Run(() => db.Execute("Update DBInfo Set Value = " + P(nVersion) + " Where Name = 'Version'"));
        }

        public WSResult GetDataBaseType(Guid dbID, out DBType nType)
        {
            string strValue;
            WSResult result = GetInfo(dbID, "Type", out strValue);
            nType = result.Success ? (DBType)Enum.Parse(typeof(DBType), strValue) : DBType.WCL_DBType;
            return result;
        }

        private WSResult GetInfo(Guid dbID, string strName, out string strValue)
        {
            strValue = null;
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            try
            {
                strValue = (string)db.Scalar("Select Value From DBInfo Where Name = " + P(strName));
                return new WSResult { Success = strValue != null };
            }
            catch (Exception e)
            {
                return DBObject.Fail(e);
            }
        }

        private static WSResult NoDB(Guid dbID)
        {
            return new WSResult { RetMsg = "Database " + dbID + " is not open" };
        }

        #endregion

        #region transactions

        public void BeginTransaction(Guid dbID)
        {
            DBObject db = GetDB(dbID);
            if (db != null)
                db.Begin();
        }

        public void EndTransaction(Guid dbID)
        {
            DBObject db = GetDB(dbID);
            if (db != null)
                db.End(true);
        }

        public void SQLiteBegin(Guid dbID)
        {
            BeginTransaction(dbID);
        }

        public void SQLiteCommit(Guid dbID)
        {
            EndTransaction(dbID);
        }

        #endregion

        #region query building

        public void InitialQueryCondiction()
        {
            m_nQueryLabel = null;
        }

        public void SetQueryLabelID(WCLabelID nLabelID)
        {
            m_nQueryLabel = (int)nLabelID;
        }

        /// <summary>A condition on the fields of one category; for WCFieldCateID.CategoryID the
        /// value is a category ID and the condition picks that category's cards.</summary>
        public QueryCondiction SetQueryCondiction(WCFieldCateID nCateID, string strValue, Compare_Condiction nCompare = Compare_Condiction.like)
        {
            if (nCateID == WCFieldCateID.CategoryID)
                return CategoryCondiction(strValue);
            int nFirst = (int)WSField.GetFieldID(nCateID, 0);
            return new QueryCondiction("FieldID Between " + P(nFirst) + " And " + P(nFirst + 15) + " And " + ValueCondiction(strValue, nCompare));
        }

        public QueryCondiction SetQueryCondiction(WSField aField, Compare_Condiction nCompare)
        {
            if (aField.GetCateID() == WCFieldCateID.CategoryID)
                return CategoryCondiction(aField.ToDBString());
            return new QueryCondiction("FieldID = " + P((int)aField.GetID()) + " And " + ValueCondiction(aField.ToDBString(), nCompare));
        }

        private static string ValueCondiction(string strValue, Compare_Condiction nCompare)
        {
            switch (nCompare)
            {
                case Compare_Condiction.like:
                    return "Value Like " + P("%" + strValue + "%");
                case Compare_Condiction.SC_LIKE_HEAD:
                    return "Value Like " + P(strValue + "%");
                case Compare_Condiction.GREATER_EQUAL:
                    return "Value >= " + P(strValue);
                case Compare_Condiction.SMALLER_EQUAL:
                    return "Value <= " + P(strValue);
                default:
                    return "Value = " + P(strValue);
            }
        }

        /// <summary>Root means every card of the label outside the recycle bin, the recycle bin the
        /// deleted ones, unfiled also the cards with no category.</summary>
        private static QueryCondiction CategoryCondiction(string strCategoryID)
        {
            if (WCSpecCategory.IsRoot(strCategoryID))
                return new QueryCondiction("bDelete = 0");
            if (WCSpecCategory.IsRecycle(strCategoryID))
                return new QueryCondiction("bDelete = 1");
            string strIn = "';' || CategoryID || ';' Like " + P("%;" + strCategoryID + ";%");
            return new QueryCondiction("bDelete = 0 And " + (WCSpecCategory.IsUnFiled(strCategoryID) ? "(CategoryID = '' Or " + strIn + ")" : strIn));
        }

        public QueryCondiction QueryCondictionBinding(QueryCondiction qc1, QueryCondiction qc2, Binding_Method nMethod)
        {
            if (qc1 == null || qc2 == null)
                return qc1 ?? qc2;
            return new QueryCondiction(CardSet(qc1) + (nMethod == Binding_Method.Binding_AND ? " And " : " Or ") + CardSet(qc2), true);
        }

        /// <summary>The cards a condition picks; a bound one already names them, so it is not
        /// nested in a further subquery (SQLite refuses a chain of about 50 of those).</summary>
        private static string CardSet(QueryCondiction qc)
        {
            return qc.IsCardSet ? "(" + qc + ")" : "ContactID In (Select ContactID From CardView Where " + qc + ")";
        }

        /// <summary>Adds the label set by SetQueryLabelID and, with bExcludeDeleted, leaves out
        /// the recycle bin.</summary>
        public QueryCondiction CompleteQueryCondiction(QueryCondiction qc, bool bExcludeDeleted)
        {
            List<string> vPart = new List<string>();
            if (qc != null)
                vPart.Add(CardSet(qc));
            if (m_nQueryLabel.HasValue)
                vPart.Add("LabelID = " + P(m_nQueryLabel.Value));
            if (bExcludeDeleted)
                vPart.Add("bDelete = 0");
            return new QueryCondiction(vPart.Count > 0 ? string.Join(" And ", vPart) : "1 = 1");
        }

        #endregion

        #region reads

        public WSResult GetCard(Guid dbID, QueryCondiction qc, out List<WSCard> vCard)
        {
            vCard = new List<WSCard>();
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            try
            {
                lock (db)
                {
                    Dictionary<string, string> vName = db.Rows("Select CategoryID, CategoryName From Category").ToDictionary(r => r[0], r => r[1]);
                    foreach (string strID in db.Column("Select Distinct ContactID From CardView Where " + qc))
                        vCard.Add(ReadCard(db, strID, vName));
                }
                return new WSResult { Success = true };
            }
            catch (Exception e)
            {
                return DBObject.Fail(e);
            }
        }

        private static WSCard ReadCard(DBObject db, string strID, Dictionary<string, string> vName)
        {
            WSCard aCard = new WSCard(CARD_USE_FOR.CUF_GET_FROM_DB);
            foreach (string[] row in db.Rows("Select FieldID, Value From ContactField Where ContactID = " + P(strID)))
            {
                WSField aField = new WSField((WCFieldID)int.Parse(row[0]));
                aField.SetStringFromDB(row[1]);
                // The database holds an address as its whole text; it stands as the street until
                // RestoreExtraInfo below gives the address its parts back.
                if (aField.GetContentType() == FIELD_CONTENT_TYPE.FCT_RECOGDATA_ADDR)
                    aField.GetBinInfo().Street = row[1];
                aCard.SetField(ref aField);
            }
            aCard.CardID = strID;
            aCard.RestoreExtraInfo();
            string strCategory = (string)db.Scalar("Select CategoryID From Contact Where ContactID = " + P(strID));
            foreach (string strCate in strCategory.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string strName;
                aCard.Category.AddCate(strCate, vName.TryGetValue(strCate, out strName) ? strName : null);
            }
            return aCard;
        }

        /// <summary>Reads on a worker thread and hands the cards to the callback: BEGIN, each card,
        /// then COMMIT with bUpdate set. A suspended query stops handing on.</summary>
        public WSResult GetCard(Guid dbID, QueryCondiction qc, Guid queryID, ReturnGetCard callback)
        {
            if (GetDB(dbID) == null)
                return NoDB(dbID);
            ThreadPool.QueueUserWorkItem(state =>
            {
                List<WSCard> vCard;
                GetCard(dbID, qc, out vCard);
                WSCard aNone = null;
                callback(queryID, ref aNone, SQLCommandState.SQLSTATE_BEGIN, false);
                foreach (WSCard card in vCard)
                {
                    lock (m_vSuspended)
                        if (m_vSuspended.Remove(queryID))
                            return;
                    WSCard aCard = card;
                    callback(queryID, ref aCard, SQLCommandState.SQLSTATE_NONE, false);
                }
                callback(queryID, ref aNone, SQLCommandState.SQLSTATE_COMMIT, true);
            });
            return new WSResult { Success = true };
        }

        public WSResult AdvanceSearch(Guid dbID, List<QueryCondiction> vQuery, out Guid queryID, Binding_Method nMethod, ReturnGetCard callback)
        {
            return AdvanceSearch(dbID, vQuery, null, out queryID, nMethod, callback);
        }

        /// <summary>Joins the conditions with nMethod, keeps to the category when one is given, and
        /// leaves out the recycle bin.</summary>
        public WSResult AdvanceSearch(Guid dbID, List<QueryCondiction> vQuery, Category aCategory, out Guid queryID, Binding_Method nMethod, ReturnGetCard callback)
        {
            queryID = Guid.NewGuid();
            QueryCondiction qc = null;
            foreach (QueryCondiction q in vQuery)
                qc = QueryCondictionBinding(qc, q, nMethod);
            if (aCategory != null && !string.IsNullOrEmpty(aCategory.CategoryID))
                qc = QueryCondictionBinding(qc, CategoryCondiction(aCategory.CategoryID), Binding_Method.Binding_AND);
            return GetCard(dbID, new QueryCondiction((qc != null ? CardSet(qc) + " And " : "") + "bDelete = 0"), queryID, callback);
        }

        public void SuspendQuery(Guid dbID, Guid queryID)
        {
            lock (m_vSuspended)
                m_vSuspended.Add(queryID);
        }

        /// <summary>Counts the cards the condition picks; a condition that is a whole SELECT runs
        /// as it is.</summary>
        public WSResult GetCardNumber(Guid dbID, QueryCondiction qc, out int nCount)
        {
            nCount = 0;
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            string strSQL = qc.ToString().TrimStart();
            try
            {
                nCount = Convert.ToInt32(db.Scalar(strSQL.StartsWith("select", StringComparison.OrdinalIgnoreCase) ? strSQL
                    : "Select Count(Distinct ContactID) From CardView Where " + strSQL));
                return new WSResult { Success = true };
            }
            catch (Exception e)
            {
                return DBObject.Fail(e);
            }
        }

        public WSResult GetCardNumber(Guid dbID, int nLabelID, string strCategoryID, ref int nCount)
        {
            return GetCardNumber(dbID, LabelCategory(nLabelID, strCategoryID), out nCount);
        }

        public WSResult GetCardList(Guid dbID, int nLabelID, string strCategoryID, out List<string> vCardID)
        {
            vCardID = new List<string>();
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            try
            {
                vCardID = db.Column("Select Distinct ContactID From CardView Where " + LabelCategory(nLabelID, strCategoryID));
                return new WSResult { Success = true };
            }
            catch (Exception e)
            {
                return DBObject.Fail(e);
            }
        }

        private static QueryCondiction LabelCategory(int nLabelID, string strCategoryID)
        {
            return new QueryCondiction("LabelID = " + P(nLabelID) + " And " + CategoryCondiction(strCategoryID));
        }

        /// <summary>The card's content fields as text, leaving out IDs, times, pictures and other
        /// property fields, so two cards with the same content give the same text.</summary>
        public string CardFieldToString(WSCard aCard)
        {
            List<WCFieldID> vField = new List<WCFieldID>();
            aCard.GetAllFieldID(ref vField);
            StringBuilder sb = new StringBuilder();
            foreach (WCFieldID nID in vField.OrderBy(f => (int)f))
            {
                int nCate = (int)WSField.GetCateID(nID);
                if (nCate < (int)WCFieldCateID.Pic_Name || nCate >= (int)WCFieldCateID.Pic_Name + 256)
                    sb.Append((int)nID).Append('=').Append(aCard.GetField(nID).ToDBString()).Append(';');
            }
            return sb.ToString();
        }

        #endregion

        #region categories

        public WSResult GetDBTree(Guid dbID, int nLabelID, out WCTreeView aTree)
        {
            aTree = null;
            List<Category> vCategory;
            WSResult result = GetAllCategoryByLabel(dbID, (WCLabelID)nLabelID, out vCategory);
            if (result.Success)
                aTree = new WCTreeView(GetDB(dbID), nLabelID, vCategory);
            return result;
        }

        public WSResult GetAllCategory(Guid dbID, out List<Category> vCategory)
        {
            return ReadCategory(dbID, "1 = 1", out vCategory);
        }

        public WSResult GetAllCategoryByLabel(Guid dbID, WCLabelID nLabelID, out List<Category> vCategory)
        {
            return ReadCategory(dbID, "LabelID = " + P((int)nLabelID), out vCategory);
        }

        /// <summary>The label's categories that a search can pick: all but the recycle bin. The
        /// root, stored first, is item 0, which the search dialog takes for every card.</summary>
        public bool GetAllCategoryByLabel_ForSearch(Guid dbID, WCLabelID nLabelID, out List<Category> vCategory)
        {
            WSResult result = GetAllCategoryByLabel(dbID, nLabelID, out vCategory);
            vCategory.RemoveAll(c => WCSpecCategory.IsRecycle(c.CategoryID));
            return result.Success;
        }

        public WSResult IsCategoryNameExist(Guid dbID, string strName, int nLabelID, ref bool bExist)
        {
            List<Category> vCategory;
            WSResult result = ReadCategory(dbID, "LabelID = " + P(nLabelID) + " And CategoryName = " + P(strName), out vCategory);
            bExist = vCategory.Count > 0;
            return result;
        }

        private WSResult ReadCategory(Guid dbID, string strWhere, out List<Category> vCategory)
        {
            vCategory = new List<Category>();
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            try
            {
                foreach (string[] row in db.Rows("Select CategoryID, CategoryName, ParentID, LabelID, CreateTime, ModifyTime From Category Where " + strWhere + " Order By rowid"))
                    vCategory.Add(new Category(row[0], row[1])
                    {
                        ParentID = row[2],
                        LabelID = int.Parse(row[3]),
                        CreateTime = DateTime.Parse(row[4]).ToLocalTime(),
                        ModifyTime = DateTime.Parse(row[5]).ToLocalTime(),
                    });
                return new WSResult { Success = true };
            }
            catch (Exception e)
            {
                return DBObject.Fail(e);
            }
        }

        #endregion

        #region writes

        /// <summary>Writes a new card. A card whose ID the database already holds is replaced only
        /// as bReplaceExist allows, or bReplaceDeleted while it lies in the recycle bin.</summary>
        public WSResult AddCard(Guid dbID, WSCard aCard, bool bUpdateTime, bool bReplaceExist = true, bool bReplaceDeleted = true)
        {
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            if (string.IsNullOrEmpty(aCard.CardID))
                aCard.CreateID();
            object nDelete = db.Scalar("Select bDelete From Contact Where ContactID = " + P(aCard.CardID));
            if (nDelete != null && !(Convert.ToInt32(nDelete) == 1 ? bReplaceDeleted : bReplaceExist))
                return new WSResult { RetMsg = "Card " + aCard.CardID + " exists" };
            if (bUpdateTime)
                aCard.UpdateTime();
            return db.Run(() => WriteCard(db, aCard, 0));
        }

        /// <summary>Rewrites a stored card, keeping its place in or out of the recycle bin.</summary>
        public WSResult SetCard(Guid dbID, WSCard aCard, bool bUpdateTime)
        {
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            object nDelete = db.Scalar("Select bDelete From Contact Where ContactID = " + P(aCard.CardID));
            if (nDelete == null)
                return new WSResult { RetMsg = "Card " + aCard.CardID + " not found" };
            if (bUpdateTime)
                aCard.UpdateTime();
            return db.Run(() => WriteCard(db, aCard, Convert.ToInt32(nDelete)));
        }

        /// <summary>Stores the card with its full names, index letters and recognition records
        /// made anew (WSCard.PackExtraInfo).</summary>
        private static void WriteCard(DBObject db, WSCard aCard, int nDelete)
        {
            aCard.PackExtraInfo();
            string strID = P(aCard.CardID);
            db.Execute("Insert Into Contact (ContactID, LabelID, CategoryID, bDelete) Values (" + strID + ", " + P((int)aCard.LabelID) + ", "
                + P(CategoryString(aCard)) + ", " + nDelete + ") On Conflict (ContactID) Do Update Set LabelID = excluded.LabelID,"
                + " CategoryID = excluded.CategoryID, bDelete = excluded.bDelete");
            db.Execute("Delete From ContactField Where ContactID = " + strID);
            List<WCFieldID> vField = new List<WCFieldID>();
            aCard.GetAllFieldID(ref vField);
            foreach (WCFieldID nID in vField)
                WriteField(db, strID, aCard.GetField(nID), "Insert Or Replace");
        }

        /// <summary>Writes a field's value; an empty field loses its stored row.</summary>
        private static void WriteField(DBObject db, string strCardParam, WSField aField, string strInsert)
        {
            if (aField == null)
                return;
            if (aField.IsEmpty())
                db.Execute("Delete From ContactField Where ContactID = " + strCardParam + " And FieldID = " + P((int)aField.GetID()));
            else
                db.Execute(strInsert + " Into ContactField (ContactID, FieldID, Value) Values (" + strCardParam + ", " + P((int)aField.GetID()) + ", " + P(aField.ToDBString()) + ")");
        }

        private static string CategoryString(WSCard aCard)
        {
            List<string> vID = new List<string>();
            for (int i = 0; i < aCard.Category.Count; i++)
                if (!string.IsNullOrEmpty(aCard.Category[i].ID))
                    vID.Add(aCard.Category[i].ID);
            return string.Join(";", vID);
        }

        /// <summary>Moves the card to the recycle bin, or with bToRecycleBin false deletes it for good.</summary>
        public WSResult DeleteCard(Guid dbID, WSCard aCard, bool bToRecycleBin)
        {
            if (bToRecycleBin)
                return DeleteCardFromCategory(dbID, aCard);
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            string strID = P(aCard.CardID);
            return db.Run(() =>
            {
                db.Execute("Delete From ContactField Where ContactID = " + strID);
                db.Execute("Delete From Contact Where ContactID = " + strID);
            });
        }

        /// <summary>Moves the card to the recycle bin.</summary>
        public WSResult DeleteCardFromCategory(Guid dbID, WSCard aCard)
        {
            return DeleteCardFromCategory(dbID, aCard.CardID, (int)aCard.LabelID);
        }

        public WSResult DeleteCardFromCategory(Guid dbID, string strCardID, int nLabelID)
        {
            return SetDeleted(dbID, strCardID, nLabelID, 1);
        }

        public WSResult RestoreCard(Guid dbID, WSCard aCard)
        {
            return SetDeleted(dbID, aCard.CardID, (int)aCard.LabelID, 0);
        }

        private WSResult SetDeleted(Guid dbID, string strCardID, int nLabelID, int nDelete)
        {
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            int nChanged = 0;
            WSResult result = db.Run(() => nChanged = db.Execute("Update Contact Set bDelete = " + nDelete
                + " Where ContactID = " + P(strCardID) + " And LabelID = " + P(nLabelID)));
            if (result.Success && nChanged == 0)
                return new WSResult { RetMsg = "Card " + strCardID + " not found" };
            return result;
        }

        /// <summary>Stores the card's label and categories, which takes it out of the recycle bin,
        /// and stamps its modification time.</summary>
        public WSResult ModifyCardCategory(Guid dbID, WSCard aCard)
        {
            aCard.UpdateTime();
            return ModifyCardCategory(dbID, aCard, true);
        }

        public WSResult ModifyCardCategoryWithoutTime(Guid dbID, WSCard aCard)
        {
            return ModifyCardCategory(dbID, aCard, false);
        }

        private WSResult ModifyCardCategory(Guid dbID, WSCard aCard, bool bTime)
        {
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            string strID = P(aCard.CardID);
            return db.Run(() =>
            {
                db.Execute("Update Contact Set CategoryID = " + P(CategoryString(aCard)) + ", LabelID = " + P((int)aCard.LabelID)
                    + ", bDelete = 0 Where ContactID = " + strID);
                if (bTime)
                    WriteField(db, strID, aCard.GetField(WCFieldID.Mdy_Time), "Insert Or Replace");
            });
        }

        /// <summary>Writes the given fields of a stored card over the ones it has.</summary>
        public WSResult ModifyCardFields(Guid dbID, WCLabelID nLabelID, string strCardID, List<WSField> vField)
        {
            return WriteFields(dbID, nLabelID, strCardID, vField, "Insert Or Replace", false);
        }

        /// <summary>Adds fields the stored card does not have yet; one it has fails the whole call.</summary>
        public WSResult AddCardFields(Guid dbID, WCLabelID nLabelID, string strCardID, List<WSField> vField, bool bUpdateTime)
        {
            return WriteFields(dbID, nLabelID, strCardID, vField, "Insert", bUpdateTime);
        }

        private WSResult WriteFields(Guid dbID, WCLabelID nLabelID, string strCardID, List<WSField> vField, string strInsert, bool bUpdateTime)
        {
            DBObject db = GetDB(dbID);
            if (db == null)
                return NoDB(dbID);
            string strID = P(strCardID);
            if (db.Scalar("Select 1 From Contact Where ContactID = " + strID + " And LabelID = " + P((int)nLabelID)) == null)
                return new WSResult { RetMsg = "Card " + strCardID + " not found" };
            return db.Run(() =>
            {
                foreach (WSField aField in vField)
                    WriteField(db, strID, aField, strInsert);
                if (bUpdateTime)
                {
                    WSField aTime = new WSField(WCFieldID.Mdy_Time);
                    aTime.SetValue(DateTime.Now);
                    WriteField(db, strID, aTime, "Insert Or Replace");
                }
            });
        }

        #endregion
    }
}
