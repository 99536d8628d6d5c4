/*
 * Uploads, finds, downloads, checks and deletes card images in a user's Picasa albums, and can
 * upload through the Google Drive REST helper instead, depending on the project's
 * IsGoogleSync2drive setting. One of the two Open overloads must run first: both record the
 * account and album name and then ask GetorAddAlbum for a usable album. The password overload also
 * builds and logs in a PicasaService, which the methods ending in Old query. The other photo
 * methods build a PicasaRequest from the shared GoogleLoginInfo.LoginInfo instead. Photo-level
 * calls rewrite the library's feed URI into an entry URI and classify server failures by searching
 * the inner exception's text for 400 or 404.
 */
using System;
using Google.GData.Client;
using Google.GData.Photos;
using Google.GData.Extensions;
using System.IO;
using Google.Picasa;

using WSBSystem;
using System.Web;


namespace GoogleContactPlugin.GoogleContactImpl
{
    /// <summary>
    /// Holds one account and one album name at a time; each successful path through an Open
    /// overload overwrites both.
    /// </summary>
    class PicasaAlbum
    {
        /// <summary>
        /// Result codes of the public AddPhoto and the private upload overload; numbering starts at
        /// 1, so a default of 0 is not a member.
        /// </summary>
        public enum AddPhotoFail
        {
            /// <summary>
            /// Returned by the private upload when no account has been recorded by Open.
            /// </summary>
            APF_FAIL = 1,
            /// <summary>
            /// Returned when the Drive upload reports the GOOGLE_DRIVE_NOT_ENOUGH_SPACE error
            /// string.
            /// </summary>
            APF_FULL,
            APF_SUCCESS,
            /// <summary>
            /// Covers album lookup failure, an upload that still fails after the token refresh and
            /// retries, a missing Drive file id, and an inserted entry with no alternate URL.
            /// </summary>
            APF_CNTFAIL,
            APF_GOOGLE_DRIVE_NOT_ENOUGH_SPACE
        };
        /// <summary>
        /// Result of GetPhoto and GetPhotoOld; numbering starts at 1.
        /// </summary>
        public enum GetPhotoRtn
        {
            /// <summary>
            /// Given when no downloadable entry comes back, or when the inner exception text
            /// contains 404 or 400.
            /// </summary>
            GPR_NOTEXIST = 1,
            /// <summary>
            /// Given for any other exception during lookup or download.
            /// </summary>
            GPR_NETFAIL,
            GPR_SUCCESS,
            /// <summary>
            /// Given only when the album id, photo id or target path is null.
            /// </summary>
            GRP_FAIL
        }

        // Privates
        Google.GData.Photos.PicasaService m_picsaService = null;
        /// <summary>
        /// Set by either Open overload; most methods refuse to run while it is null, and it is the
        /// user placed in every rebuilt Picasa URI.
        /// </summary>
        private string m_strUserAccount = null;
        /// <summary>
        /// Album name passed to GetorAddAlbum by the private upload on every call.
        /// </summary>
        private string m_strAlbumName = null;
        /// <summary>
        /// ClientLogin token from the password Open; only its null check decides success.
        /// </summary>
        private string m_strAuth = null;

        /// <summary>
        /// Returns true only when login gives a token and GetorAddAlbum then returns 0.
        /// </summary>
        public bool Open(string strAccount, string strPassword, string strAlbumName)
        {
            // Null or empty arguments return false before any field is touched.
            if (strAccount == null || strPassword == null || strAlbumName == null)
                return false;

            if (strAlbumName.Length == 0 || strAccount.Length == 0 || strPassword.Length == 0)
                return false;

            try
            {
                // The service is created once per instance and reused, so a second Open only
                // replaces its credentials.
                if( m_picsaService == null )
                    m_picsaService = new Google.GData.Photos.PicasaService("Picasaalbum Library");

                if (m_picsaService != null)
                {
                    m_picsaService.setUserCredentials(strAccount, strPassword);
                    // A null token skips the album step and ends in the false below.
                    m_strAuth = m_picsaService.QueryClientLoginToken();
                    if (m_strAuth != null)
                    {
                        // Account and album are stored before the album check, so they stay set
                        // even when that check fails.
                        m_strUserAccount = strAccount;
                        m_strAlbumName = strAlbumName;

                        string strID = null;
                        if (GetorAddAlbum(m_strAlbumName, ref strID) == 0)
                            return true;
                        return false;
                    }
                }
                return false;
            }
            catch (AuthenticationException ae)
            {
                // An authentication failure has no return here, so control reaches the false at
                // the end; fields keep their earlier values because they are assigned only after
                // login.
                ae.ToString();
            }
            catch (Exception e)
            {
                e.ToString();
                return false;
            }
            return false;
        }

        // 최초 open에서 정의한 account와 album으로 오픈.
        ulong GetorAddAlbumOld(string strAlbumName, ref string rfAlbumID)
        {
            // Return codes: 1 for missing state or album name, 2 when the album listing query
            // throws, 3 when nothing could be found or inserted, 0 with rfAlbumID filled on
            // success.
            if (m_strUserAccount == null)
                return ((ulong)1);
            if (m_picsaService == null)
                return ((ulong)1);
            if (strAlbumName == null)
                return ((ulong)1);
            if (strAlbumName.Length == 0)
                return ((ulong)1);

            AlbumQuery albumQuery = new AlbumQuery();
            // Lists every album of the recorded user so the titles can be scanned.
            albumQuery.Uri = new Uri(PicasaQuery.CreatePicasaUri(m_strUserAccount));

            PicasaFeed feed = null;
            try
            {
                feed = m_picsaService.Query(albumQuery);
            }
            catch (Exception e)
            {
                e.ToString();
                return 2;
            }

            if (feed != null)
            {
                // Look for correct album
                bool bFound = false;

                if (feed.Entries.Count != 0)
                {
                    foreach (PicasaEntry picasaEntry in feed.Entries)
                    {
                        // Titles must match exactly, including case.
                        if (picasaEntry.Title.Text == strAlbumName)
                        {
                            // Get the album entry
                            Album Entry = null;
                            try
                            {
                                Entry = new Album();
                                Entry.AtomEntry = picasaEntry;
                            }
                            catch (Exception e)
                            {
                                e.ToString();
                                // Leaving the loop with bFound still false sends control to the
                                // album creation below.
                                break;
                            }
                            if (Entry != null)
                            {
                                // A matching album with no photos remaining is passed over; the
                                // scan goes on and, failing other matches, a new album is made.
                                if (Entry.NumPhotosRemaining > 0)
                                {
                                    bFound = true;
                                    rfAlbumID = Entry.Id;
                                    return 0;
                                }
                            }
                        }
                    }
                }

                // Add album
                if (bFound == false)
                {
                    // The new album is private, carries the requested title and a fixed summary,
                    // and has comments enabled.
                    Album entry = new Album();
                    entry.Title = strAlbumName;
                    entry.Summary = "WorldCard";
                    entry.Access = "private";
                    entry.CommentingEnabled = true;

                    // On a non-null insert result, its id is returned with code 0.
                    PicasaEntry picasaEntry = m_picsaService.Insert(feed, entry.PicasaEntry);
                    if (picasaEntry != null)
                    {
                        entry.AtomEntry = picasaEntry;
                        if (entry != null)
                        {
                            rfAlbumID = entry.Id;
                            return 0;
                        }
                    }
                }
            }

            // Reached when the feed is null or the insert returned null.
            return 3;
        }

        // url양식은 https://picasaweb.google.com/data/media/api/user/{userid}/albumid/{albumid}/photoid/{photoid}?source=liveview 이다.
        // ?source=liveview 이 부분은 있어도 되고 없어도 된다.
        bool URL2ID(string strURL, ref string strUserID, ref string strAlbumID, ref string strPhotoID)
        {
            // The whole URL is lowercased first, so the user, album and photo ids come back
            // lowercase.
            strURL = strURL.ToLower();

            // Only URLs containing this exact prefix are parsed; anything else returns false with
            // the ref values untouched.
            int nFind = strURL.IndexOf("https://picasaweb.google.com/data/media/api/user/");
            if (nFind >= 0)
            {
                int nFindUserid = strURL.IndexOf("user/");
                int nFindalbumid = strURL.IndexOf("albumid/");
                int nFindphotoid = strURL.IndexOf("photoid/");
                int nFindSource = strURL.IndexOf("?");

                // All three markers must exist in the order user, albumid, photoid.
                if (nFindUserid >= 0 && nFindalbumid >= 0 && nFindphotoid >= 0 && nFindphotoid > nFindalbumid && nFindalbumid > nFindUserid)
                {
                    // Each id runs from the end of its marker to just before the slash preceding
                    // the next marker; for user/abc/albumid/12/photoid/34 the lengths work out to
                    // 3 and 2, giving abc and 12.
                    strUserID = strURL.Substring(nFindUserid + "user/".Length, nFindalbumid - nFindUserid - 1 - "user/".Length);
                    strAlbumID = strURL.Substring(nFindalbumid + "albumid/".Length, nFindphotoid - nFindalbumid - 1 - "albumid/".Length);
                    // Without a question mark the photo id runs to the end of the string, so
                    // photoid/34 yields 34.
                    if (nFindSource <= 0)
                    {
                        strPhotoID = strURL.Substring(nFindphotoid + "photoid/".Length, strURL.Length - nFindphotoid - "photoid/".Length);
                    }
                    else
                    {
                        // With a query string the photo id stops at the question mark, so
                        // photoid/34?source=x yields 34.
                        strPhotoID = strURL.Substring(nFindphotoid + "photoid/".Length, nFindSource - nFindphotoid - "photoid/".Length);
                    }

                    return true;
                }
            }

            return false;
        }

        // true : 파일이 존재한다거나 파일에 문제가 생겨서 삭제해야 할 경우.
        // false : 파일이 존재하지 않거나 네트웍에러.
        public bool IsPhotoExistOld(string strAlbumID, string strPhotoID)
        {
            // Needs the service built by the password Open; after the account-only Open this
            // returns false.
            if (m_picsaService == null)
                return false;

            if (m_strUserAccount == null)
                return false;

            PicasaFeed feed = null;
            try
            {
                string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                int nfind = strURL.IndexOf("feed");
                // Swaps the four-character feed segment for entry and appends the deprecation
                // flag: x/feed/y becomes x/entry/y?deprecation-extension=true. If feed is absent,
                // IndexOf gives -1, Substring throws, and the catch decides the result.
                string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                PicasaQuery query = new PicasaQuery(strNewURL);
                feed = (PicasaFeed)(m_picsaService.Query(query));
                if (feed != null)
                {
                    foreach (PicasaEntry picasaEntry in feed.Entries)
                    {
                        // The photo counts as present only if some returned entry has at least one
                        // media content item.
                        if (picasaEntry.Media.Contents.Count >= 1)
                            return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Only a 400 in the inner exception text turns a failure into true; any other
                // exception, including one with no inner exception, gives false.
                if (e.InnerException != null && e.InnerException.ToString().IndexOf("400") >= 0)
                    return true;
                
                return false;
            }

            return false;
        }

        // -----------------------------------------------------------------
        // true : 파일이 존재한다거나 파일에 문제가 생겨서 삭제해야 할 경우.
        // false : 파일이 존재하지 않거나 네트웍에러.
        public bool IsPhotoExistOld(string strPhotoUrl)
        {
            if (m_picsaService == null)
                return false;

            string strUserID = null;
            string strAlbumID = null;
            string strPhotoID = null;
            // The user id parsed from the URL is not used; the lookup uses the account recorded by
            // Open.
            if (URL2ID(strPhotoUrl, ref strUserID, ref strAlbumID, ref strPhotoID))
            {
                PicasaFeed feed = null;
                try
                {
                    string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                    int nfind = strURL.IndexOf("feed");
                    string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                    PicasaQuery query = new PicasaQuery(strNewURL);
                    feed = (PicasaFeed)(m_picsaService.Query(query));
                    if (feed != null)
                    {
                        foreach (PicasaEntry picasaEntry in feed.Entries)
                        {
                            if (picasaEntry.Media.Contents.Count >= 1)
                                return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    if (e.InnerException != null && e.InnerException.ToString().IndexOf("400") >= 0)
                        return true;

                    return false;
                }
            }

            return false;
        }


        public GetPhotoRtn GetPhotoOld(string strAlbumID, string strPhotoID, ref string strPhotoFile)
        {
            // strPhotoFile is the local path to write; it is read, never reassigned.
            if (strAlbumID == null || strPhotoID == null || strPhotoFile == null)
                return GetPhotoRtn.GRP_FAIL;

            PicasaFeed feed = null;
            try
            {
                string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                int nfind = strURL.IndexOf("feed");
                string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                PicasaQuery query = new PicasaQuery(strNewURL);
                feed = (PicasaFeed)(m_picsaService.Query(query));
                if (feed != null)
                {
                    foreach (PicasaEntry picasaEntry in feed.Entries)
                    {
                        if (picasaEntry.Media.Contents.Count >= 1)
                        {
                            // Only the first media content of each entry is used, and an entry
                            // without a url attribute is skipped.
                            String attribUrl = picasaEntry.Media.Contents[0].Attributes["url"] as String;
                            if (attribUrl != null)
                            {
                                // 옛날 버전이다.
                                // 참조1. https://developers.google.com/picasa-web/docs/2.0/reference#Response_5
                                // 참조2. https://developers.google.com/picasa-web/docs/2.0/reference#Image_Sizes
                                int lastSlash = attribUrl.LastIndexOf("/");
                                if (lastSlash > 0)
                                {
                                    // Inserts a size segment before the file name, so a/b/pic.jpg
                                    // becomes a/b/s1600/pic.jpg; a URL whose last slash is at
                                    // index 0 or missing is used unchanged.
                                    attribUrl = attribUrl.Substring(0, lastSlash) + "/s1600" + attribUrl.Substring(lastSlash, attribUrl.Length - lastSlash);
                                }
                                Stream stream = m_picsaService.Query(new Uri(attribUrl));
                                byte[] imgByte = WSBUtility.ImgControl.StreamToByteArray(stream);
                                stream.Close();
                                // Writes the downloaded bytes to strPhotoFile, replacing any
                                // existing file.
                                File.WriteAllBytes(strPhotoFile, imgByte);
                                
                                return GetPhotoRtn.GPR_SUCCESS;
                            }
                        }
                    }

                    // A feed with no entry carrying a url attribute reports the photo as missing
                    // rather than as a failure.
                    return GetPhotoRtn.GPR_NOTEXIST;
                }

                return GetPhotoRtn.GPR_NOTEXIST;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    // Either status code in the inner exception text means the photo is missing;
                    // anything else is treated as a network failure.
                    if (e.InnerException.ToString().IndexOf("404") >= 0 || e.InnerException.ToString().IndexOf("400") >= 0)
                        return GetPhotoRtn.GPR_NOTEXIST;
                }

                return GetPhotoRtn.GPR_NETFAIL;
            }
        }

        
        /// <summary>
        /// Returns true whenever the query succeeds, even with no entries; strEtag then keeps its
        /// incoming value, and with several entries the last one's Exif unique id wins.
        /// </summary>
        public bool GetPhotoEtagOld(ref string strEtag, string strAlbumID, string strPhotoID)
        {
            try
            {
                PicasaFeed feed = null;
                if (strAlbumID != null && strPhotoID != null)
                {
                    string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                    int nfind = strURL.IndexOf("feed");
                    string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                    PicasaQuery query = new PicasaQuery(strNewURL);
                    feed = (PicasaFeed)(m_picsaService.Query(query));
                    // A null feed throws here, and that exception has no inner exception, so the
                    // method returns false.
                    foreach (PicasaEntry picasaEntry in feed.Entries)
                    {
                        strEtag = picasaEntry.Exif.ImageUniqueID.Value;
                    }

                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                if (e.InnerException != null && e.InnerException.ToString().IndexOf("400") >= 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Requires the password Open and non-empty ids.
        /// </summary>
        public bool DeletePhotoOld(string strAlbumID, string strPhotoID)
        {
            if (m_picsaService == null)
                return false;

            if (m_strUserAccount == null)
                return false;

            if (string.IsNullOrEmpty(strAlbumID) || string.IsNullOrEmpty(strPhotoID))
                return false;

            PicasaFeed feed = null;

            try
            {
                string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                int nfind = strURL.IndexOf("feed");
                string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                PicasaQuery query = new PicasaQuery(strNewURL);
                feed = (PicasaFeed)(m_picsaService.Query(query));
                if (feed != null)
                {
                    foreach (PicasaEntry picasaEntry in feed.Entries)
                    {
                        // Deletes every entry the entry query returned.
                        picasaEntry.Delete();
                    }

                    // Returns true once the query succeeds, even if nothing was deleted.
                    return true;
                }
            }
            catch (Exception e)
            {
                // A 400 in the inner exception text is reported as a successful delete.
                if (e.InnerException != null && e.InnerException.ToString().IndexOf("400") >= 0)
                    return true;
                return false;
            }

            return false;
        }

        
        /// <summary>
        /// Performs no work; the service object and recorded account are left as they are, so the
        /// instance can still be used.
        /// </summary>
        public void Close()
        {
            if (m_picsaService != null)
            {
            }
        }

        /// <summary>
        /// Uploads strPhotoFile and reports ids through the ref parameters; which ones are filled
        /// depends on the path taken.
        /// </summary>
        public AddPhotoFail AddPhoto(string strPhotoFile, ref string strUserID, ref string strAlbumID, ref string strPhotoID, ref string strPhotoURL, ref string strMsg)
        {
            string strmediaURL = null;
            string q = "";
            // Reads the per-app IsGoogleSync2drive value from Sync.setting into q.
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("Sync.setting", WSSystem.GetSystem().GetSyncSetting().GoogleSetting.AppID.ToString(), "IsGoogleSync2drive", out q);
            q = "true";
            // The Drive path uploads a gzip-based copy via the shared Drive helper and fills only
            // strPhotoID with the Drive file id; user, album, URL and message outputs are left
            // unchanged.
            if (!String.IsNullOrEmpty(q) && q == "true")
            {
                FileEntity resource = new FileEntity();
                DriveRestApiResult drResult = GoogleLoginInfo.DriveRestApi.UploadFilebyGZip(strPhotoFile, out resource);
                // Matching is on the exact error string; other errors fall through to the id
                // check.
                if (drResult.Error == "GOOGLE_DRIVE_NOT_ENOUGH_SPACE")
                {
                    return AddPhotoFail.APF_FULL;
                }
                // No resource or an empty id means the upload produced nothing usable.
                if (resource == null || string.IsNullOrEmpty(resource.id))
                    return AddPhotoFail.APF_CNTFAIL;
                strPhotoID = resource.id;
                return AddPhotoFail.APF_SUCCESS;
            }
            else
            {
                // Picasa upload; on success strPhotoURL holds the alternate link and strmediaURL
                // the media URL with its query removed.
                AddPhotoFail apfRtn = AddPhoto(strPhotoFile, ref strPhotoURL, ref strmediaURL, ref strMsg);

                if (apfRtn == AddPhotoFail.APF_SUCCESS)
                {
                    // The media URL is split into user, album and photo ids by URL2ID.
                    if (URL2ID(strmediaURL, ref strUserID, ref strAlbumID, ref strPhotoID) == true)
                    {
                        return AddPhotoFail.APF_SUCCESS;
                    }
                }
                else
                {
                    // Any non-success from the Picasa upload falls back to a Drive upload, which
                    // reports success with its file id unless Drive reports no space.
                    FileEntity resource = new FileEntity();
                    DriveRestApiResult drResult = GoogleLoginInfo.DriveRestApi.UploadFilebyGZip(strPhotoFile, out resource);
                    if (drResult.Error == "GOOGLE_DRIVE_NOT_ENOUGH_SPACE")
                    {
                        return AddPhotoFail.APF_FULL;
                    }
                    strPhotoID = resource.id;
                    return AddPhotoFail.APF_SUCCESS;
                }

                // Reached when the Picasa upload succeeded but its media URL did not parse, so
                // APF_SUCCESS is returned with the id outputs untouched.
                return apfRtn;
            }
        }

        

        // Open하여 자체적으로 권한 획득 없이 권한을 획득한 사용자의 album을 가져오는 함수.
        public bool Open(string strAccount, string strAlbumName)
        {
            // Skips login entirely: later calls rely on GoogleLoginInfo.LoginInfo having been
            // authorised elsewhere, and m_picsaService is not created, so methods that check it
            // return false or fail.
            if (strAccount == null || strAlbumName == null)
                return false;

            if (strAlbumName.Length == 0 || strAccount.Length == 0)
                return false;

            try
            {
                // Fields are stored before the album check, so a failed check still leaves them
                // set.
                m_strUserAccount = strAccount;
                m_strAlbumName = strAlbumName;

                string strID = null;
                // Succeeds only when GetorAddAlbum returns 0.
                if (GetorAddAlbum(m_strAlbumName, ref strID) == 0)
                    return true;
                return false;
            }
            catch (AuthenticationException ae)
            {
                ae.ToString();
            }
            catch (Exception e)
            {
                e.ToString();
                return false;
            }
            return false;
        }

        /// <summary>
        /// True when the album already uses bytes yet reports zero photos remaining; BytesUsed 1024
        /// with NumPhotosRemaining 0 gives true, while BytesUsed 0 gives false.
        /// </summary>
        private bool IsNewPicasaAlbum(Album album)
        {
            bool isNew = false;
            if (album.BytesUsed > 0 && album.NumPhotosRemaining == 0)
                isNew = true;
            return isNew;
        }

        /// <summary>
        /// Despite its name this only searches; it returns 0 with rfAlbumID set when a usable album
        /// is found and 1 in every other case.
        /// </summary>
        ulong GetorAddAlbum(string strAlbumName, ref string rfAlbumID)
        {
            if (m_strUserAccount == null)
                return ((ulong)1);
            if (strAlbumName == null)
                return ((ulong)1);
            if (strAlbumName.Length == 0)
                return ((ulong)1);

            try
            {

                // Uses the shared login info rather than m_picsaService, so it works after either
                // Open.
                PicasaRequest pcasaRequest = new PicasaRequest(GoogleLoginInfo.LoginInfo);
                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "GetorAddAlbum 1");
                Feed<Album> Albums = pcasaRequest.GetAlbums();
                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "GetorAddAlbum 2");

                string strAlbum = null;
                String syncGoogleDrive = "";

                WSSystem.GetSystem().GetCurrProject().GetSettingValue("Sync.setting", WSSystem.GetSystem().GetSyncSetting().GoogleSetting.AppID.ToString(), "IsGoogleSync2drive", out syncGoogleDrive);

                // Empty, false or fales keeps the Picasa path; any other stored value goes to the
                // else branch and returns 1.
                if (string.IsNullOrEmpty(syncGoogleDrive) || syncGoogleDrive == "fales" || syncGoogleDrive == "false")
                {
                    foreach (Album Entry in Albums.Entries)
                    {
                        // The search is for the fixed WorldCard title; strAlbumName is only
                        // checked for null or empty.
                        if (Entry.Title.CompareTo("WorldCard") == 0)
                        {
                            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "album.NumPhotos : " + Entry.NumPhotos);
                            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "album.NumPhotosRemaining : " + Entry.NumPhotosRemaining);

                            // The first WorldCard album with fewer than 2000 photos is chosen; one
                            // holding exactly 2000 is skipped.
                            if (Entry.NumPhotos < 2000)
                            {
                                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "Find album.NumPhotos : " + Entry.NumPhotos);
                                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "Find album.NumPhotosRemaining : " + Entry.NumPhotosRemaining);
                                strAlbum = Entry.Id;
                                break;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(strAlbum))
                    {
                        // With no usable album, the setting is switched to true, so later calls
                        // take the else branch and AddPhoto's setting read sees true.
                        WSSystem.GetSystem().GetCurrProject().SetSettingValue("Sync.setting", MiriVio.APPID.Google.ToString(), "IsGoogleSync2drive", "true");
                        return 1;
                    }
                    WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "GetorAddAlbum 3_2");
                    rfAlbumID = strAlbum;
                    return 0;
                }
                else
                {
                    WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "GetorAddAlbum Fail Unknow 790");
                    return 1;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and control falls through to the final return of 1.
                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "GetorAddAlbum Exception " + e.Message);
            }
            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "GetorAddAlbum Fail Unknow 801");
            return 1;
        }

        /// <summary>
        /// Private upload to the Picasa album found by GetorAddAlbum; fills strPhotoUrl and
        /// strmediaURL on success and strMsg on upload failure.
        /// </summary>
        AddPhotoFail AddPhoto(string strPhotoFile, ref string strPhotoUrl, ref string strmediaURL, ref string strMsg)
        {
            if (m_strUserAccount == null)
                return AddPhotoFail.APF_FAIL;

            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "Into AddPhoto");
            string strAlbum = null;
            // The album is looked up again on every upload, so the album choice and the setting
            // switch above apply per call.
            ulong nRtn = GetorAddAlbum(m_strAlbumName, ref strAlbum);
            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto nRtn = " + nRtn);
            if (nRtn == 0)
            {
                PicasaEntry entry = null;

                // Sets AutoPaging on the shared login object, which stays set for every other user
                // of that object.
                GoogleLoginInfo.LoginInfo.AutoPaging = true;
                PicasaRequest pcasaRequest = new PicasaRequest(GoogleLoginInfo.LoginInfo);

                // Builds the album feed URI for the recorded account and found album id.
                Uri feedUri = new Uri(PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbum));
                if (feedUri != null)
                {
                    FileStream fileStream = null;
                    try
                    {
                        FileInfo fileInfo = new FileInfo(strPhotoFile);

                        fileStream = fileInfo.OpenRead();

                        Photo picatureEntry = new Photo();

                        // The upload is sent as image/jpg with a fixed slug and a fixed CardImage
                        // title, whatever the file holds.
                        picatureEntry.MediaSource = new MediaFileSource(fileStream, "logo", "image/jpg");
                        picatureEntry.Title = "CardImage";

                        Photo photo = pcasaRequest.Insert(feedUri, picatureEntry);
                        entry = photo.PicasaEntry;

                        // The stream is closed only after a successful insert; the failure paths
                        // below close it themselves.
                        fileStream.Close();

                        WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto  pcasaRequest.Insert Success");
                    }
                    catch (Exception ex)
                    {
                        WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto  pcasaRequest.Insert fail");
                        // Retries happen only when the token refresh reports success; otherwise
                        // the upload fails at once with the exception message in strMsg.
                        if (GoogleLoginInfo.UpdateToken())
                        {
                            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto  pcasaRequest.Insert retry");
                            //Retry
                            int retrycnt = 0;
                            bool bRetryrtn = false;
                            // Up to three more attempts, each reopening the file because the
                            // previous stream was closed; the first success stops the loop.
                            while (retrycnt < 3)
                            {
                                try
                                {
                                    fileStream.Close();
                                    fileStream = File.OpenRead(strPhotoFile);
                                    Photo picatureEntry = new Photo();

                                    picatureEntry.MediaSource = new MediaFileSource(fileStream, "logo", "image/jpg");
                                    picatureEntry.Title = "CardImage";

                                    Photo photo = pcasaRequest.Insert(feedUri, picatureEntry);
                                    entry = photo.PicasaEntry;
                                    WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto  pcasaRequest.Insert retry Success");
                                    bRetryrtn = true;
                                    break;
                                }
                                catch (Exception e)
                                {
                                    WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto  pcasaRequest.Insert retry(" + retrycnt + ") fail Exception: " + e.Message);
                                }
                                retrycnt++;
                            }
                            try
                            {
                                fileStream.Close();
                            }
                            catch (Exception e)
                            {
                                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto fileStream fail =  " + e.Message);
                            }
                            // When all retries fail, strMsg holds the first exception's message,
                            // not the last retry's.
                            if (!bRetryrtn)
                            {
                                strMsg = ex.Message;
                                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto retry fail ");
                                return AddPhotoFail.APF_CNTFAIL;
                            }
                        }
                        else
                        {
                            // No refreshed token: the stream is closed and the upload is reported
                            // as failed.
                            try
                            {
                                fileStream.Close();
                            }
                            catch (Exception e)
                            {
                                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto fileStream fail =  " + e.Message);
                            }
                            strMsg = ex.Message;
                            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto Exception =  " + ex.Message);
                            return AddPhotoFail.APF_CNTFAIL;
                        }

                        
                    }
                    // A successful insert on either path leaves entry set.
                    if (entry != null)
                    {
                        strmediaURL = entry.MediaUri.ToString();
                        // The query part of the media URL is cut so URL2ID sees a plain path.
                        int lindex = strmediaURL.IndexOf('?');
                        if (lindex >= 0)
                        {
                            strmediaURL = strmediaURL.Substring(0, lindex);
                            // The alternate link is the user-facing URL; an empty one makes the
                            // upload count as failed.
                            strPhotoUrl = entry.AlternateUri.ToString();
                            
                            if (!String.IsNullOrEmpty(strPhotoUrl))
                            {
                                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "AddPhoto  APF_SUCCESS");
                                return AddPhotoFail.APF_SUCCESS;
                            }
                            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "AddPhoto strPhotoUrl is empty or null");
                        }
                        else
                        {
                            // Without a query the media URL is kept as it is.
                            strmediaURL = strmediaURL.ToString();
                            strPhotoUrl = entry.AlternateUri.ToString();

                            if (!String.IsNullOrEmpty(strPhotoUrl))
                            {
                                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "AddPhoto  APF_SUCCESS");
                                return AddPhotoFail.APF_SUCCESS;
                            }
                            WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "AddPhoto strPhotoUrl is empty or null");
                        }
                        // Reached only when the alternate link was empty.
                        WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.TRACE, "AddPhoto Unknow APF_CNTFAIL");
                        return AddPhotoFail.APF_CNTFAIL;
                    }
                    WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.INFO, "AddPhoto  APF_CNTFAIL  entry = null");
                    return AddPhotoFail.APF_CNTFAIL;
                }
            }
            else
            {
                WSSystem.GetSystem().WriteLog("GooglePlugin", WSBUtility.LOG_LEVEL.ERROR, "GetorAddAlbum nRtn !=0  ");
                return AddPhotoFail.APF_CNTFAIL;
            }
            // Reached only if the feed URI were null.
            return AddPhotoFail.APF_FAIL;
        }

        /// <summary>
        /// Looks up the photo's entry through the shared login and deletes it.
        /// </summary>
        public bool DeletePhoto(string strAlbumID, string strPhotoID)
        {
            if (m_strUserAccount == null)
                return false;

            if (string.IsNullOrEmpty(strAlbumID) || string.IsNullOrEmpty(strPhotoID))
                return false;

            try
            {
                string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                int nfind = strURL.IndexOf("feed");
                // Same feed-to-entry rewrite as the other photo calls: x/feed/y becomes
                // x/entry/y?deprecation-extension=true.
                string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                Uri picturesUri = new Uri(strNewURL);

                PicasaRequest pcasaRequest = new PicasaRequest(GoogleLoginInfo.LoginInfo);
                Photo photoentry = pcasaRequest.Retrieve<Photo>(picturesUri);
                if (photoentry != null)
                {
                    pcasaRequest.Delete(photoentry);
                    // True only after Delete returns without throwing.
                    return true;
                }
            }
            catch (Exception e)
            {
                // A 400 in the inner exception text is treated as already deleted.
                if (e.InnerException != null && e.InnerException.ToString().IndexOf("400") >= 0)
                    return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Downloads the photo and saves it to strPhotoFile.
        /// </summary>
        public GetPhotoRtn GetPhoto(string strAlbumID, string strPhotoID, ref string strPhotoFile)
        {
            if (strAlbumID == null || strPhotoID == null || strPhotoFile == null)
                return GetPhotoRtn.GRP_FAIL;

            try
            {
                string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                int nfind = strURL.IndexOf("feed");
                string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                Uri picturesUri = new Uri(strNewURL);

                PicasaRequest pcasaRequest = new PicasaRequest(GoogleLoginInfo.LoginInfo);

                Photo photoentry = pcasaRequest.Retrieve<Photo>(picturesUri);
                if (photoentry != null)
                {
                    Stream fileStream = pcasaRequest.Download(photoentry);
                    
                    // The image is decoded and re-saved through System.Drawing rather than copied
                    // byte for byte.
                    System.Drawing.Bitmap img = new System.Drawing.Bitmap(fileStream);
                    img.Save(strPhotoFile);
                    img.Dispose();
                    fileStream.Close();
                    
                    return GetPhotoRtn.GPR_SUCCESS;
                }

                // A null retrieve result reports the photo as missing.
                return GetPhotoRtn.GPR_NOTEXIST;
            }
            catch (Exception e)
            {
                if (e.InnerException != null)
                {
                    // 404 or 400 in the inner exception text means missing; other exceptions mean
                    // network failure.
                    if (e.InnerException.ToString().IndexOf("404") >= 0 || e.InnerException.ToString().IndexOf("400") >= 0)
                        return GetPhotoRtn.GPR_NOTEXIST;
                }

                return GetPhotoRtn.GPR_NETFAIL;
            }
        }

        /// <summary>
        /// Fills strEtag with the photo's Exif unique image id.
        /// </summary>
        public bool GetPhotoEtag(ref string strEtag, string strAlbumID, string strPhotoID)
        {
            try
            {
                if (strAlbumID != null && strPhotoID != null)
                {
                    string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                    int nfind = strURL.IndexOf("feed");
                    string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                    Uri uri = new Uri(strNewURL);

                    PicasaRequest pcasaRequest = new PicasaRequest(GoogleLoginInfo.LoginInfo);
                    Photo photoentry = pcasaRequest.Retrieve<Photo>(uri);
                    if (photoentry != null)
                    {
                        strEtag = photoentry.PicasaEntry.Exif.ImageUniqueID.Value;
                    }

                    // Returns true even when no entry came back, leaving strEtag as passed in;
                    // only null ids give false without a request.
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                // A 400 in the inner exception text gives true with strEtag unchanged.
                if (e.InnerException != null && e.InnerException.ToString().IndexOf("400") >= 0)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// True when the entry can be retrieved, or when the failure's inner exception mentions
        /// 400.
        /// </summary>
        public bool IsPhotoExist(string strAlbumID, string strPhotoID)
        {
            if (m_strUserAccount == null)
                return false;

            try
            {
                string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                int nfind = strURL.IndexOf("feed");
                string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                Uri uri = new Uri(strNewURL);

                PicasaRequest pcasaRequest = new PicasaRequest(GoogleLoginInfo.LoginInfo);
                Photo photoentry = pcasaRequest.Retrieve<Photo>(uri);
                if (photoentry != null)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                if (e.InnerException != null && e.InnerException.ToString().IndexOf("400") >= 0)
                    return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Parses the URL first; a URL that URL2ID rejects gives false without any request.
        /// </summary>
        public bool IsPhotoExist(string strPhotoUrl)
        {
            string strUserID = null;
            string strAlbumID = null;
            string strPhotoID = null;
            if (URL2ID(strPhotoUrl, ref strUserID, ref strAlbumID, ref strPhotoID))
            {
                try
                {
                    // The account recorded by Open, not the user id parsed from the URL, goes into
                    // the lookup URI.
                    string strURL = PicasaQuery.CreatePicasaUri(m_strUserAccount, strAlbumID, strPhotoID);
                    int nfind = strURL.IndexOf("feed");
                    string strNewURL = strURL.Substring(0, nfind) + "entry" + strURL.Substring("entry".Length + nfind - 1, strURL.Length - "entry".Length - nfind + 1) + "?deprecation-extension=true";

                    Uri uri = new Uri(strNewURL);

                    PicasaRequest pcasaRequest = new PicasaRequest(GoogleLoginInfo.LoginInfo);
                    Photo photoentry = pcasaRequest.Retrieve<Photo>(uri);
                    if (photoentry != null)
                    {
                        // Unlike the id-based overload, the entry must also carry at least one
                        // media content item to count as present.
                        if (photoentry.PicasaEntry.Media.Contents.Count >= 1)
                            return true;
                    }
                }
                catch (Exception e)
                {
                    if (e.InnerException != null && e.InnerException.ToString().IndexOf("400") >= 0)
                        return true;
                    return false;
                }
            }

            return false;
        }
    }
}
