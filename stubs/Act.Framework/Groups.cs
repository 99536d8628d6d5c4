// Stand-in for the contact manager SDK's groups (Act.Framework.Groups): named groups with static
// member contacts.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Groups
{
    public class Group : MutableEntity
    {
        private readonly GroupManager manager;
        internal readonly HashSet<Guid> Members;
        internal bool ReplaceMembers;

        internal Group(GroupManager manager, Guid id, string name, IEnumerable<Guid> members)
        {
            this.manager = manager;
            ID = id;
            Name = name;
            Members = new HashSet<Guid>(members);
        }

        internal Guid ID { get; }
        public string Name { get; set; }

        public void AppendStaticContacts(ContactList contacts)
        {
            Members.UnionWith(contacts.Items.Select(c => c.ID));
        }

        public void SetStaticContacts(ContactList contacts)
        {
            Members.Clear();
            ReplaceMembers = true;
            AppendStaticContacts(contacts);
        }

        public override void Update()
        {
            manager.Save(this);
        }
    }

    public class GroupList
    {
        private readonly List<Group> items;

        internal GroupList(List<Group> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Group this[int index]
        {
            get { return items[index]; }
        }
    }

    public class GroupManager
    {
        private readonly ActFramework framework;

        internal GroupManager(ActFramework framework)
        {
            this.framework = framework;
        }

        public Group CreateGroup()
        {
            return new Group(this, Guid.NewGuid(), "", new Guid[0]);
        }

        public GroupList GetGroups(SortCriteria[] sortCriteria)
        {
            return Load(sortCriteria, "SELECT ID, Name FROM ContactGroup");
        }

        public GroupList GetGroupsByStaticContact(Contact contact, SortCriteria[] sortCriteria)
        {
            return Load(sortCriteria, "SELECT g.ID, g.Name FROM ContactGroup g JOIN GroupContact c ON c.GroupID = g.ID WHERE c.ContactID = $p0", contact.ID.ToString());
        }

        internal void Save(Group group)
        {
            ActStore store = framework.Store;
            string id = group.ID.ToString();
            store.Execute("INSERT OR REPLACE INTO ContactGroup (ID, Name) VALUES ($p0, $p1)", id, group.Name);
            if (group.ReplaceMembers)
                store.Execute("DELETE FROM GroupContact WHERE GroupID = $p0", id);
            foreach (Guid member in group.Members)
                store.Execute("INSERT OR IGNORE INTO GroupContact (GroupID, ContactID) VALUES ($p0, $p1)", id, member.ToString());
            group.ReplaceMembers = false;
        }

        /// <summary>Groups have only a name to sort by, so each criterion orders them by name in its direction.</summary>
        private GroupList Load(SortCriteria[] sortCriteria, string sql, params object[] args)
        {
            ActStore store = framework.Store;
            List<Group> groups = store.Query(sql, args).Select(r => new Group(this, new Guid((string)r[0]), (string)r[1],
                store.Query("SELECT ContactID FROM GroupContact WHERE GroupID = $p0", r[0]).Select(m => new Guid((string)m[0])))).ToList();
            if (sortCriteria != null && sortCriteria.Length > 0)
                groups = (sortCriteria[0].Direction == ListSortDirection.Ascending
                    ? groups.OrderBy(g => g.Name) : groups.OrderByDescending(g => g.Name)).ToList();
            return new GroupList(groups);
        }
    }
}
