/*
 * Part of the stand-in for the Salesforce REST client (Salesforce.Common), which no registry serves.
 * LocalOrg plays the org's server on this machine. It keeps the org in JSON files under one folder,
 * the SALESFORCE_LOCAL_ORG environment variable or else LocalApplicationData\SalesforceLocalOrg:
 * schema.json (object -> field -> "r" or "rw", seeded from the one shipped here), one <Object>.json
 * record list per object and tokens.json (refresh token -> user). Sessions live in memory. The GET
 * resources are also served over HTTP at a loopback address, for callers with their own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Salesforce.Common.Models.Json;

namespace Salesforce.Common
{
    public class LocalOrg
    {
        private const int DailyApiMax = 15000;
        private const int DataStorageMaxMB = 5;
        private static readonly string[] Versions = Enumerable.Range(20, 18).Select(v => v + ".0").ToArray();
        private static readonly Regex Soql = new Regex(
            @"^\s*select\s+(?<fields>.+?)\s+from\s+(?<object>\w+)(\s+where\s+(?<field>\w+)\s*=\s*'(?<value>(\\.|[^'\\])*)')?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Dictionary<string, LocalOrg> orgs = new Dictionary<string, LocalOrg>();

        private readonly string folder;
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly HttpListener listener = new HttpListener();
        private DateTime requestDay;
        private int requestCount;

        public string Url { get; }

        public static LocalOrg Open()
        {
            string folder = Environment.GetEnvironmentVariable("SALESFORCE_LOCAL_ORG");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "SalesforceLocalOrg");
            }
            lock (orgs)
            {
                LocalOrg org = orgs.Values.FirstOrDefault(o => o.folder == folder);
                if (org == null)
                {
                    org = new LocalOrg(folder);
                    orgs[org.Url] = org;
                }
                return org;
            }
        }

        public static LocalOrg At(Uri address)
        {
            lock (orgs)
            {
                if (orgs.TryGetValue(address.GetLeftPart(UriPartial.Authority), out LocalOrg org))
                {
                    return org;
                }
            }
            throw new ForceException(Error.NotFound, "No org at " + address, HttpStatusCode.NotFound);
        }

        private LocalOrg(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            string schema = Path.Combine(folder, "schema.json");
            if (!File.Exists(schema))
            {
                using (Stream stream = typeof(LocalOrg).Assembly.GetManifestResourceStream("schema.json"))
                using (FileStream file = File.Create(schema))
                {
                    stream.CopyTo(file);
                }
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                string body;
                try
                {
                    body = Get(context.Request.Url.AbsolutePath, null).ToString();
                }
                catch (ForceException e)
                {
                    context.Response.StatusCode = (int)e.HttpStatusCode;
                    body = new JObject { ["error"] = e.Error.ToString(), ["error_description"] = e.Message }.ToString();
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public string SignIn(string user)
        {
            string token = Guid.NewGuid().ToString("N");
            lock (this)
            {
                sessions[token] = user;
            }
            return token;
        }

        public string IssueRefreshToken(string user)
        {
            string token = Guid.NewGuid().ToString("N");
            lock (this)
            {
                JObject tokens = Read("tokens.json", "{}") as JObject;
                tokens[token] = user;
                Write("tokens.json", tokens);
            }
            return token;
        }

        public string Redeem(string refreshToken)
        {
            lock (this)
            {
                string user = (string)(Read("tokens.json", "{}") as JObject)[refreshToken ?? ""];
                return user ?? throw new ForceAuthException(Error.InvalidGrant, "expired access/refresh token");
            }
        }

        /// <summary>
        /// Answers a GET: the version list, and for a signed-in caller an API version's resources,
        /// limits, object list, object description and the user's info.
        /// </summary>
        public JToken Get(string path, string accessToken)
        {
            string route = path.Trim('/');
            string[] parts = route.Split('/');
            lock (this)
            {
                if (route == "services/data")
                {
                    return new JArray(Versions.Select(v => new JObject
                        { ["label"] = "v" + v, ["url"] = "/services/data/v" + v, ["version"] = v }));
                }
                string user = Session(accessToken);
                if (route == "services/oauth2/userinfo")
                {
                    return new JObject
                    {
                        ["user_id"] = user,
                        ["organization_id"] = Path.GetFileName(folder),
                        ["preferred_username"] = user,
                        ["name"] = user,
                        ["email"] = user,
                    };
                }
                if (parts.Length < 3 || parts[0] != "services" || parts[1] != "data" ||
                    !Versions.Contains(parts[2].TrimStart('v')))
                {
                    throw new ForceException(Error.NotFound, "No resource " + path, HttpStatusCode.NotFound);
                }
                JObject schema = (JObject)Read("schema.json", "{}");
                switch (string.Join("/", parts.Skip(3)))
                {
                    case "":
                        string root = "/services/data/" + parts[2] + "/";
                        return new JObject
                        {
                            ["sobjects"] = root + "sobjects",
                            ["query"] = root + "query",
                            ["identity"] = Url + "/services/oauth2/userinfo",
                        };
                    case "limits":
                        long bytes = Directory.GetFiles(folder).Sum(f => new FileInfo(f).Length);
                        return new JObject
                        {
                            ["DailyApiRequests"] = new JObject { ["Max"] = DailyApiMax, ["Remaining"] = DailyApiMax - requestCount },
                            ["DataStorageMB"] = new JObject
                                { ["Max"] = DataStorageMaxMB, ["Remaining"] = DataStorageMaxMB - (int)(bytes >> 20) },
                        };
                    case "sobjects":
                        return new JObject
                            { ["sobjects"] = new JArray(schema.Properties().Select(p => new JObject { ["name"] = p.Name })) };
                    case string _ when parts.Length == 6 && parts[3] == "sobjects" && parts[5] == "describe":
                        return new JObject
                        {
                            ["fields"] = new JArray(Fields(schema, parts[4], Error.NotFound).Properties().Select(f => new JObject
                            {
                                ["name"] = f.Name,
                                ["custom"] = f.Name.EndsWith("__c"),
                                ["createable"] = (string)f.Value == "rw",
                                ["updateable"] = (string)f.Value == "rw",
                            })),
                        };
                }
                throw new ForceException(Error.NotFound, "No resource " + path, HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// Runs "SELECT fields | count() FROM Object [WHERE Field = 'value']" and returns the number
        /// of matching records and, unless counting, the selected fields of each.
        /// </summary>
        public (int, JArray) Query(string soql, string accessToken)
        {
            lock (this)
            {
                Session(accessToken);
                Match m = Soql.Match(soql ?? "");
                if (!m.Success)
                {
                    throw new ForceException(Error.MalformedQuery, "Cannot read query: " + soql);
                }
                string objectName = m.Groups["object"].Value;
                JObject fields = Fields((JObject)Read("schema.json", "{}"), objectName, Error.MalformedQuery);
                IEnumerable<JToken> rows = Read(objectName + ".json", "[]");
                if (m.Groups["field"].Success)
                {
                    string field = Field(fields, m.Groups["field"].Value);
                    string value = Regex.Replace(m.Groups["value"].Value, @"\\(.)", "$1");
                    rows = rows.Where(r => (string)r[field] == value);
                }
                List<JToken> found = rows.ToList();
                string[] select = m.Groups["fields"].Value.Split(',').Select(s => s.Trim()).ToArray();
                if (select.Length == 1 && select[0].Equals("count()", StringComparison.OrdinalIgnoreCase))
                {
                    return (found.Count, new JArray());
                }
                string[] names = select.Select(s => Field(fields, s)).ToArray();
                return (found.Count, new JArray(found.Select(r => new JObject(names.Select(n => new JProperty(n, r[n]))))));
            }
        }

        public string Create(string objectName, JObject values, string accessToken)
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 18);
            string now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
            Change(objectName, null, accessToken, values, records =>
            {
                JObject record = new JObject { ["Id"] = id, ["CreatedDate"] = now };
                records.Add(record);
                return record;
            });
            return id;
        }

        public void Update(string objectName, string id, JObject values, string accessToken)
        {
            Change(objectName, id, accessToken, values, records => records.First(r => (string)r["Id"] == id));
        }

        public void Delete(string objectName, string id, string accessToken)
        {
            Change(objectName, id, accessToken, null, records =>
            {
                records.First(r => (string)r["Id"] == id).Remove();
                return null;
            });
        }

        /// <summary>
        /// Checks the object, the record and the fields, lets change pick or add the record, writes
        /// the values into it with a new LastModifiedDate and saves the object's records.
        /// </summary>
        private void Change(string objectName, string id, string accessToken, JObject values, Func<JArray, JToken> change)
        {
            lock (this)
            {
                Session(accessToken);
                JObject fields = Fields((JObject)Read("schema.json", "{}"), objectName, Error.NotFound);
                JArray records = (JArray)Read(objectName + ".json", "[]");
                if (id != null && !records.Any(r => (string)r["Id"] == id))
                {
                    throw new ForceException(Error.NotFound, "No " + objectName + " " + id, HttpStatusCode.NotFound);
                }
                foreach (JProperty value in values?.Properties() ?? Enumerable.Empty<JProperty>())
                {
                    if ((string)fields[Field(fields, value.Name)] != "rw")
                    {
                        throw new ForceException(Error.InvalidField, "Field " + value.Name + " cannot be written");
                    }
                }
                JToken record = change(records);
                foreach (JProperty value in values?.Properties() ?? Enumerable.Empty<JProperty>())
                {
                    record[Field(fields, value.Name)] = value.Value;
                }
                if (record != null)
                {
                    record["LastModifiedDate"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                }
                Write(objectName + ".json", records);
            }
        }

        /// <summary>
        /// The signed-in user of an access token; every call but the version list needs one.
        /// </summary>
        private string Session(string accessToken)
        {
            if (requestDay != DateTime.UtcNow.Date)
            {
                requestDay = DateTime.UtcNow.Date;
                requestCount = 0;
            }
            requestCount++;
            if (accessToken != null && sessions.TryGetValue(accessToken, out string user))
            {
                return user;
            }
            throw new ForceException(Error.InvalidSessionId, "Session expired or invalid", HttpStatusCode.Unauthorized);
        }

        private static JObject Fields(JObject schema, string objectName, Error unknown)
        {
            return schema.Properties().FirstOrDefault(p => p.Name.Equals(objectName, StringComparison.OrdinalIgnoreCase))?.Value as JObject
                ?? throw new ForceException(unknown, "No object " + objectName,
                    unknown == Error.NotFound ? HttpStatusCode.NotFound : HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// The schema's spelling of a field name, which callers may write in any case.
        /// </summary>
        private static string Field(JObject fields, string name)
        {
            return fields.Properties().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.Name
                ?? throw new ForceException(Error.InvalidField, "No field " + name);
        }

        private JToken Read(string file, string empty)
        {
            string path = Path.Combine(folder, file);
            return JToken.Parse(File.Exists(path) ? File.ReadAllText(path) : empty);
        }

        private void Write(string file, JToken content)
        {
            File.WriteAllText(Path.Combine(folder, file), content.ToString());
        }
    }
}
