/*
 * Runs Google's browser-based OAuth 2.0 authorization-code login with PKCE, then keeps the access
 * and refresh tokens it gets for the rest of the add-on. GetTokenAsync picks a free loopback port
 * and starts an HttpListener on it. It opens the consent page in the browser, waits for the one
 * redirect that carries code and state, answers the browser, and passes the code and verifier to
 * PerformCodeExchangeAsync. Later, RefreshTokenAsync trades a stored refresh token for a new
 * access token, and GetUserInfoAsync reads the account's name and e-mail. The listener field is
 * the only shared resource, and failures are written to the WSSystem log rather than thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;
using Newtonsoft.Json;
using WSBUtility;
using System.Web;
using WSBSystem;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace GoogleContactPlugin
{
    public class OAuthWrapper
    {
        /// <summary>
        /// Space-separated permissions requested at consent time; the token exchange sends an empty
        /// scope, so the granted set comes from this list alone.
        /// </summary>
        private const string SCOPE = "https://www.google.com/m8/feeds https://picasaweb.google.com/data/  https://www.googleapis.com/auth/userinfo.email https://www.googleapis.com/auth/drive profile";

        /// <summary>
        /// Tells the server that code_challenge is the base64url SHA-256 of the verifier, which is
        /// exactly how it is built in GetTokenAsync.
        /// </summary>
        private const string code_challenge_method = "S256";

        private const string authorizationEndpoint = "https://accounts.google.com/o/oauth2/v2/auth";
        private const string tokenRequestURI = "https://oauth2.googleapis.com/token";

        /// <summary>
        /// The one redirect listener; null whenever no login is waiting. StopListen is what clears
        /// it.
        /// </summary>
        private HttpListener listener = null;
        

        public string AccessToken { get; private set; }
        public string RefreshToken { get; private set; }

        /// <summary>
        /// Set to false at the start of each GetTokenAsync and to true there only when both tokens
        /// came back non-empty; RefreshTokenAsync leaves it unchanged.
        /// </summary>
        public bool Success { get; private set; }

        public OAuthWrapper(string clientId, string clientSecret)
        {
            Success = false;
            
            CLIENT_ID = clientId;
            CLIENT_SECRET = clientSecret;


        }
        public OAuthWrapper()
        {
            Success = false;

            CLIENT_ID = "YOUR_CLIENT_ID";
            CLIENT_SECRET = "YOUR_CLIENT_SECRET";

        }
        /// <summary>
        /// Can be called any number of times: it does nothing when no listener exists, and it nulls
        /// the field after stopping so the next login builds a fresh one. Errors from Stop only go
        /// to the console.
        /// </summary>
        public void StopListen()
        {
            if (listener != null)
            {
                try
                {
                    listener?.Stop();
                    listener = null;
                    Console.WriteLine("HTTP server stopped.");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                    
            }
        }
        /// <summary>
        /// Stops any earlier listener first, so a login still waiting in another call ends through
        /// the ObjectDisposedException branch. Results arrive through AccessToken, RefreshToken and
        /// Success rather than through the return value; early exits for listener errors, an error
        /// redirect, a missing code or state, or a state mismatch return false.
        /// </summary>
        public async Task<bool> GetTokenAsync()
        {
            StopListen();
            Success = false;
              
            string state = RandomDataBase64url(8);
            //Create Code Verifier    
            string code_verifier = RandomDataBase64url(32);
            // The verifier is 32 random bytes, giving 43 base64url characters, which is the
            // shortest verifier PKCE allows. Its 32-byte SHA-256 digest likewise encodes to a
            // 43-character challenge.
            string code_challenge = Base64urlencodeNoPadding(Sha256(code_verifier));

            try
            {
                

                // Creates an HttpListener to listen for requests on that redirect URI.
                string redirectURI = string.Format("http://localhost:{0}/", GetRandomUnusedPort());
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.INFO, "Prepare redirect to: " + redirectURI);
                // HttpListener prefixes must end in '/', and the same redirectURI string must be
                // sent again in the token exchange, so the listener prefix and both requests share
                // one value.
                listener = new HttpListener();
                listener.Prefixes.Add(redirectURI);
                // The listener starts before the browser opens, so the redirect cannot arrive at a
                // port nobody is listening on.
                listener.Start();

                // Creates the OAuth 2.0 authorization request.
                string authorizationRequest = string.Format("{0}?response_type=code&scope={6}&redirect_uri={1}&client_id={2}&state={3}&code_challenge={4}&code_challenge_method={5}",
                   authorizationEndpoint,
                   Uri.EscapeDataString(redirectURI),
                   CLIENT_ID,
                   state,
                   code_challenge,
                   code_challenge_method,
                   SCOPE);

                // Opens request in the browser, at the address that a web request to it reaches.
                System.Diagnostics.Process.Start(WebRequest.Create(authorizationRequest).RequestUri.AbsoluteUri);
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "Started browser process.");

                HttpListenerContext context;
                try
                {
                    // Takes the first request that reaches the port as the redirect, whatever its
                    // path; only one request is ever served.
                    context = await listener.GetContextAsync();
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "Got listner context.");
                    // The page shows a text from the host's UI strings and sends the browser on to
                    // google.com after one second.
                    string responseString = @"<html><head><meta http-equiv='refresh' content='1;url=https://google.com'></head><body>" + 
                        WSSystem.GetSystem().GetUIString("WSYSTEM.MLG", 58) + "</body></html>";
                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);

                    
                    // Writes the response.
                    HttpListenerResponse response = context.Response;
                    // The length is the UTF-8 byte count, not the character count, and it must be
                    // set before the first write sends the headers.
                    response.ContentLength64 = buffer.Length;
                    response.ContentType = "text/html; charset=utf-8";
                    Stream responseOutput = response.OutputStream;
                    await responseOutput.WriteAsync(buffer, 0, buffer.Length);
                    await responseOutput.FlushAsync();
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "Wrote result html.");

                    // Gives the browser time to receive the page before StopListen closes the
                    // listener and its open connections.
                    await Task.Delay(800);
                    StopListen();

                }
                catch (ObjectDisposedException)
                {
                    // Reached when StopListen runs while GetContextAsync is pending, for example
                    // because a second GetTokenAsync call started.
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.INFO, "TCP listener is disposed.");
                    return false;
                }
                catch (HttpListenerException ex)
                {
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "Http listener error: " + ex?.ToString());
                    return false;
                }


                

                // The server redirects with an error parameter (such as access_denied when the
                // user refuses consent) instead of a code.
                if(context.Request.QueryString.Get("error") != null)
                {
                    string log = "Oauth reques error: " + context.Request.QueryString.Get("error");
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.ERROR, log);
                    return false;
                }
               
                // extracts the code
                string code = context.Request.QueryString.Get("code");
                string incoming_state = context.Request.QueryString.Get("state");

                // Both values are needed: the code for the exchange and the state for the check
                // below.
                if(code == null || incoming_state == null)
                {
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "Oauth request does not give code!");
                    return false;
                }
                // The state must be the one made for this request, so a redirect that belongs to a
                // different request is rejected.
                if (incoming_state != state)
                {
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "Oauth reques state not match!");
                    return false;
                }

                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "PerformCodeExchangeAsync...");

                (AccessToken, RefreshToken) = await PerformCodeExchangeAsync(code, code_verifier, redirectURI);

                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "PerformCodeExchangeAsync...done.");

                // An exchange that returns an access token but no refresh token still stores the
                // access token in AccessToken, yet Success stays false.
                if (!string.IsNullOrEmpty(AccessToken) && !string.IsNullOrEmpty(RefreshToken))
                    Success = true;
                else
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "PerformCodeExchangeAsync get empty token!");



            }
            catch (Exception ex)
            {
                // Any other failure, including one from the code exchange, is only logged; the
                // token properties keep whatever values they had before, and Success stays false.
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "GetTokenAsync error: " + ex?.ToString());
            }

            return true;
        }
        /// <summary>
        /// Trades the authorization code for tokens by POSTing a form with the same redirect URI
        /// and the PKCE verifier. It returns (access, refresh); either part is null when the
        /// response lacks it, and it returns (null, null) after an HTTP error status or any
        /// exception.
        /// </summary>
        private async Task<(string, string)> PerformCodeExchangeAsync(string code, string code_verifier, string redirectURI)
        {
            // builds the  request
            string tokenRequestBody = string.Format("code={0}&redirect_uri={1}&client_id={2}&code_verifier={3}&client_secret={4}&scope=&grant_type=authorization_code",
                code,
                Uri.EscapeDataString(redirectURI),
                CLIENT_ID,
                code_verifier,
                CLIENT_SECRET
                );

            // sends the request
            HttpWebRequest tokenRequest = (HttpWebRequest)HttpWebRequest.Create(tokenRequestURI);
            tokenRequest.Method = "POST";
            tokenRequest.ContentType = "application/x-www-form-urlencoded";
            tokenRequest.Accept = "application/json";
            // HttpWebRequest needs ContentLength set before GetRequestStream is opened, so the
            // body is encoded first.
            byte[] requestBuffer = Encoding.ASCII.GetBytes(tokenRequestBody);
            tokenRequest.ContentLength = requestBuffer.Length;
            var stream = tokenRequest.GetRequestStream();
            await stream.WriteAsync(requestBuffer, 0, requestBuffer.Length);
            stream.Close();
            stream.Dispose();


            try
            {
                // gets the response
                WebResponse tokenResponse = await tokenRequest.GetResponseAsync();
                using (StreamReader reader = new StreamReader(tokenResponse.GetResponseStream()))
                {
                    // reads response body
                    string responseText = await reader.ReadToEndAsync();

                    // converts to dictionary
                    Dictionary<string, string> tokenEndpointDecoded = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseText);


                    string access_token = null;
                    string refresh_token = null;

                    // A missing key leaves that token null, which the check below logs.
                    if (tokenEndpointDecoded.ContainsKey("access_token")) access_token = tokenEndpointDecoded["access_token"];
                    if (tokenEndpointDecoded.ContainsKey("refresh_token")) refresh_token = tokenEndpointDecoded["refresh_token"];

                    // When the access token is missing the whole response body is logged; when
                    // only the refresh token is missing, a short note is logged instead.
                    if (access_token == null || refresh_token == null)
                        WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "PerformCodeExchangeAsync error respnse: " + (access_token == null ? responseText : "no refresh_token"));

                    return (access_token, refresh_token);
                }
            }
            catch (WebException ex)
            {
                // ProtocolError means the server answered with a failure status, whose JSON body
                // (for example an invalid_grant error) is read and logged.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null)
                    {
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                        {
                            // reads response body
                            string responseText = await reader.ReadToEndAsync();
                            WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "PerformCodeExchangeAsync WebException: " + responseText);
                            return (null, null);
                        }
                    }
                }

                // Failures with no response body, such as a timeout or name lookup error, log only
                // the message and fall through to (null, null).
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "PerformCodeExchangeAsync WebException: " + ex.Message);

            }
            catch(Exception ex)
            {
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.ERROR, "PerformCodeExchangeAsync Exception: " + ex?.ToString());
            }
            // something went wrong
            return (null, null);
        }

        /// <summary>
        /// POSTs grant_type=refresh_token. On a non-empty access_token it replaces AccessToken,
        /// stores the refresh token that was passed in, and returns true. A missing token or any
        /// failure while reading the response returns false with both properties untouched.
        /// Failures while opening the request stream happen before the try and reach the caller as
        /// exceptions.
        /// </summary>
        public async Task<bool> RefreshTokenAsync(string refreshToken)
        {
            string url = tokenRequestURI;

            var request = WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            String data = "client_id=" + CLIENT_ID + "&client_secret=" + CLIENT_SECRET + "&refresh_token=" + refreshToken + "&grant_type=refresh_token";
            using (var requestWriter = new StreamWriter(await request.GetRequestStreamAsync()))
            {
                requestWriter.Write(data, 0, data.Length);
                requestWriter.Close();
            }


            try
            {
                using (var response = await request.GetResponseAsync())
                {
                    using (var streamReader = new StreamReader(response.GetResponseStream()))
                    {
                        var streamtoStr = await streamReader.ReadToEndAsync();
                        var jObject = JObject.Parse(streamtoStr);
                        // The null-conditional gives null when the response has no access_token
                        // field, and the check below turns that into false.
                        var accessToken = jObject["access_token"]?.ToString();
                        if(!string.IsNullOrEmpty(accessToken))
                        {
                            AccessToken = accessToken;
                            // Any refresh token in the response is not read; the one passed in is
                            // kept.
                            RefreshToken = refreshToken;
                            WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "RefreshToken() success.");
                            return true;
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "RefreshToken() error: " + ex?.ToString());
            }

            return false;
            
        }


        /// <summary>
        /// Reads the signed-in account's profile with the given access token and returns (name,
        /// email) in that order. Either part is null when its field is absent, and both are null
        /// after an empty response or any exception.
        /// </summary>
        public async Task<(string, string)> GetUserInfoAsync(string accessToken)
        {
            

            try
            {
                // The access token travels as the oauth_token query parameter, not as an
                // Authorization header.
                var request = WebRequest.Create("https://www.googleapis.com/userinfo/v2/me?oauth_token=" + accessToken);
                request.Method = "GET";
                request.ContentType = "application/json";
                

                // Get the response.  
                var response = await request.GetResponseAsync();

                // Get the stream containing content returned by the server.  
                Stream dataStream = response.GetResponseStream();
                // Open the stream using a StreamReader for easy access.  
                var reader = new StreamReader(dataStream);
                // Read the content.  
                var responseFromServer = await reader.ReadToEndAsync();
                // Display the content.  
                Console.WriteLine(responseFromServer);

                reader.Close();
                reader.Dispose();
                dataStream.Close();
                dataStream.Dispose();
                response.Close();
                response.Dispose();

                if(!string.IsNullOrEmpty(responseFromServer))
                {
                    JObject joResponse = JObject.Parse(responseFromServer);
                    var email = joResponse["email"]?.ToString();
                    var userName = joResponse["name"]?.ToString();

                    return (userName, email);

                }

                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "GetUserInfoAsync() empty response.");
                
            }
            catch(Exception ex)
            {
                WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.WARNING, "GetUserInfoAsync() exception: " + ex.Message);

            }


            // default for this tuple type is (null, null).
            return default;




        }

        private static async Task<string> ReadString(TcpClient client)
        {
            WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "ReadString()...");

            Byte[] readBuffer = new Byte[1024];
            string fullServerReply;


            using (var inStream = new MemoryStream())
            {
                var stream = client.GetStream();
                while (!stream.DataAvailable)
                {
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "Stream data not available. Wait 1000ms.");
                    await Task.Delay(1000);
                }

                do
                {
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "ReadAsync...");
                    int numberOfBytesRead = await stream.ReadAsync(readBuffer, 0, readBuffer.Length);
                    WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "Read " + numberOfBytesRead.ToString() + " bytes.");
                    if (numberOfBytesRead <= 0)
                        {
                        WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "Break at 0 byte read.");
                        break;
                    }
                        
                    inStream.Write(readBuffer, 0, numberOfBytesRead);
                } while (stream.DataAvailable);

                fullServerReply = Encoding.UTF8.GetString(inStream.ToArray());
            }

            WSSystem.GetSystem().WriteLog("GoogleLoginInfo", LOG_LEVEL.DEBUG, "ReadString()...done.");

            return fullServerReply;
        }
        private static async Task WriteStringAsync(TcpClient client, string str)
        {
            
            
            
            // replace < > & with HTML codes
            str = HttpUtility.HtmlEncode(str);
            str = "<html><body>" + str + "</body><html>";
            
            using (var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)))
            {
                await writer.WriteAsync("HTTP/1.1 200 OK");
                await writer.WriteAsync(Environment.NewLine);
                await writer.WriteAsync("Content-Type: text/html; charset=UTF-8");
                await writer.WriteAsync(Environment.NewLine);
                await writer.WriteAsync("Content-Length: " + Encoding.UTF8.GetByteCount(str));
                await writer.WriteAsync(Environment.NewLine);
                await writer.WriteAsync(Environment.NewLine);
                await writer.WriteAsync(str);
                await writer.FlushAsync();
            }
        }


        /// <summary>
        /// Encodes length bytes from the cryptographic generator; 8 bytes become 11 characters and
        /// 32 bytes become 43, because the padding is stripped.
        /// </summary>
        private static string RandomDataBase64url(uint length)
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] bytes = new byte[length];
            rng.GetBytes(bytes);
            return Base64urlencodeNoPadding(bytes);
        }
        /// <summary>
        /// Turns standard Base64 into the URL-safe, unpadded form. For example, the bytes 0xFB 0xFF
        /// give "+/8=" in standard Base64 and "-_8" here.
        /// </summary>
        private static string Base64urlencodeNoPadding(byte[] buffer)
        {
            string base64 = Convert.ToBase64String(buffer);
            // Convert Base64 to Base64URL by replacing characters
            base64 = base64.Replace("+", "-"); // 62nd char of encoding
            base64 = base64.Replace("/", "_"); // 63rd char of encoding
            base64 = base64.Replace("=", "");  // Remove any trailing '='s

            return base64;
        }
        /// <summary>
        /// ASCII encoding is exact here, because the verifier contains only base64url characters.
        /// </summary>
        private static byte[] Sha256(string inputStirng)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(inputStirng);
            SHA256Managed sha256 = new SHA256Managed();
            return sha256.ComputeHash(bytes);

        }

        /// <summary>
        /// Binding to port 0 makes the OS pick a free loopback port. The port is read and then
        /// released before the HttpListener claims it.
        /// </summary>
        static int GetRandomUnusedPort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Set only in the constructors and sent with both the code exchange and the refresh
        /// request.
        /// </summary>
        readonly string CLIENT_ID;
        readonly string CLIENT_SECRET;
    }
}
