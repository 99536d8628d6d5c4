using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using MiriVio;

namespace WSBSystem
{
    /// <summary>
    /// One category of an old (version 6) .wcf card file.
    /// </summary>
    public class WMCategory
    {
        public long CategoryID;
        public long ixParentID;
        public string Name = "";
        public List<long> vChildRecord = new List<long>();
    }

    /// <summary>
    /// The raw information record of a .wcf file.
    /// </summary>
    public class WMCategoryInfo
    {
        public byte[] Data;
    }

    /// <summary>
    /// A user-defined field of a .wcf file.
    /// </summary>
    public class WMUserDef
    {
        public string Name = "";
    }

    /// <summary>
    /// Where a category of the .wcf file goes in the open project.
    /// </summary>
    public class WCV6CategoryMap
    {
        public WMCategory V6CategoryInfo;
        public string szGuid;
        public string szName;
    }

    /// <summary>
    /// The fields of a .wcf card that the card database has no field for.
    /// </summary>
    public class ExtraField
    {
        public enum GenderType { GT_Unknown, GT_MALE, GT_FEMALE }
        public enum BloodType { BT_Unknown, BT_A, BT_B, BT_AB, BT_O }
        public enum AntronomyType { AT_Unknown, AT_Aquarius, AT_Pisces, AT_Aries, AT_Taurus, AT_Gemini, AT_Cancer, AT_Leo, AT_Virgo, AT_Libra, AT_Scorpio, AT_Sagittarius, AT_Capricorn }
        public enum EduBgType { EB_Unknown, EB_JuniorHigh, EB_Bachelor, EB_Doctor, EB_Graduated, EB_LowGrade, EB_Master, EB_Professional }

        public string Other;
        public string Spouse;
        public string Child;
        public GenderType Gender;
        public BloodType Blood;
        public AntronomyType Antronomy;
        public EduBgType EduBg = (EduBgType)(-1);
    }

    /// <summary>
    /// Reads old (version 6) .wcf card files through the native reader ppWCDB.dll. A record
    /// comes back as lines "name=value": a card field's number, or one of the ExtraField names.
    /// </summary>
    public class ppWCDB
    {
        private const string DLL = "ppWCDB.dll";
        private const int BUFFER_SIZE = 65536;
        private int m_nUserDefDB;
        private long m_lUserDefTable;

        [DllImport(DLL, CharSet = CharSet.Unicode)] private static extern int ppWCDB_Open(string strFile);
        [DllImport(DLL)] private static extern void ppWCDB_Close(int db);
        [DllImport(DLL, CharSet = CharSet.Unicode)] private static extern long ppWCDB_GetTableID(int db, string strName);
        [DllImport(DLL)] private static extern long ppWCDB_GetRecordCount(int db, long table);
        [DllImport(DLL)] private static extern int ppWCDB_GetRecordIDs(int db, long table, ref long count, [Out] long[] ids);
        [DllImport(DLL)] private static extern int ppWCDB_GetRawData(int db, long table, long uuid, [Out] byte[] data, int size);
        [DllImport(DLL, CharSet = CharSet.Unicode)] private static extern int ppWCDB_GetEncryptionKey(int db, long table, StringBuilder key, int size);
        [DllImport(DLL)] private static extern int ppWCDB_GetUserDefineCount(int db, long table, ref int count);
        [DllImport(DLL, CharSet = CharSet.Unicode)] private static extern int ppWCDB_GetUserDefine(int db, long table, int index, StringBuilder name, int size);
        [DllImport(DLL, CharSet = CharSet.Unicode)] private static extern int ppWCDB_GetCategory(int db, long table, long uuid, ref long id, ref long parent, StringBuilder name, int nameSize, [Out] long[] children, ref int childCount);
        [DllImport(DLL, CharSet = CharSet.Unicode)] private static extern int ppWCDB_GetRecord(int db, long table, long uuid, StringBuilder text, int size);

        /// <returns>the file's handle, or 0 when it can't be read</returns>
        public int OpenWCF(string strFile)
        {
            return ppWCDB_Open(strFile);
        }

        public void CloseWCF(int db)
        {
            ppWCDB_Close(db);
        }

        public long GetTableIDByName(int db, string strName)
        {
            return ppWCDB_GetTableID(db, strName);
        }

        public long GetNumberOfRecords(int db, long table)
        {
            return ppWCDB_GetRecordCount(db, table);
        }

        public bool GetRecUuidList(int db, long table, ref long count, ref long[] ids)
        {
            return ppWCDB_GetRecordIDs(db, table, ref count, ids) != 0;
        }

        public int GetRawDataSize(int db, long table, long uuid)
        {
            return ppWCDB_GetRawData(db, table, uuid, null, 0);
        }

        public void GetRawData(int db, long table, long uuid, ref WMCategoryInfo info)
        {
            info.Data = new byte[GetRawDataSize(db, table, uuid)];
            ppWCDB_GetRawData(db, table, uuid, info.Data, info.Data.Length);
        }

        public bool GetEncryptionInfo(int db, long table, StringBuilder key)
        {
            return ppWCDB_GetEncryptionKey(db, table, key, key.Capacity) != 0;
        }

        public bool GetUserDefineInfoCount(int db, long table, ref int count)
        {
            m_nUserDefDB = db;
            m_lUserDefTable = table;
            return ppWCDB_GetUserDefineCount(db, table, ref count) != 0;
        }

        /// <summary>
        /// The user-defined fields of the table last counted by GetUserDefineInfoCount.
        /// </summary>
        public void GetOneUserDefine(int index, ref WMUserDef userDef)
        {
            StringBuilder name = new StringBuilder(256);
            if (ppWCDB_GetUserDefine(m_nUserDefDB, m_lUserDefTable, index, name, name.Capacity) != 0)
                userDef.Name = name.ToString();
        }

        public bool GetOneCategory(int db, long table, long uuid, out WMCategory category)
        {
            category = new WMCategory();
            StringBuilder name = new StringBuilder(256);
            long[] children = new long[BUFFER_SIZE];
            int childCount = children.Length;
            if (ppWCDB_GetCategory(db, table, uuid, ref category.CategoryID, ref category.ixParentID, name, name.Capacity, children, ref childCount) == 0)
                return false;
            category.Name = name.ToString();
            for (int i = 0; i < childCount; i++)
                category.vChildRecord.Add(children[i]);
            return true;
        }

        public bool GetOneRecord(int db, long table, long uuid, List<WMUserDef> userDefs, out WSCard card, out ExtraField extra)
        {
            card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            extra = new ExtraField();
            StringBuilder text = new StringBuilder(BUFFER_SIZE);
            if (ppWCDB_GetRecord(db, table, uuid, text, text.Capacity) == 0)
                return false;
            foreach (string line in text.ToString().Split('\n'))
            {
                int pos = line.IndexOf('=');
                if (pos <= 0)
                    continue;
                string name = line.Substring(0, pos);
                string value = line.Substring(pos + 1);
                int fid;
                if (int.TryParse(name, out fid))
                    card.SetFieldString((WCFieldID)fid, value);
                else
                    SetExtra(extra, name, value);
            }
            return true;
        }

        private static void SetExtra(ExtraField extra, string name, string value)
        {
            switch (name)
            {
                case "Other": extra.Other = value; break;
                case "Spouse": extra.Spouse = value; break;
                case "Child": extra.Child = value; break;
                case "Gender": System.Enum.TryParse(value, out extra.Gender); break;
                case "Blood": System.Enum.TryParse(value, out extra.Blood); break;
                case "Antronomy": System.Enum.TryParse(value, out extra.Antronomy); break;
                case "EduBg": System.Enum.TryParse(value, out extra.EduBg); break;
            }
        }
    }
}
