/*
 * Part of the stand-in for the old Google Data client, which no registry serves and whose servers are
 * retired. LocalStore plays the server on this machine for one account. It keeps the feeds as JSON files
 * under one folder, the GDATA_LOCAL_STORE environment variable or else
 * LocalApplicationData\GDataLocalStore: contacts.json (deleted contacts stay as marked entries, as the
 * feed shows them to a query that asks for deleted ones), groups.json and photos.json (albums and
 * photos with their bytes). Every request reads and writes copies, so a client's edits reach the store
 * only when it sends them. Sign-in is not rebuilt: the first name and password that sign in become the
 * store's account (account.txt), and any other pair is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using Google.GData.Contacts;
using Google.GData.Photos;
using Newtonsoft.Json;

namespace Google.GData.Client
{
    internal static class LocalStore
    {
        private const int DefaultPageSize = 25;
        private static readonly object gate = new object();
        private static readonly JsonSerializerSettings json = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GDATA_LOCAL_STORE");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GDataLocalStore");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        internal static string SignIn(string user, string password)
        {
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                throw new AuthenticationException("A user name and a password are needed.");
            }
            string file = Path.Combine(Folder, "account.txt");
            if (!File.Exists(file))
            {
                File.WriteAllLines(file, new[] { user, password });
            }
            else if (!File.ReadAllLines(file).SequenceEqual(new[] { user, password }))
            {
                throw new AuthenticationException("Wrong user name or password.");
            }
            return Guid.NewGuid().ToString("N");
        }

        internal static AtomEntry Insert(Uri feedUri, AtomEntry entry)
        {
            lock (gate)
            {
                string feed = FeedOf(feedUri);
                List<AtomEntry> entries = Load(feed);
                AtomEntry stored = Copy(entry);
                string id = Guid.NewGuid().ToString("N").Substring(0, 16);
                string address = feedUri.GetLeftPart(UriPartial.Path).TrimEnd('/');
                if (stored is PicasaEntry photo)
                {
                    if (address.Contains("/albumid/"))
                    {
                        photo.AlbumId = IdOf(address);
                        address += "/photoid/" + id;
                        photo.MediaUri = new AtomUri(address.Replace("/data/feed/", "/data/media/"));
                        var content = new MediaContent();
                        content.Attributes["url"] = photo.MediaUri.Content;
                        photo.Media.Contents.Add(content);
                        photo.Exif.ImageUniqueID.Value = Hash(photo.Data);
                    }
                    else
                    {
                        address += "/albumid/" + id;
                    }
                    photo.Id = id;
                    photo.EditUri = photo.AlternateUri = new AtomUri(address.Replace("/data/feed/", "/data/entry/"));
                }
                else
                {
                    stored.Id = address + "/" + id;
                    stored.EditUri = stored.AlternateUri = new AtomUri(stored.Id);
                    if (stored is ContactEntry contact)
                    {
                        contact.PhotoUri = new Uri("https://www.google.com/m8/feeds/photos/media/default/" + id);
                    }
                }
                Stamp(stored);
                entries.Add(stored);
                Save(feed, entries);
                return Copy(stored);
            }
        }

        internal static AtomEntry Get(Uri uri)
        {
            lock (gate)
            {
                return Copy(Find(Load(FeedOf(uri)), uri));
            }
        }

        internal static AtomEntry Update(AtomEntry entry)
        {
            lock (gate)
            {
                Uri uri = new Uri(entry.EditUri.Content);
                string feed = FeedOf(uri);
                List<AtomEntry> entries = Load(feed);
                int index = entries.IndexOf(Find(entries, uri));
                AtomEntry stored = Copy(entry);
                Stamp(stored);
                entries[index] = stored;
                Save(feed, entries);
                return Copy(stored);
            }
        }

        /// <summary>Deletes the entry at the address; a contact stays as a deleted entry, a contact's photo address deletes the photo.</summary>
        internal static void Delete(Uri uri)
        {
            if (IsContactPhoto(uri))
            {
                SetMedia(uri, null);
                return;
            }
            lock (gate)
            {
                string feed = FeedOf(uri);
                List<AtomEntry> entries = Load(feed);
                AtomEntry stored = Find(entries, uri);
                if (stored is ContactEntry contact)
                {
                    contact.Deleted = true;
                    Stamp(contact);
                }
                else
                {
                    entries.Remove(stored);
                    if (stored is PicasaEntry album && album.AlbumId == null)
                    {
                        entries.RemoveAll(e => ((PicasaEntry)e).AlbumId == album.Id);
                    }
                }
                Save(feed, entries);
            }
        }

        /// <summary>The entries that the query asks for, one page of them, and how many there are in all.</summary>
        internal static List<AtomEntry> Query(FeedQuery query, out int total)
        {
            lock (gate)
            {
                string feed = FeedOf(query.Uri);
                IEnumerable<AtomEntry> found = Load(feed);
                string path = query.Uri.AbsolutePath;
                if (feed == "contacts" && !(query is ContactsQuery contactsQuery && contactsQuery.ShowDeleted))
                {
                    found = found.Where(e => !((ContactEntry)e).Deleted);
                }
                if (feed == "photos")
                {
                    var photos = found.Cast<PicasaEntry>();
                    if (query.Uri.Query.Contains("kind=photo"))
                        found = photos.Where(p => p.AlbumId != null);
                    else if (path.Contains("/photoid/"))
                        found = photos.Where(p => p.Id == IdOf(path));
                    else if (path.Contains("/albumid/"))
                        found = photos.Where(p => p.AlbumId == IdOf(path));
                    else
                        found = photos.Where(p => p.AlbumId == null);
                }
                if (query.StartDate > DateTime.MinValue)
                {
                    found = found.Where(e => e.Updated >= query.StartDate);
                }
                List<AtomEntry> all = found.ToList();
                total = all.Count;
                return all.Skip(Math.Max(query.StartIndex - 1, 0))
                          .Take(query.NumberToRetrieve > 0 ? query.NumberToRetrieve : DefaultPageSize)
                          .Select(Copy).ToList();
            }
        }

        internal static List<PicasaEntry> Photos(string albumId)
        {
            lock (gate)
            {
                return Load("photos").Cast<PicasaEntry>().Where(p => p.AlbumId == albumId).ToList();
            }
        }

        internal static byte[] GetMedia(Uri uri)
        {
            lock (gate)
            {
                AtomEntry stored = Find(Load(FeedOf(uri)), uri);
                byte[] data = stored is ContactEntry contact ? contact.Photo : ((PicasaEntry)stored).Data;
                return data ?? throw NotFound(uri);
            }
        }

        internal static void SetMedia(Uri uri, byte[] data)
        {
            lock (gate)
            {
                string feed = FeedOf(uri);
                List<AtomEntry> entries = Load(feed);
                AtomEntry stored = Find(entries, uri);
                if (stored is ContactEntry contact)
                {
                    contact.Photo = data;
                    contact.PhotoEtag = data == null ? null : Hash(data);
                }
                else
                {
                    var photo = (PicasaEntry)stored;
                    photo.Data = data;
                    photo.Exif.ImageUniqueID.Value = Hash(data);
                }
                Stamp(stored);
                Save(feed, entries);
            }
        }

        private static bool IsContactPhoto(Uri uri) => uri.AbsolutePath.Contains("/m8/feeds/photos/");

        private static string FeedOf(Uri uri)
        {
            string path = uri.AbsolutePath;
            if (uri.Host.StartsWith("picasaweb.")) return "photos";
            if (path.Contains("/m8/feeds/contacts/") || IsContactPhoto(uri)) return "contacts";
            if (path.Contains("/m8/feeds/groups/")) return "groups";
            throw NotFound(uri);
        }

        private static string IdOf(string address)
        {
            address = address.Split('?')[0].TrimEnd('/');
            return address.Substring(address.LastIndexOf('/') + 1);
        }

        private static AtomEntry Find(List<AtomEntry> entries, Uri uri)
        {
            string id = IdOf(uri.AbsolutePath);
            AtomEntry found = entries.FirstOrDefault(e => IdOf(e.EditUri.Content) == id);
            if (found == null || (found is ContactEntry contact && contact.Deleted))
            {
                throw NotFound(uri);
            }
            return found;
        }

        /// <summary>Marks a sent entry as changed now; group memberships are answered as not deleted.</summary>
        private static void Stamp(AtomEntry entry)
        {
            entry.Updated = DateTime.UtcNow;
            entry.Etag = "\"" + Guid.NewGuid().ToString("N") + "\"";
            if (entry is ContactEntry contact)
            {
                foreach (GroupMembership membership in contact.GroupMembership)
                    membership.Deleted = membership.Deleted ?? "false";
            }
        }

        private static string Hash(byte[] data)
        {
            if (data == null) return null;
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
            }
        }

        private static GDataRequestException NotFound(Uri uri)
        {
            return new GDataRequestException("Execution of request failed: " + uri,
                new WebException("The remote server returned an error: (404) Not Found."), null);
        }

        private static T Copy<T>(T entry) where T : AtomEntry
        {
            return (T)JsonConvert.DeserializeObject<AtomEntry>(JsonConvert.SerializeObject(entry, typeof(AtomEntry), json), json);
        }

        private static List<AtomEntry> Load(string feed)
        {
            string file = Path.Combine(Folder, feed + ".json");
            return File.Exists(file)
                ? JsonConvert.DeserializeObject<List<AtomEntry>>(File.ReadAllText(file), json)
                : new List<AtomEntry>();
        }

        private static void Save(string feed, List<AtomEntry> entries)
        {
            File.WriteAllText(Path.Combine(Folder, feed + ".json"), JsonConvert.SerializeObject(entries, json));
        }
    }
}
