// Stand-in for the contact manager SDK's notes (Act.Framework.Notes): notes with their RTF text,
// type, date and one attachment, linked to contacts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.SupplementalFiles;
using Act.Shared.Collections;

namespace Act.Framework.Notes
{
    public enum SystemNoteType
    {
        Note,
        General,
        History,
        UserGenerated,
        SalesActivity
    }

    public class NoteType
    {
        public NoteType(SystemNoteType systemType)
        {
            SystemType = systemType;
        }

        public SystemNoteType SystemType { get; }
    }

    public class Note : MutableEntity
    {
        private readonly NoteManager manager;

        internal Note(NoteManager manager, Guid id, SystemNoteType type, DateTime date, bool isPrivate, string text, Guid[] contacts)
        {
            this.manager = manager;
            ID = id;
            Type = type;
            Date = date;
            IsPrivate = isPrivate;
            NoteText = text;
            Contacts = contacts;
        }

        internal Guid ID { get; }
        internal SystemNoteType Type { get; }
        internal DateTime Date { get; }
        internal bool IsPrivate { get; }
        internal Guid[] Contacts { get; }

        public string NoteText { get; }
        public Attachment Attachment { get; set; }

        public bool HasAttachment
        {
            get { return Attachment != null; }
        }

        public override void Update()
        {
            manager.Save(this);
        }
    }

    public class NoteList
    {
        private readonly List<Note> items;

        internal NoteList(List<Note> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Note this[int index]
        {
            get { return items[index]; }
        }
    }

    public class NoteManager
    {
        private readonly ActFramework framework;

        internal NoteManager(ActFramework framework)
        {
            this.framework = framework;
        }

        public Note CreateNote(NoteType type, string text, DateTime date, bool isPrivate, params Contact[] contacts)
        {
            return new Note(this, Guid.NewGuid(), type.SystemType, date, isPrivate, text, contacts.Select(c => c.ID).ToArray());
        }

        /// <summary>The notes of the given contacts, oldest first (the stand-in sorts by date only).</summary>
        public NoteList GetNotes(SortCriteria[] sortCriteria, params Contact[] contacts)
        {
            ActStore store = framework.Store;
            Dictionary<Guid, Note> notes = new Dictionary<Guid, Note>();
            foreach (Contact contact in contacts)
            {
                foreach (object[] row in store.Query("SELECT n.ID, n.NoteType, n.NoteDate, n.IsPrivate, n.NoteText, n.AttachmentFile, n.AttachmentName FROM Note n JOIN NoteContact c ON c.NoteID = n.ID WHERE c.ContactID = $p0", contact.ID.ToString()))
                {
                    Guid id = new Guid((string)row[0]);
                    if (notes.ContainsKey(id))
                        continue;
                    Guid[] linked = store.Query("SELECT ContactID FROM NoteContact WHERE NoteID = $p0", (string)row[0]).Select(r => new Guid((string)r[0])).ToArray();
                    Note note = new Note(this, id, (SystemNoteType)Convert.ToInt32(row[1]), ActStore.Date(row[2]), Convert.ToInt32(row[3]) != 0, (string)row[4], linked);
                    if (row[5] != null)
                        note.Attachment = new Attachment(store.AttachmentFolder, (string)row[5]) { DisplayName = (string)row[6] };
                    notes.Add(id, note);
                }
            }
            return new NoteList(notes.Values.OrderBy(n => n.Date).ToList());
        }

        public void DeleteNote(Note note)
        {
            Delete(note.ID.ToString());
        }

        internal void Delete(string id)
        {
            ActStore store = framework.Store;
            foreach (object[] row in store.Query("SELECT AttachmentFile FROM Note WHERE ID = $p0 AND AttachmentFile IS NOT NULL", id))
                new Attachment(store.AttachmentFolder, (string)row[0]).Remove();
            store.Execute("DELETE FROM NoteContact WHERE NoteID = $p0", id);
            store.Execute("DELETE FROM Note WHERE ID = $p0", id);
        }

        internal void Save(Note note)
        {
            ActStore store = framework.Store;
            string id = note.ID.ToString();
            store.Execute("INSERT OR REPLACE INTO Note (ID, NoteType, NoteDate, IsPrivate, NoteText, AttachmentFile, AttachmentName) VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6)",
                id, (int)note.Type, ActStore.Date(note.Date), note.IsPrivate ? 1 : 0, note.NoteText, note.Attachment?.StoredName, note.Attachment?.DisplayName);
            foreach (Guid contact in note.Contacts)
                store.Execute("INSERT OR IGNORE INTO NoteContact (NoteID, ContactID) VALUES ($p0, $p1)", id, contact.ToString());
        }
    }
}
