/*
 * Part of the stand-in for the old Google Data client, which no registry serves and whose servers are
 * retired: the web albums part (namespaces Google.GData.Photos, Google.Picasa). Albums and photos live
 * in LocalStore on this machine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.GData.Client;
using Google.GData.Photos;
using Newtonsoft.Json;

namespace Google.GData.Photos
{
    public class ExifValue
    {
        public string Value { get; set; }
    }

    public class ExifExtension
    {
        public ExifValue ImageUniqueID { get; set; } = new ExifValue();
    }

    public class MediaContent
    {
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();
    }

    public class MediaGroup
    {
        public List<MediaContent> Contents { get; } = new List<MediaContent>();
    }

    public class PicasaEntry : AtomEntry
    {
        public ExifExtension Exif { get; set; } = new ExifExtension();
        public MediaGroup Media { get; set; } = new MediaGroup();
        public AtomUri MediaUri { get; set; }

        /// <summary>The album a photo lies in; null for an album.</summary>
        [JsonProperty]
        internal string AlbumId { get; set; }

        [JsonProperty]
        internal string Access { get; set; }

        [JsonProperty]
        internal bool CommentingEnabled { get; set; }

        [JsonProperty]
        internal byte[] Data { get; set; }
    }

    public class PicasaQuery : FeedQuery
    {
        public PicasaQuery() { }

        public PicasaQuery(string uri) : base(uri) { }

        public static string CreatePicasaUri(string user) => "https://picasaweb.google.com/data/feed/api/user/" + user;

        public static string CreatePicasaUri(string user, string albumId) => CreatePicasaUri(user) + "/albumid/" + albumId;

        public static string CreatePicasaUri(string user, string albumId, string photoId) =>
            CreatePicasaUri(user, albumId) + "/photoid/" + photoId;
    }

    public class AlbumQuery : PicasaQuery
    {
    }

    public class PicasaFeed : AtomFeed
    {
        public PicasaFeed(string uri, Service service) : base(uri, service) { }
    }

    public class PicasaService : Service
    {
        public PicasaService(string applicationName) : base(applicationName) { }

        public PicasaFeed Query(PicasaQuery query) => (PicasaFeed)Query(query, new PicasaFeed(query.Uri.ToString(), this));
    }
}

namespace Google.Picasa
{
    public class Album : Entry
    {
        /// <summary>How many photos one album takes.</summary>
        internal const int MaxPhotos = 2000;

        public Album()
        {
            AtomEntry = new PicasaEntry();
        }

        public PicasaEntry PicasaEntry => (PicasaEntry)AtomEntry;

        public string Access
        {
            set => PicasaEntry.Access = value;
        }

        public bool CommentingEnabled
        {
            set => PicasaEntry.CommentingEnabled = value;
        }

        private List<PicasaEntry> Photos => LocalStore.Photos(Id);

        public uint NumPhotos => (uint)Photos.Count;
        public uint NumPhotosRemaining => (uint)Math.Max(0, MaxPhotos - Photos.Count);
        public ulong BytesUsed => (ulong)Photos.Sum(p => p.Data?.LongLength ?? 0);
    }

    public class Photo : Entry
    {
        public Photo()
        {
            AtomEntry = new PicasaEntry();
        }

        public PicasaEntry PicasaEntry => (PicasaEntry)AtomEntry;

        public MediaFileSource MediaSource
        {
            set
            {
                var buffer = new MemoryStream();
                value.Data.CopyTo(buffer);
                PicasaEntry.Data = buffer.ToArray();
            }
        }
    }

    public class PicasaRequest : FeedRequest
    {
        public PicasaRequest(RequestSettings settings) : base(settings) { }

        public Feed<Album> GetAlbums() => Get<Album>(new AlbumQuery { Uri = new Uri(PicasaQuery.CreatePicasaUri("default")) }, 1000);

        public Feed<Photo> GetPhotos() => Get<Photo>(new PicasaQuery(PicasaQuery.CreatePicasaUri("default") + "?kind=photo"), 1000);

        public Stream Download(Photo photo) => new MemoryStream(LocalStore.GetMedia(new Uri(photo.PicasaEntry.MediaUri.Content)));
    }
}
