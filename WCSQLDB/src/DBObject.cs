using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace WCSQLDB
{
    /// <summary>
    /// One open database file: its connection, password and running transaction. Every use
    /// locks the object, so background queries and the UI thread take turns.
    /// </summary>
    public class DBObject
    {
        public bool bReadOnly;
        public DBCategory category;

        internal readonly SqliteConnection Connection;
        internal readonly string FilePath;
        internal string Password;
        internal SqliteTransaction Transaction;
        internal int TransactionDepth;

        internal DBObject(SqliteConnection conn, string strFile, string strPassword, bool bReadOnlyFile)
        {
            Connection = conn;
            FilePath = strFile;
            Password = strPassword;
            bReadOnly = bReadOnlyFile;
            category = new DBCategory(this);
        }

        internal bool IsOpen
        {
            get { return Connection.State == System.Data.ConnectionState.Open; }
        }

        internal SqliteCommand Command(string strSQL)
        {
            SqliteCommand cmd = Connection.CreateCommand();
            cmd.CommandText = strSQL;
            cmd.Transaction = Transaction;
            QueryCondiction.Bind(cmd);
            return cmd;
        }

        internal int Execute(string strSQL)
        {
            lock (this)
                using (SqliteCommand cmd = Command(strSQL))
                    return cmd.ExecuteNonQuery();
        }

        internal object Scalar(string strSQL)
        {
            lock (this)
                using (SqliteCommand cmd = Command(strSQL))
                    return cmd.ExecuteScalar();
        }

        /// <summary>The first column of every row.</summary>
        internal List<string> Column(string strSQL)
        {
            List<string> vValue = new List<string>();
            lock (this)
                using (SqliteCommand cmd = Command(strSQL))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        vValue.Add(reader.IsDBNull(0) ? null : reader.GetValue(0).ToString());
            return vValue;
        }

        internal List<string[]> Rows(string strSQL)
        {
            List<string[]> vRow = new List<string[]>();
            lock (this)
                using (SqliteCommand cmd = Command(strSQL))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        string[] row = new string[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i).ToString();
                        vRow.Add(row);
                    }
            return vRow;
        }

        /// <summary>Runs the work inside a transaction, joining one that is already running.</summary>
        internal WSResult Run(Action work)
        {
            lock (this)
            {
                Begin();
                try
                {
                    work();
                    End(true);
                    return new WSResult { Success = true };
                }
                catch (Exception e)
                {
                    End(false);
                    return Fail(e);
                }
            }
        }

        internal void Begin()
        {
            lock (this)
                if (TransactionDepth++ == 0)
                    Transaction = Connection.BeginTransaction();
        }

        internal void End(bool bCommit)
        {
            lock (this)
            {
                if (TransactionDepth == 0 || --TransactionDepth > 0)
                    return;
                if (bCommit)
                    Transaction.Commit();
                else
                    Transaction.Rollback();
                Transaction.Dispose();
                Transaction = null;
            }
        }

        internal static WSResult Fail(Exception e)
        {
            SqliteException se = e as SqliteException;
            return new WSResult { Success = false, RetCode = se != null ? se.SqliteErrorCode : -1, RetMsg = e.Message };
        }
    }

    /// <summary>Category table writes of one database.</summary>
    public class DBCategory
    {
        private readonly DBObject m_DB;

        internal DBCategory(DBObject db)
        {
            m_DB = db;
        }

        internal WSResult AddCategory(Category c)
        {
            return m_DB.Run(() => m_DB.Execute("Insert Into Category (CategoryID, CategoryName, ParentID, LabelID, CreateTime, ModifyTime) Values ("
                + QueryCondiction.Param(c.CategoryID) + ", " + QueryCondiction.Param(c.CategoryName ?? "") + ", "
                + QueryCondiction.Param(c.ParentID ?? "") + ", " + QueryCondiction.Param(c.LabelID) + ", "
                + QueryCondiction.Param(c.CreateTime.ToUniversalTime().ToString("s")) + ", " + QueryCondiction.Param(c.ModifyTime.ToUniversalTime().ToString("s")) + ")"));
        }

        internal WSResult SetCategoryName(string strID, string strName)
        {
            return m_DB.Run(() => m_DB.Execute("Update Category Set CategoryName = " + QueryCondiction.Param(strName)
                + ", ModifyTime = " + QueryCondiction.Param(DateTime.UtcNow.ToString("s")) + " Where CategoryID = " + QueryCondiction.Param(strID)));
        }

        /// <summary>Deletes the category with all its sub-categories; with bRemoveFromCard the cards
        /// lose them too.</summary>
        public WSResult DeleteCategory(string strID, bool bRemoveFromCard)
        {
            return m_DB.Run(() =>
            {
                foreach (string strChild in m_DB.Column("Select CategoryID From Category Where ParentID = " + QueryCondiction.Param(strID)))
                    if (!DeleteCategory(strChild, bRemoveFromCard).Success)
                        throw new InvalidOperationException("Delete category " + strChild + " failed");
                m_DB.Execute("Delete From Category Where CategoryID = " + QueryCondiction.Param(strID));
                if (bRemoveFromCard)
                    m_DB.Execute("Update Contact Set CategoryID = Trim(Replace(';' || CategoryID || ';', " + QueryCondiction.Param(";" + strID + ";")
                        + ", ';'), ';') Where ';' || CategoryID || ';' Like " + QueryCondiction.Param("%;" + strID + ";%"));
            });
        }
    }
}
