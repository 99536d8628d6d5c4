// Stand-in for the contact manager SDK's entry point (Act.Framework.ActFramework). A database is a
// SQLite file of the stand-in's own; the first user who logs on to a new (empty) file becomes its
// user, with his own record, and any other user name or password is refused as the SDK refuses it.
using System;
using System.Collections.Generic;
using System.IO;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Notes;
using Act.Framework.SupplementalFiles;
using Microsoft.Data.Sqlite;

namespace Act.Framework
{
    public class ActFramework
    {
        private ActStore store;

        public ContactManager Contacts { get; }
        public NoteManager Notes { get; }
        public GroupManager Groups { get; }
        public SupplementalFileManager SupplementalFileManager { get; }

        public ActFramework()
        {
            Contacts = new ContactManager(this);
            Notes = new NoteManager(this);
            Groups = new GroupManager(this);
            SupplementalFileManager = new SupplementalFileManager(this);
        }

        public bool IsLoggedOn
        {
            get { return store != null; }
        }

        internal ActStore Store
        {
            get { return store ?? throw new InvalidOperationException("Not logged on to a database."); }
        }

        public void LogOn(string databaseFile, string userName, string password)
        {
            if (IsLoggedOn)
                throw new InvalidOperationException("Already logged on to a database.");
            ActStore opened = new ActStore(databaseFile);
            try
            {
                List<object[]> users = opened.Query("SELECT Name, Password FROM DbUser");
                if (users.Count == 0)
                {
                    opened.Execute("INSERT INTO DbUser (Name, Password) VALUES ($p0, $p1)", userName, password ?? "");
                    Contact record = new Contact(Contacts, Guid.NewGuid(), ContactType.User, DateTime.Now);
                    record.Values["TBL_CONTACT.FIRSTNAME"] = userName;
                    store = opened;
                    record.Update();
                    return;
                }
                if (!users.Exists(u => string.Equals((string)u[0], userName, StringComparison.OrdinalIgnoreCase) && (string)u[1] == (password ?? "")))
                    throw new UnauthorizedAccessException("Log on information is incorrect.");
                store = opened;
            }
            catch
            {
                store = null;
                opened.Dispose();
                throw;
            }
        }

        public void LogOff()
        {
            if (store != null)
                store.Dispose();
            store = null;
        }
    }

    /// <summary>The stand-in's database file and the folder beside it that holds the attachments.</summary>
    internal sealed class ActStore : IDisposable
    {
        private readonly SqliteConnection connection;
        public string AttachmentFolder { get; }

        public ActStore(string file)
        {
            // The connectors name the database with a Windows path; elsewhere its backslashes separate folders too.
            file = file.Replace('\\', Path.DirectorySeparatorChar);
            SQLitePCL.Batteries_V2.Init();
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
            connection.Open();
            AttachmentFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetFileNameWithoutExtension(file) + "-Attachments");
            Execute("CREATE TABLE IF NOT EXISTS DbUser (Name TEXT PRIMARY KEY, Password TEXT NOT NULL);" +
                    "CREATE TABLE IF NOT EXISTS Contact (ID TEXT PRIMARY KEY, ContactType INTEGER NOT NULL, EditDate TEXT NOT NULL);" +
                    "CREATE TABLE IF NOT EXISTS ContactField (ContactID TEXT NOT NULL, Field TEXT NOT NULL, Value TEXT, PRIMARY KEY (ContactID, Field));" +
                    "CREATE TABLE IF NOT EXISTS Note (ID TEXT PRIMARY KEY, NoteType INTEGER NOT NULL, NoteDate TEXT NOT NULL, IsPrivate INTEGER NOT NULL, NoteText TEXT, AttachmentFile TEXT, AttachmentName TEXT);" +
                    "CREATE TABLE IF NOT EXISTS NoteContact (NoteID TEXT NOT NULL, ContactID TEXT NOT NULL, PRIMARY KEY (NoteID, ContactID));" +
                    "CREATE TABLE IF NOT EXISTS ContactGroup (ID TEXT PRIMARY KEY, Name TEXT);" +
                    "CREATE TABLE IF NOT EXISTS GroupContact (GroupID TEXT NOT NULL, ContactID TEXT NOT NULL, PRIMARY KEY (GroupID, ContactID));");
        }

        private SqliteCommand Command(string sql, object[] args)
        {
            SqliteCommand cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("$p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        public void Execute(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
                cmd.ExecuteNonQuery();
        }

        public List<object[]> Query(string sql, params object[] args)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand cmd = Command(sql, args))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    for (int i = 0; i < row.Length; i++)
                        if (row[i] is DBNull) row[i] = null;
                    rows.Add(row);
                }
            }
            return rows;
        }

        public static string Date(DateTime value)
        {
            return value.ToString("o");
        }

        public static DateTime Date(object value)
        {
            return DateTime.Parse((string)value, null, System.Globalization.DateTimeStyles.RoundtripKind);
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
