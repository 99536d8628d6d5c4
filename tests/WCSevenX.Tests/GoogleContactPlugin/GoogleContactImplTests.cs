using System;
using System.IO;
using System.Linq;
using Google.Contacts;
using Google.GData.Client;
using Google.GData.Contacts;
using Google.GData.Extensions;
using Google.GData.Photos;
using Google.Picasa;
using GoogleContactPlugin.GoogleContactImpl;
using MiriVio;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.GoogleContactPlugin
{
    /// <summary>
    /// The Google contacts back end as the sync host drives it, signed in with a password, over the
    /// Google Data client stand-in and its local store in a folder of its own.
    /// </summary>
    [Collection("MiriVio")]
    public class GoogleContactImplTests : IDisposable
    {
        private readonly string store = Path.Combine(Path.GetTempPath(), "gdata-" + Guid.NewGuid().ToString("N"));
        private readonly WSSystem system;
        private XBackgroundWorkerEX worker = new XBackgroundWorkerEX();

        public GoogleContactImplTests()
        {
            Environment.SetEnvironmentVariable("GDATA_LOCAL_STORE", store);
            system = new WSSystem();
            WSSystem.SetSystem(ref system);
            system.PreInitial();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GDATA_LOCAL_STORE", null);
            if (Directory.Exists(store))
                Directory.Delete(store, true);
        }

        private static GoogleContactImpl SignIn()
        {
            var google = new GoogleContactImpl();
            Assert.True(google.LogOn("ada", "secret", false));
            return google;
        }

        // A card as read from the database, with no images: only its fields go to the contact.
        private static WSCard NewCard()
        {
            var card = new WSCard(CARD_USE_FOR.CUF_GET_FROM_DB);
            card.SetFieldString(WCFieldID.First_Name1, "Ada");
            card.SetFieldString(WCFieldID.Last_Name1, "Lovelace");
            return card;
        }

        private string Write(GoogleContactImpl google, WSCard card)
        {
            Assert.True(google.CreateContact(out string newUri));
            string frontEtag = "", backEtag = "", message = "", etag = "";
            DateTime frontTime = default, backTime = default, updated = default;
            Assert.Equal(RTN_SETCARD.RS_SUCCESS, google.SetContactByCard(newUri, ref card, ref frontEtag, ref backEtag,
                ref frontTime, ref backTime, ref worker, false, ref message));
            Assert.True(google.SaveContact(newUri, out string uri, true, ref updated, ref etag));
            Assert.True(google.CloseContact(newUri));
            return uri;
        }

        private static WSCard Read(GoogleContactImpl google, string uri, out bool withCategory)
        {
            Assert.True(google.OpenContactByURI(uri));
            var card = new WSCard(CARD_USE_FOR.CUF_GET_FROM_DB);
            string frontEtag = "", backEtag = "";
            DateTime frontTime = default, backTime = default;
            withCategory = false;
            Assert.Equal(GetContactRtn.GCR_SUCCESS, google.GetContactByCard(uri, ref card, ref withCategory,
                ref frontEtag, ref backEtag, ref frontTime, ref backTime));
            Assert.True(google.CloseContact(uri));
            return card;
        }

        [Fact]
        public void ACardWrittenToAContactIsReadBackIntoACard()
        {
            WSCard card = NewCard();
            card.SetFieldString(WCFieldID.Company1, "Analytical Engines");
            card.SetFieldString(WCFieldID.Position1, "Analyst");
            card.SetFieldString(WCFieldID.Office_TEL1, "+44 20 7946 0000");
            card.SetFieldString(WCFieldID.Mobile1, "+44 7700 900000");
            card.SetFieldString(WCFieldID.Office_Email1, "ada@example.com");
            string uri = Write(SignIn(), card);

            GoogleContactImpl reader = SignIn();
            Assert.True(reader.GetContactCount(out int count, false, DateTime.MinValue));
            Assert.Equal(1, count);
            Assert.True(reader.GetContactURIByIndex(0, out string listed, out DateTime listedTime, out bool deleted, ref worker));
            Assert.Equal(uri, listed);
            Assert.False(deleted);
            WSCard read = Read(reader, uri, out bool withCategory);
            Assert.Equal("Ada", read.GetFieldString(WCFieldID.First_Name1));
            Assert.Equal("Lovelace", read.GetFieldString(WCFieldID.Last_Name1));
            Assert.Equal("Analytical Engines", read.GetFieldString(WCFieldID.Company1));
            Assert.Equal("Analyst", read.GetFieldString(WCFieldID.Position1));
            Assert.Equal("+44 20 7946 0000", read.GetFieldString(WCFieldID.Office_TEL1));
            Assert.Equal("+44 7700 900000", read.GetFieldString(WCFieldID.Mobile1));
            Assert.Equal("ada@example.com", read.GetFieldString(WCFieldID.Office_Email1));
        }

        // Changes the stored contact as another client of the account would.
        private static void Edit(string uri, Action<ContactEntry> change)
        {
            var request = new ContactsRequest(GoogleLoginInfo.LoginInfo);
            Contact contact = request.Retrieve<Contact>(new Uri(uri));
            change(contact.ContactEntry);
            request.Update(contact);
        }

        [Fact]
        public void AWebsiteAfterBothCardImageLinksIsReadAgainFromTheOpenedContact()
        {
            string uri = Write(SignIn(), NewCard());
            Edit(uri, contact =>
            {
                contact.Websites.Add(new Website { Label = "[fci]", Href = "https://picasaweb.google.com/ada/cards#front" });
                contact.Websites.Add(new Website { Label = "[rci]", Href = "https://picasaweb.google.com/ada/cards#back" });
                contact.Websites.Add(new Website { Rel = "work", Href = "http://example.com" });
            });

            GoogleContactImpl reader = SignIn();
            Assert.Equal("http://example.com", Read(reader, uri, out _).GetFieldString(WCFieldID.Office_Web1));
            Assert.Equal("http://example.com", Read(reader, uri, out _).GetFieldString(WCFieldID.Office_Web1));
        }

        [Fact]
        public void ABackImageWhoseDownloadBreaksOffIsReportedAsANetworkFailure()
        {
            string uri = Write(SignIn(), NewCard());
            var photos = new PicasaRequest(GoogleLoginInfo.LoginInfo);
            Album album = photos.Insert(new Uri(PicasaQuery.CreatePicasaUri("default")), new Album());
            // Three bytes: what is left of a back image whose download broke off.
            Photo photo = photos.Insert(new Uri(PicasaQuery.CreatePicasaUri("default", album.Id)),
                new Photo { MediaSource = new MediaFileSource(new MemoryStream(new byte[] { 1, 2, 3 }), "back.jpg", "image/jpeg") });
            Edit(uri, contact =>
            {
                contact.Websites.Add(new Website { Label = "[rci]", Href = "https://plus.google.com/photos?pid=" + photo.Id });
                contact.ExtendedProperties.Add(new ExtendedProperty("[ciid]", "&BAID=" + album.Id + "*&BPID=" + photo.Id + "*"));
            });

            var google = new GoogleContactImpl();
            Assert.True(google.LogOn("ada", "secret", true));
            Assert.True(google.OpenContactByURI(uri));
            var card = new WSCard(CARD_USE_FOR.CUF_GET_FROM_DB);
            bool withCategory = false;
            string frontEtag = "", backEtag = "";
            DateTime frontTime = default, backTime = default;
            Assert.Equal(GetContactRtn.GCR_NETFAIL, google.GetContactByCard(uri, ref card, ref withCategory,
                ref frontEtag, ref backEtag, ref frontTime, ref backTime));
        }

        [Fact]
        public void AFavoriteCardInAGroupIsReadBackAsAFavoriteInThatCategory()
        {
            GoogleContactImpl google = SignIn();
            Assert.True(google.CreateGroup(out string groupUri, "Engineers", out DateTime created));
            WSCard card = NewCard();
            card.CardFavorite = CARD_FAVORITE.CF_TRUE;
            card.Category.AddCate(groupUri, "Engineers");
            string uri = Write(google, card);

            WSCard read = Read(SignIn(), uri, out bool withCategory);
            Assert.Equal(CARD_FAVORITE.CF_TRUE, read.CardFavorite);
            Assert.Equal(1, read.Category.Count);
            Assert.Equal(groupUri, read.Category[0].ID);
        }

        [Fact]
        public void GroupsAreCreatedRenamedAndDeleted()
        {
            GoogleContactImpl google = SignIn();
            Assert.True(google.CreateGroup(out string uri, "Friends", out DateTime created));
            Assert.True(google.ModifyGroup(uri, "Old friends", out DateTime modified));
            Assert.Equal("Old friends", google.GetGoogleGroup().Single(g => g.ID == uri).Name);
            Assert.True(google.DeleteGroup(uri));
            Assert.Empty(google.GetGoogleGroup());
            Assert.False(google.DeleteGroup(uri));
        }

        [Fact]
        public void ALogoThatCannotReachItsContactIsNotReportedAsSet()
        {
            GoogleContactImpl google = SignIn();
            string uri = Write(google, NewCard());
            Assert.True(google.OpenContactByURI(uri));
            Assert.True(SignIn().DeleteContact(uri));
            WSCard card = NewCard();
            card.SetFieldString(WCFieldID.Logo_Pic_Name, "logo-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(card.Logo, new byte[] { 1, 2, 3 });
            DateTime updated = default;
            Assert.False(google.UpdateLogo(uri, card, uri, ref updated));
            File.Delete(card.Logo);
        }

        [Fact]
        public void ADeletedContactIsListedAsDeletedAmongTheChangesSinceTheLastSync()
        {
            DateTime lastSync = DateTime.UtcNow.AddMinutes(-1);
            GoogleContactImpl google = SignIn();
            string uri = Write(google, NewCard());
            Assert.True(google.DeleteContact(uri));
            Assert.False(google.OpenContactByURI(uri));

            GoogleContactImpl reader = SignIn();
            Assert.True(reader.GetContactCount(out int count, true, lastSync));
            Assert.True(reader.GetContactURIByIndex(0, out string listed, out DateTime listedTime, out bool deleted, ref worker));
            Assert.Equal(uri, listed);
            Assert.True(deleted);
        }
    }
}
