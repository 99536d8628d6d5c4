/*
 * Stand-in for the Dropbox file service, an outside service that is not rebuilt. The account's
 * files are those of one folder on this machine: the DROPBOX_LOCAL_STORE environment variable or
 * else LocalApplicationData\DropboxLocalStore.
 */
using System;
using System.IO;
using System.Linq;

namespace Dropbox
{
    public class DropboxFolder
    {
        private readonly string folder;

        public DropboxFolder()
        {
            folder = Environment.GetEnvironmentVariable("DROPBOX_LOCAL_STORE");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DropboxLocalStore");
            Directory.CreateDirectory(folder);
        }

        /// <summary>The names of the files in the account.</summary>
        public string[] ListFiles()
        {
            return Directory.GetFiles(folder).Select(Path.GetFileName).ToArray();
        }

        /// <summary>Copies the named file to strLocalFile.</summary>
        public void Download(string name, string strLocalFile)
        {
            File.Copy(Path.Combine(folder, name), strLocalFile, true);
        }
    }
}
