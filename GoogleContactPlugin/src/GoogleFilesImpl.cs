/*
 * Wraps the Google Drive v3 REST API in HttpWebRequest calls and Json.NET entity classes, storing
 * JPEG uploads under a per-instance top folder and its Images subfolder. Every request built here
 * carries a bearer token, and results come back in a DriveRestApiResult, with exceptions from the
 * requests caught and Drive error bodies parsed into ErrorEntity when a WebException has a
 * response. CheckFolderExist and CheckFileExist page through list results by nextPageToken;
 * uploads first find or create both folders, then post a multipart/related body. UpdateFile
 * deletes by id then re-uploads, and UpdateToken changes the token for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using System.Net;
using System.IO;

using Newtonsoft;
using Newtonsoft.Json;
using System.Web;
using WSBUtility;
using WSBSystem;

namespace GoogleContactPlugin
{
    namespace GoogleContactImpl
    {

        /// <summary>
        /// Mirrors a Drive v3 file resource; Json.NET maps these fields by name both when sending
        /// metadata and when reading created or listed files, and under its default settings fields
        /// left null are still sent as JSON nulls.
        /// </summary>
        public class FileEntity
        {
            public string name;
            public string description;
            /// <summary>
            /// The uploads set one folder id here; CreateFolder passes its caller's array as given.
            /// </summary>
            public string[] parents;
            public string mimeType;
            public string kind;

            /// <summary>
            /// Assigned by Drive: null on metadata built for new folders and uploads, filled from
            /// responses, and used as the key for lookups, deletes and downloads.
            /// </summary>
            public string id;
        }

        /// <summary>
        /// One entry of the errors array inside a Drive error response.
        /// </summary>
        public class Errors
        {
            public string domain;
            public string reason;
            public string message;
            public string locationType;
            public string location;

        }

        /// <summary>
        /// Body of the error object; the numeric code is read into HttpStatusCode by Json.NET's
        /// integer-to-enum conversion.
        /// </summary>
        public class Error
        {
            public Errors[] errors;
            public HttpStatusCode code;
            public string message;
        }

        /// <summary>
        /// Top-level shape of a Drive error body, whose content sits under an error property;
        /// filled by GetErrorEntityOnWebException.
        /// </summary>
        public class ErrorEntity
        {
            public Error error;
        }

        /// <summary>
        /// Account part of the about response requested by GetUserAbout.
        /// </summary>
        public class UserEntity
        {
            public string kind;
            public string displayName;
            public bool me;
            public string permissionId;
            public string emailAddress;
        }
        /// <summary>
        /// Quota figures from the about response; the upload failure paths compare limit minus
        /// usage against the local file length.
        /// </summary>
        public class StorageQuotaEntity
        {
            public long limit;
            public long usage;
            public long usageInDrive;
            public long usageInDriveTrash;
        }
        /// <summary>
        /// Root of the about response; only user and storageQuota are requested, so kind stays
        /// unset.
        /// </summary>
        public class UserInfoEntity
        {
            public string kind;
            public UserEntity user;
            public StorageQuotaEntity storageQuota;
        }

        class SearchEntity
        {
            public string q;
            public string pageToken;
            public string spaces;
        }

        /// <summary>
        /// Shape of one files.list page; an empty or null nextPageToken marks the last page and
        /// ends the paging loops.
        /// </summary>
        class FileList
        {
            public string kind;
            public string nextPageToken;
            public List<FileEntity> files;
        }


        /// <summary>
        /// Outcome of one API call: Success starts false and each method decides when to set it,
        /// Error holds an exception message or a fixed code string, and ErrorEntity holds a parsed
        /// Drive error body.
        /// </summary>
        public class DriveRestApiResult
        {
            public bool Success { get; set; }

            public string Error { get; set; }

            public HttpStatusCode StatusCode { get; set; }

            /// <summary>
            /// StatusCode starts at Accepted, so a result still holding it means no response status
            /// was recorded, as when the request threw before GetResponse returned.
            /// </summary>
            public DriveRestApiResult()
            {
                this.Success = false;
                StatusCode = HttpStatusCode.Accepted;
            }

            /// <summary>
            /// Set only in WebException handlers, and null when the exception carried no readable
            /// JSON body.
            /// </summary>
            public ErrorEntity ErrorEntity { get; set; }
        }


        /// <summary>
        /// Client bound to one token pair and one target folder name; the upload methods call the
        /// folder lookups and creators in sequence, and UpdateFile combines lookup, delete and
        /// upload.
        /// </summary>
        public class DriveRestApi
        {
            /// <summary>
            /// Same endpoint as FileslistURI: CreateFolder POSTs to it and CheckFolderExist GETs
            /// from it.
            /// </summary>
            public const string CreateFolderURI = "https://www.googleapis.com/drive/v3/files";
            public const string FileslistURI = "https://www.googleapis.com/drive/v3/files";
            public const string UploadFileURI = "https://www.googleapis.com/upload/drive/v3/files";

            public const string UserAboutURI = "https://www.googleapis.com/drive/v3/about";

            /// <summary>
            /// Drive marks folders by this MIME type; CreateFolder sets it and the list queries
            /// filter on the same literal.
            /// </summary>
            public const string mimeType_GoogleDrivefolder = "application/vnd.google-apps.folder";
            public const string mimeType_GoogleDrivefile = "application/vnd.google-apps.file";

            /// <summary>
            /// Sent as the Bearer Authorization header on every request this instance builds;
            /// replaced by UpdateToken.
            /// </summary>
            private string mAccessToken;
            private string mRefreshToken;
            private string mApplicationName = null;

            /// <summary>
            /// Name of the top folder that UploadFile and UploadFilebyGZip look up or create before
            /// adding the Images subfolder.
            /// </summary>
            private string mTargetFolderName = "";

            /// <summary>
            /// Only stores the arguments; no request is sent until a method is called.
            /// </summary>
            public DriveRestApi(string accessToken, string refreshToken, string folderName, string applicationName)
            {
                this.mAccessToken = accessToken;
                this.mRefreshToken = refreshToken;
                this.mApplicationName = applicationName;


                this.mTargetFolderName = folderName;

            }

            /// <summary>
            /// Reads the error response body of a failed request and parses it as a Drive error;
            /// returns null when there is no response or when reading or parsing throws, so callers
            /// must expect a null ErrorEntity.
            /// </summary>
            private ErrorEntity GetErrorEntityOnWebException(WebException we)
            {
                ErrorEntity e = null;

                if (we.Response != null)
                {
                    try
                    {
                        System.IO.Stream st = we.Response.GetResponseStream();
                        System.IO.StreamReader sr = new System.IO.StreamReader(st);
                        string strJson = sr.ReadToEnd();
                        e = JsonConvert.DeserializeObject<ErrorEntity>(strJson);
                        sr.Close();
                    }
                    catch (Exception)
                    {

                    }
                }
                return e;
            }

            /// <summary>
            /// Creates a folder by POSTing JSON metadata with the folder MIME type. Success is true
            /// whenever GetResponse returns, because HttpWebRequest throws WebException for error
            /// statuses; targetFolderEntity is filled only for a 200 reply, so a true result can
            /// still carry a null entity.
            /// </summary>
            public DriveRestApiResult CreateFolder(string folderName, out FileEntity targetFolderEntity, string[] parents = null)
            {
                DriveRestApiResult rtn = new DriveRestApiResult();

                targetFolderEntity = null;

                try
                {
                    // リクエストを作成
                    WebRequest req = WebRequest.Create(CreateFolderURI);
                    req.Headers.Add(HttpRequestHeader.AcceptLanguage, "application/json;charset=UTF-8");
                    req.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                    req.ContentType = "application/json";
                    req.Method = "POST";

                    FileEntity f = new FileEntity();
                    f.name = folderName;
                    f.mimeType = mimeType_GoogleDrivefolder;
                    // When parents is null the field is sent as null, leaving placement to Drive's
                    // default.
                    if (parents != null)
                        f.parents = parents;


                    string reqStr = JsonConvert.SerializeObject(f);
                    byte[] reqByteAry = Encoding.UTF8.GetBytes(reqStr);


                    // The body must be written and the stream closed before GetResponse, which
                    // sends the request.
                    System.IO.Stream reqSt = req.GetRequestStream();
                    reqSt.Write(reqByteAry, 0, reqByteAry.Length);
                    reqSt.Close();

                    HttpWebResponse resp1 = (HttpWebResponse)req.GetResponse();
                    rtn.StatusCode = resp1.StatusCode;
                    if (resp1.StatusCode == HttpStatusCode.OK)
                    {
                        reqSt = resp1.GetResponseStream();
                        System.IO.StreamReader sr = new System.IO.StreamReader(reqSt);
                        string str = sr.ReadToEnd();

                        targetFolderEntity = JsonConvert.DeserializeObject<FileEntity>(str);

                        sr.Close();
                        reqSt.Close();
                    }
                    resp1.Close();
                    rtn.Success = true;
                }
                catch (WebException wex)
                {
                    // Error statuses arrive here: Success keeps its false default and Error stays
                    // null, so callers look at ErrorEntity for the reason.
                    rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);
                }
                catch (Exception e)
                {
                    rtn.Success = false;
                    rtn.Error = e.Message;
                }
                return rtn;
            }


            /// <summary>
            /// Searches for a folder whose name equals folderName, following nextPageToken until a
            /// match or the last page. The query restricts to the folder MIME type, limited
            /// visibility, a fixed folder name and the logged-in address as owner, and isDelete
            /// switches between trashed and untrashed folders. Success is set true after each page
            /// returns, so a missing folder gives true with a null entity.
            /// </summary>
            public DriveRestApiResult CheckFolderExist(string folderName, out FileEntity targetFolderEntity, Boolean isDelete = false)
            {
                DriveRestApiResult rtn = new DriveRestApiResult();
                targetFolderEntity = null;

                try
                {
                    string currPageToken = null;
                    do
                    {
                        WebRequest documentRequest = null;

                        StringBuilder queryUrl = new StringBuilder(FileslistURI);
                        // FileslistURI has no query string, so this appends a question mark; the
                        // check picks an ampersand if the constant ever carries a query.
                        queryUrl.Append(queryUrl.ToString().Contains("?") ? "&" : "?");
                        List<KeyValuePair<string, string>> q = new List<KeyValuePair<string, string>>();

                        //ゴミ箱の中身のフォルダも取得するかどうか
                        if (isDelete)
                            q.Add(new KeyValuePair<string, string>("q", string.Format("mimeType='application/vnd.google-apps.folder' and trashed = true and  visibility= 'limited' and name='WorldCard' and '{0}' in owners", GoogleLoginInfo.StrMailAddress)));
                        else
                            q.Add(new KeyValuePair<string, string>("q", string.Format("mimeType='application/vnd.google-apps.folder' and trashed = false and  visibility= 'limited' and name='WorldCard' and '{0}' in owners", GoogleLoginInfo.StrMailAddress)));

                        // Limits each returned file to the properties FileEntity maps, plus the
                        // paging token.
                        q.Add(new KeyValuePair<string, string>("fields", "kind,nextPageToken,files(id, name,parents,mimeType,kind,description)"));
                        if (!string.IsNullOrEmpty(currPageToken))
                            q.Add(new KeyValuePair<string, string>("pageToken", currPageToken));
                        // Joins escaped pairs, sending a key alone when its value is empty; for
                        // example a token abc becomes &pageToken=abc, and a space inside q becomes
                        // %20.
                        queryUrl.Append(string.Join("&", q.Select(x => string.IsNullOrEmpty(x.Value) ? Uri.EscapeDataString(x.Key) : string.Format("{0}={1}", Uri.EscapeDataString(x.Key), Uri.EscapeDataString(x.Value))).ToArray()));

                        documentRequest = WebRequest.Create(queryUrl.ToString());
                        documentRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "application/json;charset=UTF-8");
                        documentRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                        documentRequest.ContentType = "application/json";
                        documentRequest.Method = "GET";

                        HttpWebResponse resp1 = (HttpWebResponse)documentRequest.GetResponse();
                        // Each page overwrites StatusCode, so after paging it holds the last
                        // page's status.
                        rtn.StatusCode = resp1.StatusCode;
                        if (resp1.StatusCode == HttpStatusCode.OK)
                        {
                            System.IO.Stream ccStream = resp1.GetResponseStream();
                            System.IO.StreamReader sr = new System.IO.StreamReader(ccStream);
                            string str = sr.ReadToEnd();
                            if (!string.IsNullOrEmpty(str))
                            {
                                FileList fl = JsonConvert.DeserializeObject<FileList>(str);
                                if (fl != null)
                                {
                                    // Taken before scanning, so the loop moves to the next page
                                    // unless a match clears it below.
                                    currPageToken = fl.nextPageToken;
                                    foreach (var f in fl.files)
                                    {
                                        // Exact, case-sensitive ordinal comparison; the first
                                        // matching folder wins.
                                        if (f.name.Equals(folderName))
                                        {
                                            targetFolderEntity = f;
                                            // Clearing the token ends the do-while after this
                                            // page.
                                            currPageToken = null;
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        resp1.Close();                       
                        rtn.Success = true;

                    } while (!string.IsNullOrEmpty(currPageToken));

                }
                catch (WebException wex)
                {
                    rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);

                }
                catch (Exception e)
                {
                    rtn.Success = false;
                    rtn.Error = e.Message;
                }

                return rtn;
            }


            /// <summary>
            /// Looks for a folder named folderName directly inside parentID, with isDelete picking
            /// trashed or untrashed ones. A single request is sent and only its first page of
            /// results is scanned; StatusCode is never copied, so it keeps the Accepted default.
            /// </summary>
            public DriveRestApiResult CheckParentExist(string folderName, string parentID, out FileEntity targetFolderEntity, Boolean isDelete = false)
            {
                DriveRestApiResult rtn = new DriveRestApiResult();
                targetFolderEntity = null;

                try
                {
                    WebRequest documentRequest = null;
                    if (isDelete)
                        documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/files?q=mimeType='application/vnd.google-apps.folder' and trashed = true and '" + parentID + "' in parents");
                    else
                        documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/files?q=mimeType='application/vnd.google-apps.folder' and trashed = false and '" + parentID + "' in parents");

                    documentRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "application/json;charset=UTF-8");
                    documentRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                    documentRequest.ContentType = "application/json";
                    documentRequest.Method = "GET";

                    HttpWebResponse resp1 = (HttpWebResponse)documentRequest.GetResponse();
                    if (resp1.StatusCode == HttpStatusCode.OK)
                    {
                        System.IO.Stream ccStream = resp1.GetResponseStream();
                        System.IO.StreamReader sr = new System.IO.StreamReader(ccStream);
                        string str = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(str))
                        {
                            FileList fl = JsonConvert.DeserializeObject<FileList>(str);
                            if (fl != null)
                            {
                                // Exact, case-sensitive match; the first folder with this name
                                // wins.
                                foreach (var f in fl.files)
                                {
                                    if (f.name.Equals(folderName))
                                    {
                                        targetFolderEntity = f;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    resp1.Close();                
                    rtn.Success = true;

                }
                catch (WebException wex)
                {
                    rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);

                }
                catch (Exception e)
                {
                    rtn.Success = false;
                    rtn.Error = e.Message;
                }

                return rtn;
            }


            /// <summary>
            /// Pages through all trashed or untrashed files in the drive space and looks for one
            /// whose id equals fileID. Unlike the folder lookups, Success turns true only on a
            /// match, so false with no ErrorEntity means the id was not listed; UpdateFile relies
            /// on this to decide whether to delete.
            /// </summary>
            public DriveRestApiResult CheckFileExist(string fileID, out FileEntity targetFolderEntity, Boolean isDelete = false)
            {
                DriveRestApiResult rtn = new DriveRestApiResult();
                targetFolderEntity = null;
                string currPageToken = null;

                try
                {
                    do  
                    { 
                        WebRequest documentRequest = null;
                        // The first request carries no pageToken; later ones append the escaped
                        // token from the previous page.
                        if (string.IsNullOrEmpty(currPageToken))
                        {                            
                            if (isDelete)
                                documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/files?q=trashed = true & spaces = 'drive'");
                            else
                                documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/files?q=trashed = false & spaces = 'drive'");
                        }
                        else {                            
                            if (isDelete)
                                documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/files?q=trashed = true & spaces = 'drive'&pageToken=" + Uri.EscapeDataString(currPageToken));
                            else
                                documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/files?q=trashed = false & spaces = 'drive'&pageToken=" + Uri.EscapeDataString(currPageToken));
                        }
                                                
                        documentRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "application/json;charset=UTF-8");
                        documentRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                        documentRequest.ContentType = "application/json";
                        documentRequest.Method = "GET";

                        HttpWebResponse resp1 = (HttpWebResponse)documentRequest.GetResponse();
                        rtn.StatusCode = resp1.StatusCode;
                        if (resp1.StatusCode == HttpStatusCode.OK)
                        {
                            System.IO.Stream ccStream = resp1.GetResponseStream();
                            System.IO.StreamReader sr = new System.IO.StreamReader(ccStream);
                            string str = sr.ReadToEnd();
                            if (!string.IsNullOrEmpty(str))
                            {
                                FileList fl = JsonConvert.DeserializeObject<FileList>(str);
                                if (fl != null)
                                {
                                    // A match leaves the token in place, so paging continues to
                                    // the last page while the found entity stays set.
                                    currPageToken = fl.nextPageToken;
                                    foreach (var f in fl.files)
                                    {
                                        if (f.id.Equals(fileID))
                                        {
                                            targetFolderEntity = f;
                                            rtn.Success = true;
                                            break;
                                        }
                                    }
                                }
                            }


                        }
                        resp1.Close();

                    } while (!string.IsNullOrEmpty(currPageToken));
                }
                catch (WebException wex)
                {
                    rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);

                }
                catch (Exception e)
                {
                    rtn.Success = false;
                    rtn.Error = e.Message;
                }

                return rtn;
            }

            /// <summary>
            /// DeleteFolder and DeleteFile send the same request, since folders are addressed by
            /// file id in this API.
            /// </summary>
            public DriveRestApiResult DeleteFolder(string folderID)
            {
                return DeleteGoolgeDriveFile(folderID);

            }
            public DriveRestApiResult DeleteFile(string folderID)
            {
                return DeleteGoolgeDriveFile(folderID);
            }


            /// <summary>
            /// Only a 204 No Content reply counts as Success; other statuses that don't throw give
            /// false with StatusCode set.
            /// </summary>
            private DriveRestApiResult DeleteGoolgeDriveFile(string id)
            {
                DriveRestApiResult rtn = new DriveRestApiResult();

                try
                {
                    WebRequest documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/files/" + id);
                    documentRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "application/json;charset=UTF-8");
                    documentRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                    documentRequest.ContentType = "application/json";
                    documentRequest.Method = "DELETE";

                    HttpWebResponse resp1 = (HttpWebResponse)documentRequest.GetResponse();
                    rtn.StatusCode = resp1.StatusCode;
                    if (resp1.StatusCode == HttpStatusCode.NoContent)
                        rtn.Success = true;
                    else
                        rtn.Success = false;


                    resp1.Close();



                }
                catch (WebException wex)
                {
                    rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);

                }
                catch (Exception e)
                {
                    rtn.Success = false;
                    rtn.Error = e.Message;
                }
                return rtn;
            }

            /// <summary>
            /// Downloads the file content into savePath; alt=media asks Drive for the bytes rather
            /// than the metadata JSON.
            /// </summary>
            public DriveRestApiResult DownloadFile(string fileID, string savePath)
            {
                DriveRestApiResult rtn = new DriveRestApiResult();
                try
                {
                    WebRequest documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/files/" + fileID + "?alt=media");
                    documentRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "application/json;charset=UTF-8");
                    documentRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                    documentRequest.ContentType = "application/json";
                    documentRequest.Method = "GET";

                    HttpWebResponse resp1 = (HttpWebResponse)documentRequest.GetResponse();
                    rtn.StatusCode = resp1.StatusCode;

                    // Non-200 replies that don't throw leave Success false and write nothing to
                    // savePath.
                    if (resp1.StatusCode == HttpStatusCode.OK)
                    {

                        using (Stream remoteStream = resp1.GetResponseStream())
                        {
                            // File.Create creates savePath or truncates an existing file there.
                            using (Stream localStream = File.Create(savePath))
                            {
                                byte[] buffer = new byte[4096];
                                int bytesRead;
                                // Copies in 4096-byte chunks until Read returns 0; the final write
                                // of 0 bytes does nothing.
                                do
                                {
                                    bytesRead = remoteStream.Read(buffer, 0, buffer.Length);
                                    localStream.Write(buffer, 0, bytesRead);
                                } while (bytesRead != 0);
                                localStream.Close();
                            }
                            remoteStream.Close();
                            rtn.Success = true;
                        }
                    }
                    else
                        rtn.Success = false;

                    resp1.Close();


                }
                catch (WebException wex)
                {
                    rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);

                }
                catch (Exception e)
                {
                    rtn.Success = false;
                    rtn.Error = e.Message;
                }


                return rtn;

            }



            /// <summary>
            /// Uploads a local JPEG into the Images subfolder of the target folder, keeping the
            /// file's own name. It finds or creates the target folder, then finds or creates Images
            /// under it, and sends the upload only if the last folder step succeeded. On success
            /// uploadFileEntity holds the created file's metadata, including its new id.
            /// </summary>
            public DriveRestApiResult UploadFile(string filePath, out FileEntity uploadFileEntity)
            {
                uploadFileEntity = null;

                FileEntity folderFileEntity = null;
                FileEntity folderFileEntity2 = null;


                // A failed lookup and a missing folder are handled alike: both lead to
                // CreateFolder.
                DriveRestApiResult rtn = this.CheckFolderExist(this.mTargetFolderName, out folderFileEntity2, false);
                if (!rtn.Success || folderFileEntity2 == null)
                {
                    rtn = this.CreateFolder(this.mTargetFolderName, out folderFileEntity2);
                    if (!rtn.Success)
                        return rtn;
                }

                // rtn is replaced here, so the upload decision below depends on the Images lookup
                // or creation, not on the top-folder step.
                if (rtn.Success && folderFileEntity2 != null)
                    rtn = this.CheckParentExist("Images", folderFileEntity2.id, out folderFileEntity, false);

                // Runs both when Images was not found and when the lookup failed, so a failed
                // lookup also leads to creating a subfolder.
                if (folderFileEntity == null)
                {
                    var parants = new string[] { folderFileEntity2.id };
                    // The new Images folder gets the target folder's id as its only parent.
                    rtn = this.CreateFolder("Images", out folderFileEntity, parants);
                }


                if (rtn.Success)
                {

                    try
                    {
                        string folderID = folderFileEntity.id;
                        // Separates the multipart parts; it must match the boundary named in
                        // ContentType and must not occur inside the JSON or image bytes.
                        string boundaryStr = "foo_bar_baz";

                        // uploadType=multipart sends metadata and content together in one request.
                        WebRequest documentRequest = WebRequest.Create("https://www.googleapis.com/upload/drive/v3/files?uploadType=multipart");
                        documentRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                        documentRequest.Method = "POST";
                        documentRequest.ContentType = "multipart/related; boundary=\"" + boundaryStr + "\"";

                        System.IO.Stream reqStream = documentRequest.GetRequestStream();
                        // Body layout: --boundary, JSON part header, metadata JSON, --boundary,
                        // image part header, raw JPEG bytes, then --boundary-- as the closing
                        // delimiter.
                        string jsonData = string.Format("--{0}\r\nContent-Type: {1}\r\n\r\n", boundaryStr, "application/json; charset=UTF-8");
                        reqStream.Write(Encoding.UTF8.GetBytes(jsonData), 0, Encoding.UTF8.GetByteCount(jsonData));

                        System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                        FileEntity fe = new FileEntity();
                        // Drive stores the file under its local name, so a full path ending in
                        // photo.jpg is stored as photo.jpg with the Images folder as its parent.
                        fe.name = fi.Name;
                        fe.parents = new string[] { folderID };
                        fe.mimeType = "image/jpeg";
                        string fileDataStr = Newtonsoft.Json.JsonConvert.SerializeObject(fe);
                        byte[] fileBA = Encoding.UTF8.GetBytes(fileDataStr);
                        reqStream.Write(fileBA, 0, fileBA.Length);


                        // The leading CRLF ends the JSON part before the next delimiter.
                        string imageDataStr = string.Format("\r\n--{0}\r\nContent-Type: {1}\r\n\r\n", boundaryStr, "image/jpeg");
                        reqStream.Write(Encoding.UTF8.GetBytes(imageDataStr), 0, Encoding.UTF8.GetByteCount(imageDataStr));

                        // The whole file is read into memory before writing, so its size bounds
                        // memory use.
                        byte[] ba = System.IO.File.ReadAllBytes(filePath);
                        reqStream.Write(ba, 0, ba.Length);

                        string trailer = "\r\n--" + boundaryStr + "--\r\n";
                        reqStream.Write(Encoding.UTF8.GetBytes(trailer), 0, Encoding.UTF8.GetByteCount(trailer));

                        reqStream.Close();
                        HttpWebResponse resp1 = (HttpWebResponse)documentRequest.GetResponse();
                        rtn.StatusCode = resp1.StatusCode;
                        // Success requires both a 200 status and a non-empty body to parse.
                        if (resp1.StatusCode == HttpStatusCode.OK)
                        {
                            reqStream = resp1.GetResponseStream();
                            System.IO.StreamReader sr = new System.IO.StreamReader(reqStream);
                            string str = sr.ReadToEnd();


                            if (!string.IsNullOrEmpty(str))
                            {
                                uploadFileEntity = JsonConvert.DeserializeObject<FileEntity>(str);
                                rtn.Success = true;
                            }
                            else
                            {
                                rtn.Success = false;
                            }

                        }
                        else
                        {
                            rtn.Success = false;
                        }
                        // reqStream was reassigned to the response stream above, so this closes
                        // the response body.
                        reqStream.Close();
                        resp1.Close();


                    }
                    catch (WebException wex)
                    {
                        // The exception message replaces any Error text, and Success is forced
                        // false before the quota check.
                        rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);
                        rtn.Error = wex.Message;
                        rtn.Success = false;

                        System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                        UserInfoEntity userInfoEntity = null;
                        // Quota is read through GoogleLoginInfo.DriveRestApi rather than this
                        // instance.
                        GoogleLoginInfo.DriveRestApi.GetUserAbout(out userInfoEntity);
                        if (userInfoEntity != null)
                        {
                            // Example: limit 1000, usage 900 and a file of length 200 give 100 <
                            // 200, so Error becomes GOOGLE_DRIVE_NOT_ENOUGH_SPACE; otherwise the
                            // WebException message stays in Error.
                            if (userInfoEntity.storageQuota.limit - userInfoEntity.storageQuota.usage < fi.Length)
                            {
                                rtn.Success = false;
                                rtn.Error = "GOOGLE_DRIVE_NOT_ENOUGH_SPACE";
                                return rtn;
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        rtn.Success = false;
                        rtn.Error = e.Message;
                    }
                }

                return rtn;
            }


        /// <summary>
        /// Same folder steps and multipart layout as UploadFile, but the whole body is built in
        /// memory, gzip-compressed and sent with Content-Encoding gzip, the file is always named
        /// CardImage.jpg, the proxy is bypassed, and progress is logged at INFO level.
        /// </summary>
        public DriveRestApiResult UploadFilebyGZip(string filePath, out FileEntity uploadFileEntity)
        {
            uploadFileEntity = null;

            FileEntity folderFileEntity = null;
            FileEntity folderFileEntity2 = null;


            DriveRestApiResult rtn = this.CheckFolderExist(this.mTargetFolderName, out folderFileEntity2, false);
                WSSystem.GetSystem().WriteLog("GoogleDrive", LOG_LEVEL.INFO, "Run UploadFilebyGZip()");
            if (!rtn.Success || folderFileEntity2 == null)
            {
                rtn = this.CreateFolder(this.mTargetFolderName, out folderFileEntity2);
                if (!rtn.Success)
                    return rtn;
            }
                WSSystem.GetSystem().WriteLog("GoogleDrive", LOG_LEVEL.INFO, "CreateFolder() result: " + rtn.Success.ToString());
                if (rtn.Success && folderFileEntity2 != null)
                    rtn = this.CheckParentExist("Images", folderFileEntity2.id, out folderFileEntity, false);
                WSSystem.GetSystem().WriteLog("GoogleDrive", LOG_LEVEL.INFO, "CheckParentExist() result: " + rtn.Success.ToString());

            if (folderFileEntity == null)
            {
                var parants = new string[] { folderFileEntity2.id };
                rtn = this.CreateFolder("Images", out folderFileEntity, parants);
                    WSSystem.GetSystem().WriteLog("GoogleDrive", LOG_LEVEL.INFO, "CreateFolder() folderFileEntity result: " + rtn.Success.ToString());

                }


            if (rtn.Success)
            {

                try
                {
                    string folderID = folderFileEntity.id;
                    string boundaryStr = "foo_bar_baz";

                    WebRequest documentRequest = WebRequest.Create("https://www.googleapis.com/upload/drive/v3/files?uploadType=multipart");
                        // A null Proxy makes the request go directly, skipping any system proxy.
                        documentRequest.Proxy = null;
                        documentRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                        documentRequest.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
                        // Tells the server the body is gzip data, which matches the output of
                        // CreateGZipByteList sent below.
                        documentRequest.Headers.Add(HttpRequestHeader.ContentEncoding, "gzip");
                        documentRequest.Method = "POST";
                        documentRequest.ContentType = "multipart/related; boundary=\"" + boundaryStr + "\"";

                        // Collects every part byte by byte so the complete multipart body can be
                        // compressed as one gzip stream; the request stream is opened early but
                        // written only once at the end.
                        var allBytes = new List<byte>();
                        byte[] byteArrayForB = null;

                        System.IO.Stream reqStream = documentRequest.GetRequestStream();
                        string jsonData = string.Format("--{0}\r\nContent-Type: {1}\r\n\r\n", boundaryStr, "application/json; charset=UTF-8");
                        byteArrayForB = Encoding.UTF8.GetBytes(jsonData);
                        foreach (byte b in byteArrayForB) allBytes.Add(b);

                        System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                        FileEntity fe = new FileEntity();
                        // Every upload from this method gets this fixed name, so the Images folder
                        // can hold several files named CardImage.jpg, told apart only by id.
                        fe.name = "CardImage.jpg";
                        fe.parents = new string[] { folderID };
                        fe.mimeType = "image/jpeg";
                        string fileDataStr = Newtonsoft.Json.JsonConvert.SerializeObject(fe);
                        byte[] fileBA = Encoding.UTF8.GetBytes(fileDataStr);
                        foreach (byte b in fileBA) allBytes.Add(b);

                        string imageDataStr = string.Format("\r\n--{0}\r\nContent-Type: {1}\r\n\r\n", boundaryStr, "image/jpeg");
                        byteArrayForB = Encoding.UTF8.GetBytes(imageDataStr);
                        foreach (byte b in byteArrayForB) allBytes.Add(b);

                        byte[] ba = System.IO.File.ReadAllBytes(filePath);
                        foreach (byte b in ba) allBytes.Add(b);

                        string trailer = "\r\n--" + boundaryStr + "--\r\n";
                        byteArrayForB = Encoding.UTF8.GetBytes(trailer);
                        foreach (byte b in byteArrayForB) allBytes.Add(b);

                        byteArrayForB = allBytes.ToArray();
                        // The gzip covers the boundaries and part headers too, not only the image
                        // bytes.
                        byte[] gzippedData = CreateGZipByteList(byteArrayForB);

                        // All compressed bytes are written in one call just before GetResponse
                        // sends the request.
                        reqStream.Write(gzippedData, 0, gzippedData.Length);
                        reqStream.Close();
                        HttpWebResponse resp1 = (HttpWebResponse)documentRequest.GetResponse();
                        rtn.StatusCode = resp1.StatusCode;
                        if (resp1.StatusCode == HttpStatusCode.OK)
                        {
                            reqStream = resp1.GetResponseStream();
                            System.IO.StreamReader sr = new System.IO.StreamReader(reqStream);
                            string str = sr.ReadToEnd();


                            if (!string.IsNullOrEmpty(str))
                            {
                                uploadFileEntity = JsonConvert.DeserializeObject<FileEntity>(str);
                                rtn.Success = true;
                            }
                            else
                            {
                                rtn.Success = false;
                            }

                        }
                        else
                        {
                            rtn.Success = false;
                        }
                        reqStream.Close();
                        resp1.Close();

                    }
                    catch (WebException wex)
                    {
                        rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);
                        rtn.Error = wex.Message;
                        rtn.Success = false;

                        System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                           UserInfoEntity userInfoEntity = null;
                        // Same quota fallback as UploadFile, with the WebException message logged
                        // before the check.
                        GoogleLoginInfo.DriveRestApi.GetUserAbout(out userInfoEntity);
                        WSSystem.GetSystem().WriteLog("GoogleDrive", LOG_LEVEL.INFO, "UploadFilebyGZip() WebException: " + wex.Message);
                        if (userInfoEntity != null)
                        {
                            if (userInfoEntity.storageQuota.limit - userInfoEntity.storageQuota.usage < fi.Length)
                            {
                                rtn.Success = false;
                                rtn.Error = "GOOGLE_DRIVE_NOT_ENOUGH_SPACE";
                                    WSSystem.GetSystem().WriteLog("GoogleDrive", LOG_LEVEL.INFO, "UploadFilebyGZip() WebException: GOOGLE_DRIVE_NOT_ENOUGH_SPACE");
                                    return rtn;
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        rtn.Success = false;
                        rtn.Error = e.Message;
                            WSSystem.GetSystem().WriteLog("GoogleDrive", LOG_LEVEL.INFO, "UploadFilebyGZip() Exception: " + e.Message);
                        }
            }

            return rtn;
        }

        /// <summary>
        /// Compresses a byte array into a complete gzip stream held in memory.
        /// </summary>
        private byte[] CreateGZipByteList(byte[] bytes)
        {
            using (var outputStream = new MemoryStream())
            {
                // leaveOpen true lets the GZipStream be disposed first, which flushes its last
                // block and trailer, while the MemoryStream stays readable; reading before that
                // disposal would yield truncated data.
                using (var zipStream = new System.IO.Compression.GZipStream(outputStream, System.IO.Compression.CompressionMode.Compress, true))
                {
                    zipStream.Write(bytes, 0, bytes.Length);
                }

                // Rewinds so Read copies from the start; MemoryStream.Read returns every remaining
                // byte when the buffer is that large.
                outputStream.Position = 0;
                byte[] bytes2 = new byte[outputStream.Length];
                outputStream.Read(bytes2, 0, bytes2.Length);

                return bytes2;
            }
        }

        /// <summary>
        /// Fetches the account and storage quota. Success is true only for a 200 reply with a
        /// non-empty body, and userInfoEntity stays null otherwise.
        /// </summary>
        public DriveRestApiResult GetUserAbout(out UserInfoEntity userInfoEntity)
            {
                userInfoEntity = null;
                DriveRestApiResult rtn = new DriveRestApiResult();
                rtn.Success = false;
                try
                {

                    // fields limits the reply to the user and storageQuota objects; alt=json and
                    // prettyPrint=false ask for compact JSON.
                    WebRequest documentRequest = WebRequest.Create("https://www.googleapis.com/drive/v3/about?alt=json&prettyPrint=false&fields=user, storageQuota");
                    documentRequest.Headers.Add(HttpRequestHeader.AcceptLanguage, "application/json;charset=UTF-8");
                    documentRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + this.mAccessToken);
                    documentRequest.ContentType = "application/json";
                    documentRequest.Method = "GET";

                    HttpWebResponse resp1 = (HttpWebResponse)documentRequest.GetResponse();
                    rtn.StatusCode = resp1.StatusCode;
                    if (resp1.StatusCode == HttpStatusCode.OK)
                    {
                        System.IO.Stream ccStream = resp1.GetResponseStream();
                        System.IO.StreamReader sr = new System.IO.StreamReader(ccStream);
                        string str = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(str))
                        {
                            userInfoEntity = JsonConvert.DeserializeObject<UserInfoEntity>(str);
                            rtn.Success = true;
                        }
                    }
                    resp1.Close();
                }
                catch (WebException wex)
                {
                    rtn.ErrorEntity = this.GetErrorEntityOnWebException(wex);

                }
                catch (Exception e)
                {
                    rtn.Success = false;
                    rtn.Error = e.Message;
                }

                return rtn;
            }




            /// <summary>
            /// Replaces a file by deleting it by id when it is listed, then uploading filePath
            /// through UploadFilebyGZip. The upload runs even when the id was not found or the
            /// delete failed, and only the upload's result is returned; the new file has a new id,
            /// returned in uploadFileEntity, so callers must store it in place of fileID.
            /// </summary>
            public DriveRestApiResult UpdateFile(string filePath, string fileID, out FileEntity uploadFileEntity)
            {
                //ファイルはDELETE/INSERTで
                FileEntity folderFileEntity = null;
                DriveRestApiResult rtn = null;

                // CheckFileExist is true only on a match, so an unknown id skips the delete.
                rtn = this.CheckFileExist(fileID, out folderFileEntity, false);
                if (rtn.Success)
                {
                    rtn = this.DeleteFile(fileID);
                }

                return this.UploadFilebyGZip(filePath, out uploadFileEntity);
            }


            /// <summary>
            /// Requests built after this call use the new access token.
            /// </summary>
            public void UpdateToken(string accessToken, string refreshToken)
            {
                this.mAccessToken = accessToken;
                this.mRefreshToken = refreshToken;
            }
        }
    }
}
