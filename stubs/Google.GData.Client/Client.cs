/*
 * Part of the stand-in for the old Google Data client (namespace Google.GData.Client), which no
 * registry serves and whose servers are retired: the Atom entry and feed, queries, sign-in settings,
 * the service and its errors. Requests go to LocalStore on this machine, not to a server.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Google.GData.Client
{
    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public class AtomContent
    {
        public string Content { get; set; }
    }

    public class AtomUri
    {
        public AtomUri(string content) { Content = content; }

        public string Content { get; set; }

        public override string ToString() => Content;
    }

    public class AtomEntry
    {
        public string Id { get; set; }
        public AtomTextConstruct Title { get; set; } = new AtomTextConstruct();
        public AtomContent Content { get; set; } = new AtomContent();
        public AtomUri EditUri { get; set; }
        public AtomUri AlternateUri { get; set; }
        public string Etag { get; set; }
        public DateTime Updated { get; set; }

        public void Delete()
        {
            LocalStore.Delete(new Uri(EditUri.Content));
        }
    }

    public class AtomEntryCollection : List<AtomEntry>
    {
    }

    public class AtomFeed
    {
        public AtomFeed(string uri, Service service)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public AtomEntryCollection Entries { get; } = new AtomEntryCollection();
    }

    /// <summary>A list of extension elements; Add answers the new element's index.</summary>
    public class ExtensionCollection<T> : List<T>
    {
        public new int Add(T item)
        {
            base.Add(item);
            return Count - 1;
        }
    }

    public class FeedQuery
    {
        public FeedQuery() { }

        public FeedQuery(string uri) { Uri = new Uri(uri); }

        public Uri Uri { get; set; }
        public int NumberToRetrieve { get; set; }
        public int StartIndex { get; set; }
        public DateTime StartDate { get; set; }
    }

    public class RequestSettings
    {
        public RequestSettings(string applicationName, string authSubToken)
        {
            Application = applicationName;
            Token = authSubToken;
        }

        public RequestSettings(string applicationName, string userName, string password)
        {
            Application = applicationName;
            Token = LocalStore.SignIn(userName, password);
        }

        public string Application { get; }
        internal string Token { get; }
        public bool AutoPaging { get; set; }
    }

    /// <summary>Base of the typed wrappers (contact, group, album, photo) over one Atom entry.</summary>
    public abstract class Entry
    {
        public AtomEntry AtomEntry { get; set; }
        public string Id => AtomEntry.Id;
        public DateTime Updated => AtomEntry.Updated;

        public string Title
        {
            get => AtomEntry.Title.Text;
            set => AtomEntry.Title.Text = value;
        }

        public string Summary
        {
            get => AtomEntry.Content.Content;
            set => AtomEntry.Content.Content = value;
        }
    }

    public class Feed<T> where T : Entry
    {
        internal Feed(List<T> entries, int totalResults, int pageSize)
        {
            Entries = entries;
            TotalResults = totalResults;
            PageSize = pageSize;
        }

        public IEnumerable<T> Entries { get; }
        public int TotalResults { get; }
        public int PageSize { get; }
    }

    /// <summary>Base of the typed requests: sends entries of one kind through the signed-in settings.</summary>
    public abstract class FeedRequest
    {
        protected FeedRequest(RequestSettings settings)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public RequestSettings Settings { get; }

        protected static T Wrap<T>(AtomEntry entry) where T : Entry, new()
        {
            return entry == null ? null : new T { AtomEntry = entry };
        }

        protected Feed<T> Get<T>(FeedQuery query, int defaultPageSize) where T : Entry, new()
        {
            List<AtomEntry> found = LocalStore.Query(query, out int total);
            int pageSize = query.NumberToRetrieve > 0 ? query.NumberToRetrieve : defaultPageSize;
            return new Feed<T>(found.ConvertAll(Wrap<T>), total, pageSize);
        }

        public T Retrieve<T>(Uri uri) where T : Entry, new() => Wrap<T>(LocalStore.Get(uri));

        public T Insert<T>(Uri feedUri, T entry) where T : Entry, new() => Wrap<T>(LocalStore.Insert(feedUri, entry.AtomEntry));

        public T Update<T>(T entry) where T : Entry, new() => Wrap<T>(LocalStore.Update(entry.AtomEntry));

        public void Delete<T>(T entry) where T : Entry
        {
            LocalStore.Delete(new Uri(entry.AtomEntry.EditUri.Content));
        }
    }

    public class GDataRequestFactory
    {
        public bool KeepAlive { get; set; } = true;
    }

    public enum GDataRequestType
    {
        Update
    }

    public class MediaFileSource
    {
        public MediaFileSource(Stream data, string name, string contentType)
        {
            Data = data;
            Name = name;
            ContentType = contentType;
        }

        public Stream Data { get; }
        public string Name { get; }
        public string ContentType { get; }
    }

    public class Service
    {
        private string user;
        private string password;

        public Service(string applicationName)
        {
            Application = applicationName;
            LocalServer.Start();
        }

        public string Application { get; }
        public GDataRequestFactory RequestFactory { get; } = new GDataRequestFactory();

        public void setUserCredentials(string username, string password)
        {
            user = username;
            this.password = password;
        }

        public string QueryClientLoginToken() => LocalStore.SignIn(user, password);

        public AtomEntry Get(string uri) => LocalStore.Get(new Uri(uri));

        public T Insert<T>(Uri feedUri, T entry) where T : AtomEntry => (T)LocalStore.Insert(feedUri, entry);

        public T Insert<T>(AtomFeed feed, T entry) where T : AtomEntry => Insert(new Uri(feed.Uri), entry);

        public T Update<T>(T entry) where T : AtomEntry => (T)LocalStore.Update(entry);

        /// <summary>Answers the media (photo bytes) stored at the address.</summary>
        public Stream Query(Uri uri) => new MemoryStream(LocalStore.GetMedia(uri));

        /// <summary>Stores the stream as the media at the address and answers the updated entry's media.</summary>
        public Stream StreamSend(Uri uri, Stream input, GDataRequestType type, string contentType, string slugHeader)
        {
            var buffer = new MemoryStream();
            input.CopyTo(buffer);
            LocalStore.SetMedia(uri, buffer.ToArray());
            return new MemoryStream(buffer.ToArray());
        }

        protected AtomFeed Query(FeedQuery query, AtomFeed feed)
        {
            feed.Entries.AddRange(LocalStore.Query(query, out int total));
            return feed;
        }
    }

    public class GDataRequestException : Exception
    {
        public GDataRequestException(string message, Exception innerException, string responseString)
            : base(message, innerException)
        {
            ResponseString = responseString;
        }

        public string ResponseString { get; }
    }

    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message) { }
    }
}
