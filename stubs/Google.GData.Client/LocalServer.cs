/*
 * Part of the stand-in for Google's services, whose client id here is a placeholder: LocalServer plays,
 * on this machine, the servers that the add-on reaches with its own web requests: the browser sign-in
 * (the OAuth 2.0 consent page and token endpoint), the user-info endpoint and the Drive files API.
 * It listens on a free loopback port and registers itself with WebRequest for Google's hosts, so those
 * requests reach it; the add-on opens the consent page at the address such a request resolves to. The
 * first service that the add-on builds starts it. Sign-in is a plain stand-in: the page asks for the
 * store's account and password (LocalStore.SignIn). Tokens are kept in tokens.json and Drive files in
 * drive.json, both in the store's folder; authorization codes live in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Google.GData.Client
{
    internal class LocalServer : IWebRequestCreate
    {
        private static readonly string[] Hosts = { "https://accounts.google.com/", "https://oauth2.googleapis.com/", "https://www.googleapis.com/" };
        private static readonly object gate = new object();
        private static readonly Dictionary<string, string[]> codes = new Dictionary<string, string[]>();
        private static HttpListener listener;
        private static string address;

        /// <summary>Starts the server once and points Google's hosts at it.</summary>
        internal static void Start()
        {
            lock (gate)
            {
                if (listener != null)
                    return;
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                address = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                listener = new HttpListener();
                listener.Prefixes.Add(address);
                listener.Start();
                foreach (string host in Hosts)
                    WebRequest.RegisterPrefix(host, new LocalServer());
                Task.Run(Serve);
            }
        }

        /// <summary>A request to one of Google's hosts goes to the same path here.</summary>
        public WebRequest Create(Uri uri) => WebRequest.CreateHttp(address + uri.PathAndQuery.TrimStart('/'));

        private static async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                var _ = Task.Run(() => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string path = request.Url.AbsolutePath;
            try
            {
                byte[] body = ReadBody(request);
                if (path == "/o/oauth2/v2/auth")
                    Authorize(request, Encoding.UTF8.GetString(body), response);
                else if (path == "/token")
                    Write(response, IssueTokens(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body))));
                else
                {
                    string token = request.Headers["Authorization"]?.Replace("Bearer ", "")
                        ?? request.QueryString["access_token"] ?? request.QueryString["oauth_token"];
                    string user = UserOf("access", token);
                    if (user == null)
                        throw new LocalError(401, "invalid_token");
                    if (path == "/oauth2/v3/userinfo" || path == "/userinfo/v2/me")
                        Write(response, new JObject { ["email"] = user, ["name"] = user.Split('@')[0] });
                    else if (path.StartsWith("/drive/v3/") || path.StartsWith("/upload/drive/v3/"))
                        Drive(request, body, user, response);
                    else
                        throw new LocalError(404, "notFound");
                }
            }
            catch (Exception e)
            {
                response.StatusCode = e is LocalError error ? error.Status : 400;
                Write(response, new JObject { ["error"] = e.Message });
            }
        }

        /// <summary>The consent page: a sign-in form, then a redirect with a code, or with access_denied when the store refuses the pair.</summary>
        private static void Authorize(HttpListenerRequest request, string form, HttpListenerResponse response)
        {
            var query = request.QueryString;
            if (request.HttpMethod != "POST")
            {
                byte[] page = Encoding.UTF8.GetBytes("<html><body><form method='post'>E-mail <input name='email'/> Password <input name='password' type='password'/> <input type='submit' value='Sign in'/></form></body></html>");
                response.ContentType = "text/html; charset=utf-8";
                response.OutputStream.Write(page, 0, page.Length);
                response.Close();
                return;
            }
            var fields = HttpUtility.ParseQueryString(form);
            string user = fields["email"] ?? "";
            if (user.IndexOf('@') < 0)
                user += "@gmail.com";
            string result;
            try
            {
                LocalStore.SignIn(user, fields["password"]);
                string code = Guid.NewGuid().ToString("N");
                lock (gate)
                    codes[code] = new[] { user, query["redirect_uri"], query["code_challenge"] };
                result = "code=" + code;
            }
            catch (AuthenticationException)
            {
                result = "error=access_denied";
            }
            response.Redirect(query["redirect_uri"] + "?" + result + "&state=" + Uri.EscapeDataString(query["state"] ?? ""));
            response.Close();
        }

        /// <summary>Trades a code (with its redirect address and PKCE verifier) or a refresh token for tokens.</summary>
        private static JObject IssueTokens(System.Collections.Specialized.NameValueCollection form)
        {
            string user;
            var tokens = new JObject();
            if (form["grant_type"] == "authorization_code")
            {
                string[] grant;
                lock (gate)
                {
                    codes.TryGetValue(form["code"] ?? "", out grant);
                    codes.Remove(form["code"] ?? "");
                }
                if (grant == null || grant[1] != form["redirect_uri"] || grant[2] != Challenge(form["code_verifier"] ?? ""))
                    throw new LocalError(400, "invalid_grant");
                user = grant[0];
                tokens["refresh_token"] = NewToken("refresh", user);
            }
            else
            {
                user = UserOf("refresh", form["refresh_token"]) ?? throw new LocalError(400, "invalid_grant");
            }
            tokens["access_token"] = NewToken("access", user);
            tokens["token_type"] = "Bearer";
            tokens["expires_in"] = 3600;
            return tokens;
        }

        private static string Challenge(string verifier)
        {
            using (SHA256 sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))).Replace('+', '-').Replace('/', '_').TrimEnd('=');
        }

        private static string NewToken(string kind, string user)
        {
            string token = Guid.NewGuid().ToString("N");
            lock (gate)
            {
                JObject tokens = (JObject)Load("tokens.json", "{}");
                tokens[kind + ":" + token] = user;
                Save("tokens.json", tokens);
            }
            return token;
        }

        private static string UserOf(string kind, string token)
        {
            lock (gate)
                return (string)((JObject)Load("tokens.json", "{}"))[kind + ":" + token];
        }

        /// <summary>The Drive files API: list (filtered by the query's terms), create a folder, upload, read, download, delete, about.</summary>
        private static void Drive(HttpListenerRequest request, byte[] body, string user, HttpListenerResponse response)
        {
            lock (gate)
            {
                JArray files = (JArray)Load("drive.json", "[]");
                string path = request.Url.AbsolutePath;
                string id = path.StartsWith("/drive/v3/files/") ? path.Substring(16) : null;
                JObject file = (JObject)files.FirstOrDefault(f => (string)f["id"] == id);
                if (path == "/drive/v3/about")
                {
                    long usage = files.Sum(f => ((string)f["data"] ?? "").Length * 3L / 4);
                    long free = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(LocalStore.Folder))).AvailableFreeSpace;
                    Write(response, new JObject
                    {
                        ["kind"] = "drive#about",
                        ["user"] = new JObject { ["kind"] = "drive#user", ["displayName"] = user.Split('@')[0], ["me"] = true, ["emailAddress"] = user },
                        ["storageQuota"] = new JObject { ["limit"] = usage + free, ["usage"] = usage, ["usageInDrive"] = usage }
                    });
                    return;
                }
                if (id != null && file == null)
                    throw new LocalError(404, "notFound");
                if (request.HttpMethod == "GET" && id == null)
                {
                    string terms = Uri.UnescapeDataString(request.Url.Query);
                    IEnumerable<JToken> found = files;
                    foreach (Match term in Regex.Matches(terms, @"(mimeType|name)\s*=\s*'([^']*)'"))
                        found = found.Where(f => (string)f[term.Groups[1].Value] == term.Groups[2].Value);
                    foreach (Match term in Regex.Matches(terms, @"'([^']*)'\s+in\s+parents"))
                        found = found.Where(f => f["parents"] is JArray parents && parents.Any(p => (string)p == term.Groups[1].Value));
                    if (Regex.IsMatch(terms, @"trashed\s*=\s*true"))
                        found = Enumerable.Empty<JToken>();
                    Write(response, new JObject { ["kind"] = "drive#fileList", ["files"] = new JArray(found.Select(Entity)) });
                }
                else if (request.HttpMethod == "GET")
                {
                    if (request.QueryString["alt"] == "media")
                    {
                        byte[] data = Convert.FromBase64String((string)file["data"] ?? "");
                        response.OutputStream.Write(data, 0, data.Length);
                        response.Close();
                    }
                    else
                        Write(response, Entity(file));
                }
                else if (request.HttpMethod == "DELETE")
                {
                    files.Remove(file);
                    Save("drive.json", files);
                    response.StatusCode = 204;
                    response.Close();
                }
                else
                {
                    file = path.StartsWith("/upload/") ? Upload(request.ContentType, body) : JObject.Parse(Encoding.UTF8.GetString(body));
                    file["id"] = Guid.NewGuid().ToString("N");
                    file["kind"] = "drive#file";
                    files.Add(file);
                    Save("drive.json", files);
                    Write(response, Entity(file));
                }
            }
        }

        /// <summary>A multipart/related upload: the JSON metadata, then the content.</summary>
        private static JObject Upload(string contentType, byte[] body)
        {
            string boundary = "--" + Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value;
            // One character per byte, so the parts split without changing the content's bytes.
            Encoding latin1 = Encoding.GetEncoding(28591);
            string[] parts = latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None);
            byte[] Content(string part)
            {
                int start = part.IndexOf("\r\n\r\n") + 4;
                return latin1.GetBytes(part.Substring(start, part.Length - start - 2));
            }
            JObject file = JObject.Parse(Encoding.UTF8.GetString(Content(parts[1])));
            file["data"] = Convert.ToBase64String(Content(parts[2]));
            return file;
        }

        private static JObject Entity(JToken file)
        {
            JObject entity = (JObject)file.DeepClone();
            entity.Remove("data");
            return entity;
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var buffer = new MemoryStream())
            {
                Stream input = request.InputStream;
                if (request.Headers["Content-Encoding"] == "gzip")
                    input = new GZipStream(input, CompressionMode.Decompress);
                input.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static void Write(HttpListenerResponse response, JToken json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToString());
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static JToken Load(string name, string empty)
        {
            string file = Path.Combine(LocalStore.Folder, name);
            return JToken.Parse(File.Exists(file) ? File.ReadAllText(file) : empty);
        }

        private static void Save(string name, JToken json) => File.WriteAllText(Path.Combine(LocalStore.Folder, name), json.ToString());

        private class LocalError : Exception
        {
            public LocalError(int status, string message) : base(message) { Status = status; }

            public int Status { get; }
        }
    }
}
