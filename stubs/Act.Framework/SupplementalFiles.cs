// Stand-in for the contact manager SDK's supplemental files (Act.Framework.SupplementalFiles): an
// attachment is a copy of a file in the folder beside the database, one sub-folder per attachment.
using System;
using System.IO;

namespace Act.Framework.SupplementalFiles
{
    public enum AttachmentMate
    {
        Note
    }

    public class Attachment
    {
        private readonly string folder;

        internal Attachment(string folder, string storedName)
        {
            this.folder = folder;
            StoredName = storedName;
        }

        internal string StoredName { get; }

        public string DisplayName { get; set; }

        /// <summary>The full path of the stored copy, in the Windows form that the connectors take apart.</summary>
        public string FileName
        {
            get { return Path.Combine(folder, StoredName).Replace('/', '\\'); }
        }

        public string FileExtension
        {
            get { return Path.GetExtension(StoredName); }
        }

        internal void Remove()
        {
            string dir = Path.Combine(folder, Path.GetDirectoryName(StoredName));
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }
    }

    public class SupplementalFileManager
    {
        private readonly ActFramework framework;

        internal SupplementalFileManager(ActFramework framework)
        {
            this.framework = framework;
        }

        /// <summary>Copies the file into the database's attachment folder; the connectors pass "0" and false for the last two arguments.</summary>
        public Attachment CreateAttachment(AttachmentMate mate, string path, string version, bool isShortcut)
        {
            string storedName = Guid.NewGuid().ToString("N") + "/" + Path.GetFileName(path);
            string target = Path.Combine(framework.Store.AttachmentFolder, storedName);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(path, target);
            return new Attachment(framework.Store.AttachmentFolder, storedName) { DisplayName = Path.GetFileName(path) };
        }
    }
}
