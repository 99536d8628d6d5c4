/*
 * Wraps one Salesforce session for a desktop app. One of two LoginAsync overloads builds an
 * AdvancedAuthClient and then, from its instance URL, access token and API version, the
 * AdvancedForceClient that every data call uses, so a login must finish before any other call.
 * Record operations take their object name or SOQL from the generic type, call TryRefreshToken
 * first, and turn any exception into a ForceError through TryParseError. Timeout and
 * ServiceUnavailable results are retried recursively with a growing delay, counted in a retryCount
 * field that all operations share. Refresh tokens are loaded, saved and deleted only through
 * caller-supplied delegates, and LogoutAsync revokes the current one.
 */
using Newtonsoft.Json;
using Salesforce.Common;
using Salesforce.Common.Models.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ForceWrapper
{
    /// <summary>
    /// Data methods catch their own exceptions and report the outcome as a ForceError value,
    /// usually paired with the result in a tuple, so callers check the error before using the
    /// payload.
    /// </summary>
    public class SalesforceManager : IDisposable
    {
        // ----------------------
        // internal properties
        // ----------------------
        private AdvancedForceClient _client;
        /// <summary>
        /// Created by each login and by RefreshTokenAsync when missing; it supplies the instance
        /// URL, access token, API version and refresh token that the rest of the class reads.
        /// </summary>
        private AdvancedAuthClient _authClient;

        // login properties
        private const string _redirectUrl = @"http://localhost";
        /// <summary>
        /// Paired with _clientID in every token request: the browser code exchange, both refresh
        /// paths and the password login.
        /// </summary>
        private const string _clientSecret = @"YOUR_CLIENT_SECRET";
        /// <summary>
        /// Also handed to OAuthBrowser, so the consent page and the later code exchange use the
        /// same client id.
        /// </summary>
        private const string _clientID = @"YOUR_CLIENT_ID";
        private const string SANDBOX_URL =
            @"https://test.salesforce.com/services/oauth2/";
        /// <summary>
        /// Refresh token held in memory, either loaded through the load delegate or taken from the
        /// browser login; both refresh paths send it, and the password login never sets it.
        /// </summary>
        private string lastToken;
        /// <summary>
        /// Stamped at the end of each successful login; TryRefreshToken measures its 14-minute
        /// window from this value.
        /// </summary>
        private DateTime lastLoginTime;

        // error handle
        private int retryCount;
        /// <summary>
        /// The retry counter is shared by every operation. Starting from zero, a call that keeps
        /// failing waits 1, 2 and 3 seconds between tries, so it makes four attempts before the
        /// counter returns to zero and the error is reported.
        /// </summary>
        private const int RETRY_LIMIT = 3;

        // common delegate
        private readonly Action<string> _saveTokenDelegate;
        /// <summary>
        /// The load delegate returns the stored refresh token. Any of the three delegates may be
        /// null, and every call goes through ?.Invoke, so a missing delegate just skips that
        /// storage step.
        /// </summary>
        private readonly Func<string> _loadTokenDelegate;
        /// <summary>
        /// Invoked on a forced browser login, after a stored token fails to refresh, and at logout.
        /// </summary>
        private readonly Action _deleteTokenDelegate;
        // refreshable switch
        private bool _loginWithPass;
        /// <summary>
        /// Selects the test.salesforce.com token and userinfo endpoints and is passed to
        /// OAuthBrowser. The _loginWithPass flag above is set true only by the browser login, and
        /// TryRefreshToken does nothing while it is false.
        /// </summary>
        private bool _useSandbox;

        // ----------------------
        // constant variable
        // ----------------------
        #region common fields
        private static readonly string[] COMMON_FIELDS = new string[]
        {
            "Id",
            "CreatedDate",
            "LastModifiedDate",
        };
        #endregion
        #region account
        /// <summary>
        /// Standard Account fields that CheckFieldsAsync expects to exist and be writable; the
        /// Account SELECT in GetRequestQuery lists the same names plus Id, CreatedDate and
        /// LastModifiedDate, so change both together.
        /// </summary>
        private static readonly string[] ACCOUNT_FIELDS = new string[]
        {
            "Name",
            "Phone",
            "Website",
            "Fax",
            "BillingCity",
            "BillingCountry",
            "BillingPostalCode",
            "BillingState",
            "BillingStreet",
            "ShippingStreet",
            "ShippingCity",
            "ShippingState",
            "ShippingPostalCode",
            "ShippingCountry",
        };
        #endregion
        #region contact
        /// <summary>
        /// Contact fields checked by CheckFieldsAsync; they match the Contact SELECT in
        /// GetRequestQuery apart from Id and the two date fields.
        /// </summary>
        private static readonly string[] CONTACT_FIELDS = new string[]
        {
            "FirstName",
            "LastName",
            "Salutation",
            "AccountId",
            "Title",
            "Department",
            "Email",
            "Phone",
            "HomePhone",
            "MobilePhone",
            "OtherPhone",
            "Fax",
            "OtherStreet",
            "OtherCity",
            "OtherState",
            "OtherPostalCode",
            "OtherCountry",
            "Birthdate",
            "Description",
            "MailingStreet",
            "MailingCity",
            "MailingState",
            "MailingPostalCode",
            "MailingCountry",
            "AssistantName",
            "AssistantPhone",
        };
        #endregion
        #region lead
        /// <summary>
        /// Lead fields checked by CheckFieldsAsync; the Lead SELECT lists the same names in a
        /// different order, plus Id and the two date fields.
        /// </summary>
        private static readonly string[] LEAD_FIELDS = new string[]
        {
            "FirstName",
            "LastName",
            "Salutation",
            "Company",
            "Title",
            "Description",
            "Email",
            "Phone",
            "Fax",
            "MobilePhone",
            "Website",
            "AnnualRevenue",
            "NumberOfEmployees",
            "City",
            "Country",
            "PostalCode",
            "State",
            "Street",
        };
        #endregion

        // ----------------------
        // public functions
        // ----------------------
        #region base
        // dispose
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// ctor.
        /// </summary>
        public SalesforceManager(TokenParam tokenParam, bool useSandbox = false)
        {
            // tokenParam may be null, in which case all three delegates stay null and no token is
            // ever loaded, saved or deleted.
            _saveTokenDelegate = tokenParam?.SaveTokenDelegate;
            _loadTokenDelegate = tokenParam?.LoadTokenDelegate;
            _deleteTokenDelegate = tokenParam?.DeleteTokenDelegate;
            IsDisposed = false;
            // Fixed for the life of the instance; every endpoint choice below reads it.
            _useSandbox = useSandbox;
        }
        /// <summary>
        /// Both getters return null until a login has created the auth client.
        /// </summary>
        public string IdentityURL
        {
            get
            {
                return _authClient?.Id;
            }
        }
        public string AccessToken
        {
            get
            {
                // Read from the auth client, so after a refresh it shows the newer token, which
                // RefreshTokenAsync also hands to a new AdvancedForceClient.
                return _authClient?.AccessToken;
            }
        }
        /// <summary>
        /// Browser login: unless forced, it tries the stored refresh token first and falls back to
        /// a modal consent window. It then fetches the newest API version, builds the data client,
        /// saves the refresh token and starts the refresh clock, and it maps failures to
        /// LoginResponce values instead of throwing.
        /// </summary>
        public async Task<LoginResponce> LoginAsync(Window ownerWindow,
            string browserTitle, bool forceAuthenticate = false)
        {
            // Turns on the 14-minute refresh in TryRefreshToken for this session.
            _loginWithPass = true;
            try
            {
                // Checked before any network setting changes, so an old browser engine returns
                // UnsupportedIE with nothing else touched.
                if (WBEmulator.GetInternetExplorerMajorVersion() < 11)
                {
                    return LoginResponce.UnsupportedIE;
                }

                // must to be set for TLS 1.2 only service is supported in salesforce
                ServicePointManager.Expect100Continue = true;
                // ServicePointManager settings are process-wide, so this forces TLS 1.2 for every
                // later connection in the application, not only for these clients.
                ServicePointManager.SecurityProtocol =
                    SecurityProtocolType.Tls12;
                // A normal login reads the stored token into lastToken. A forced login deletes the
                // stored copy instead and skips the refresh token, so it goes to the consent window.
                if (forceAuthenticate == false)
                {
                    lastToken = _loadTokenDelegate?.Invoke();
                }
                else
                {
                    _deleteTokenDelegate?.Invoke();
                }
                bool loginSuccess = false;
                // Try login with refresh token
                if (!forceAuthenticate && !string.IsNullOrEmpty(lastToken))
                {
                    // A failed refresh is caught here, not by the outer handlers, so the flow
                    // drops to the browser window instead of returning an error.
                    try
                    {
                        WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                            "Try login using TokenRefreshAsync()...");
                        // Each attempt gets its own auth client so a failed one can be thrown away
                        // whole.
                        _authClient = new AdvancedAuthClient();
                        // The sandbox passes an explicit token endpoint; the other branch relies
                        // on the library's default endpoint.
                        if (_useSandbox)
                        {
                            await _authClient.TokenRefreshAsync(
                                _clientID, lastToken, _clientSecret,
                                "https://test.salesforce.com/services/oauth2/token");
                        }
                        else
                        {
                            await _authClient.TokenRefreshAsync(_clientID,
                                lastToken, _clientSecret);
                        }
                        loginSuccess = true;
                        WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                            "TokenRefreshAsync() success.");
                    }
                    catch (Exception e)
                    {
                        // The failed client is disposed and nulled, and the stored token is
                        // deleted so that later logins do not retry it.
                        Console.WriteLine(e);
                        _authClient.Dispose();
                        _authClient = null;
                        _deleteTokenDelegate?.Invoke();
                        WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                            $"Login through old token failed: {e.Message}");
                    }
                }

                // Login with login window
                if (!loginSuccess)
                {
                    WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                        "Try login in browser...");
                    // Shows the consent page for _clientID against the production or sandbox host
                    // chosen by _useSandbox.
                    OAuthBrowser oAuthBrowser =
                        new OAuthBrowser(browserTitle, _clientID, _useSandbox);
                    // Without an owner the dialog is not tied to a parent window.
                    if (ownerWindow != null)
                    {
                        oAuthBrowser.Owner = ownerWindow;
                    }
                    bool? result = null;
                    try
                    {
                        // ShowDialog blocks until the window closes. An exception is only logged,
                        // leaving result null, which the check below treats as a cancel.
                        result = oAuthBrowser.ShowDialog();
                    }
                    catch (Exception e)
                    {
                        WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                            "OAuthBrowser exception: " + e);
                    }
                    WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                        "Try login in browser...get token success.");
                    // Only an explicit true continues; false or null both return UserCancelled
                    // without building any client.
                    if (result == true)
                    {
                        WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                            "Try login using WebServerAsync()...");
                        _authClient = new AdvancedAuthClient();
                        if (_useSandbox)
                        {
                            // The value read from the browser window is exchanged, together with
                            // the client id, secret and redirect URL, for an access token and a
                            // refresh token.
                            await _authClient.WebServerAsync(_clientID, _clientSecret, _redirectUrl,
                                oAuthBrowser.AccessToken,
                                "https://test.salesforce.com/services/oauth2/token");
                        }
                        else
                        {
                            await _authClient.WebServerAsync(_clientID, _clientSecret, _redirectUrl,
                                oAuthBrowser.AccessToken);
                        }
                        // Kept in memory so TryRefreshToken can refresh this session later.
                        lastToken = _authClient.RefreshToken;
                        WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                            "WebServerAsync() success.");
                    }
                    else
                    {
                        WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                            "Login cancelled by user.");
                        return LoginResponce.UserCancelled;
                    }
                }

                // Get latest API version
                await _authClient.GetLatestVersionAsync();

                // Runs after GetLatestVersionAsync, so the version logged here is the one the data
                // client is built with.
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"Force.com api version={_authClient.ApiVersion}");

                //create a new force client
                _client = new AdvancedForceClient(_authClient.InstanceUrl,
                    _authClient.AccessToken, _authClient.ApiVersion);

                // From here every data method can use _client.
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    "Created advanced force client.");

                // The refresh token is persisted only after the data client exists, so a login
                // that fails earlier saves nothing.
                _saveTokenDelegate?.Invoke(_authClient.RefreshToken);
                // Restarts the 14-minute refresh window.
                lastLoginTime = DateTime.Now;
                // return success
                return LoginResponce.Success;
            }
            catch (ForceAuthException fe)
            {
                WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                    $"LoginAsync ForceAuthException: {fe}");
                // Maps values of the library's Error enum to login outcomes. The password overload
                // repeats this table, so change both together; any value not listed breaks out to
                // UnknownError.
                switch (fe.Error)
                {
                    case (Error)1:
                    case (Error)6:
                    case (Error)11:
                        {
                            return LoginResponce.InvalidClientID;
                        }
                    case (Error)3:
                        {
                            return LoginResponce.InvalidGrant;
                        }
                    case (Error)35:
                        {
                            return LoginResponce.InactiveUser;
                        }
                    case (Error)73:
                        {
                            return LoginResponce.InactiveOrg;
                        }
                    case (Error)2:
                    case (Error)86:
                        {
                            return LoginResponce.Unsupported;
                        }
                    case (Error)62:
                        {
                            return LoginResponce.RateLimitExceeded;
                        }
                    default:
                        break;
                }
            }
            catch (HttpRequestException hre)
            {
                WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                    $"LoginAsync http exception: {hre}");
                // Any inner WebException yields InvalidClient whatever its status; the HTTP status
                // is only logged, and only for protocol errors. Other inner exceptions fall
                // through to UnknownError.
                WebException we = hre.InnerException as WebException;
                if (we != null)
                {
                    if (we.Status ==
                        WebExceptionStatus.ProtocolError)
                    {
                        HttpWebResponse wr =
                            we.Response as HttpWebResponse;
                        if (wr != null)
                        {
                            WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                                $"LoginAsync HTTP Status Code: " +
                                wr.StatusCode.ToString());
                        }
                    }
                    return LoginResponce.InvalidClient;
                }
            }
            catch (Exception e)
            {
                // Anything else, including failures in GetLatestVersionAsync that are not caught
                // above, ends as UnknownError.
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"LoginAsync exception: {e}");
            }
            return LoginResponce.UnknownError;
        }
        /// <summary>
        /// Password login: one request gets the tokens and the data client is built at once. It
        /// neither saves a refresh token nor sets lastToken, and the flag set here keeps
        /// TryRefreshToken idle.
        /// </summary>
        public async Task<LoginResponce> LoginAsync(string username,
            string password, string secret)
        {
            // False here means TryRefreshToken returns immediately for sessions started by this
            // overload.
            _loginWithPass = false;
            try
            {
                _authClient = new AdvancedAuthClient();
                // The secret is appended directly to the password; for example password "abc" with
                // secret "XYZ" is sent as "abcXYZ".
                await _authClient.UsernamePasswordAsync(_clientID,
                    _clientSecret, username,
                    password + secret);
                // Get latest API version
                await _authClient.GetLatestVersionAsync();

                // Built the same way as in the browser path, so the data methods do not depend on
                // which login was used.
                _client = new AdvancedForceClient(_authClient.InstanceUrl,
                    _authClient.AccessToken, _authClient.ApiVersion);
                // Set for consistency with the browser path, although TryRefreshToken ignores it
                // while the flag is false.
                lastLoginTime = DateTime.Now;
                // return success
                return LoginResponce.Success;
            }
            catch (ForceAuthException fe)
            {
                WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                    $"LoginAsync ForceAuthException: {fe}");
                // Same Error-to-LoginResponce table as the browser overload.
                switch (fe.Error)
                {
                    case (Error)1:
                    case (Error)6:
                    case (Error)11:
                        {
                            return LoginResponce.InvalidClientID;
                        }
                    case (Error)3:
                        {
                            return LoginResponce.InvalidGrant;
                        }
                    case (Error)35:
                        {
                            return LoginResponce.InactiveUser;
                        }
                    case (Error)73:
                        {
                            return LoginResponce.InactiveOrg;
                        }
                    case (Error)2:
                    case (Error)86:
                        {
                            return LoginResponce.Unsupported;
                        }
                    case (Error)62:
                        {
                            return LoginResponce.RateLimitExceeded;
                        }
                    default:
                        break;
                }
            }
            catch (HttpRequestException hre)
            {
                WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                    $"LoginAsync http exception: {hre}");
                // Same rule as the browser overload: any WebException inside gives InvalidClient,
                // everything else gives UnknownError.
                if ((hre.InnerException != null) &&
                    (hre.InnerException is WebException))
                {
                    WebException we = hre.InnerException as WebException;
                    if (we.Status == WebExceptionStatus.ProtocolError)
                    {
                        HttpWebResponse wr = we.Response as HttpWebResponse;
                        if (wr != null)
                        {
                            WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                                $"LoginAsync HTTP Status Code: " +
                                wr.StatusCode.ToString());
                        }
                    }
                    return LoginResponce.InvalidClient;
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"LoginAsync exception: {e}");
            }
            return LoginResponce.UnknownError;
        }
        #endregion
        #region common logic function
        /// <summary>
        /// Maps the generic record type to its Salesforce object name. Any other ForceObject
        /// subtype gets an empty string, so requests built from it carry no object name.
        /// </summary>
        private static string GetRequestName<T>()
            where T : ForceObject
        {
            if (typeof(T) == typeof(ForceAccount))
            {
                return "Account";
            }
            if (typeof(T) == typeof(ForceContact))
            {
                return "Contact";
            }
            if (typeof(T) == typeof(ForceLead))
            {
                return "Lead";
            }
            return string.Empty;
        }
        /// <summary>
        /// Full SOQL select for each supported type, with no WHERE clause, so callers can append a
        /// filter; other types get an empty string.
        /// </summary>
        private static string GetRequestQuery<T>()
            where T : ForceObject
        {
            if (typeof(T) == typeof(ForceAccount))
            {
                return "SELECT Id, Name, Phone, Website, Fax, BillingCity, " +
                    "BillingCountry, BillingPostalCode, BillingState, " +
                    "BillingStreet, ShippingStreet, ShippingCity, " +
                    "ShippingState, ShippingPostalCode, ShippingCountry, " +
                    "CreatedDate, LastModifiedDate FROM Account";
            }
            if (typeof(T) == typeof(ForceContact))
            {
                return "SELECT Id, FirstName, LastName, Salutation, " +
                    "AccountId, Title, Department, Email, Phone, HomePhone, " +
                    "MobilePhone, OtherPhone, Fax, OtherStreet, OtherCity, " +
                    "OtherState, OtherPostalCode, OtherCountry, Birthdate, " +
                    "Description, MailingStreet, MailingCity, MailingState, " +
                    "MailingPostalCode, MailingCountry, AssistantName, " +
                    "AssistantPhone, CreatedDate, LastModifiedDate " +
                    "FROM Contact";
            }
            if (typeof(T) == typeof(ForceLead))
            {
                return "SELECT Id, FirstName, LastName, Salutation, " +
                    "Company, Title, Description, Email, Phone, Fax, " +
                    "MobilePhone, CreatedDate, LastModifiedDate, Website, " +
                    "AnnualRevenue, NumberOfEmployees, City, Country, " +
                    "PostalCode, State, Street FROM Lead";
            }
            return string.Empty;
        }
        /// <summary>
        /// Returns every record of T in one query, or an error with a null list.
        /// </summary>
        public async Task<(ForceError, List<T>)> GetAllAsync<T>()
            where T : ForceObject
        {
            try
            {
                // Runs before each request; it only refreshes browser sessions older than 14
                // minutes and never throws.
                await TryRefreshToken();
                string query = GetRequestQuery<T>();
                // QueryAsync returns one batch. While the server reports more batches Done is
                // false, and each further batch is fetched and added after the records so far.
                QueryResult<T> qr = await _client.QueryAsync<T>(query);
                while (!qr.Done)
                {
                    QueryResult<T> next = await _client.QueryContinuationAsync<T>(qr.NextRecordsUrl);
                    next.Records.InsertRange(0, qr.Records);
                    qr = next;
                }
                if (qr.Done)
                {
                    return (ForceError.OK, qr.Records);
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetAllAsync exception: {e}");
                // Only Timeout and ServiceUnavailable are retried; every other error is returned
                // at once.
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        // The delay grows with the shared counter: 1000 ms, then 2000 ms, then
                        // 3000 ms.
                        await Task.Delay(1000 * retryCount);
                        // The retry re-enters the whole method, so the token check and query run
                        // again.
                        return await GetAllAsync<T>();
                    }
                    else
                    {
                        // The counter goes back to zero only once the limit is reached, and the
                        // last error is returned.
                        retryCount = 0;
                    }
                }
                return (fe, null);
            }
            return (ForceError.Unknown, null);
        }
        /// <summary>
        /// Creates a record of T and returns the new Id from the response.
        /// </summary>
        public async Task<(ForceError, string)> CreateAsync<T>(T targetRecord)
            where T : ForceObject
        {
            try
            {
                await TryRefreshToken();
                string objectName = GetRequestName<T>();
                // CloneWithoutID's result is sent rather than the caller's record, and the
                // caller's record is left unchanged.
                ForceObject noIDRecord = targetRecord.CloneWithoutID();
                SuccessResponse sr = await _client.CreateAsync(
                    objectName, noIDRecord);
                if (sr.Success)
                {
                    // A response whose Success is false falls through to Unknown.
                    return (ForceError.OK, sr.Id);
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"CreateAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await CreateAsync(targetRecord);
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, null);
            }
            return (ForceError.Unknown, null);
        }
        /// <summary>
        /// Updates the record identified by targetRecord.Id; the Id goes in the request path while
        /// the body is the ID-less clone.
        /// </summary>
        public async Task<ForceError> UpdateAsync<T>(T targetRecord)
            where T : ForceObject
        {
            try
            {
                await TryRefreshToken();
                string objectName = GetRequestName<T>();
                ForceObject noIDRecord = targetRecord.CloneWithoutID();
                // The Id is read from the original record, since the clone sent as the body is not
                // used for it.
                SuccessResponse sr = await _client.UpdateAsync(
                    objectName, targetRecord.Id, noIDRecord);
                if (sr.Success)
                {
                    return ForceError.OK;
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"UpdateAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await UpdateAsync(targetRecord);
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return fe;
            }
            return ForceError.Unknown;
        }
        /// <summary>
        /// Fetches only the two timestamps of one record, so every other property of the returned T
        /// keeps its default.
        /// </summary>
        public async Task<(ForceError, T)>
            QueryUpdateTimeAsync<T>(string ID)
            where T : ForceObject
        {
            try
            {
                await TryRefreshToken();
                string targetRequest = GetRequestName<T>();
                // For T = ForceContact and ID abc this builds: Select CreatedDate,
                // LastModifiedDate From Contact WHERE Id = 'abc'.
                string query = $"Select CreatedDate, LastModifiedDate" +
                    $" From {targetRequest} WHERE Id = '{EscapeSoql(ID)}'";
                QueryResult<T> qr = await _client.QueryAsync<T>(query);
                if (qr.Done)
                {
                    // No matching row gives OK with a null record, so callers must check for null
                    // as well as the error.
                    return (ForceError.OK, qr.Records.FirstOrDefault());
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"QueryUpdateTimeAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await QueryUpdateTimeAsync<T>(ID);
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, default);
            }
            return (ForceError.Unknown, default);
        }
        /// <summary>
        /// Fetches one full record of T by Id; a missing Id gives OK with null.
        /// </summary>
        public async Task<(ForceError, T)> QueryByIDAsync<T>(string ID)
            where T : ForceObject
        {
            try
            {
                await TryRefreshToken();
                // The escaped Id is appended to the full select, e.g. "... FROM Lead WHERE Id =
                // 'abc'".
                string query = GetRequestQuery<T>() + $" WHERE Id = '{EscapeSoql(ID)}'";
                QueryResult<T> qr = await _client.QueryAsync<T>(query);
                if (qr.Done)
                {
                    return (ForceError.OK, qr.Records.FirstOrDefault());
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"QueryByIDAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await QueryByIDAsync<T>(ID);
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, default);
            }
            return (ForceError.Unknown, default);
        }
        /// <summary>
        /// Looks up an Account by exact name with the full Account field list.
        /// </summary>
        public async Task<(ForceError, ForceAccount)> QueryAccountNameAsync(
            string accountName)
        {
            try
            {
                await TryRefreshToken();
                // The name is escaped, so a name such as O'Brien becomes O\'Brien inside the
                // quotes.
                string query = GetRequestQuery<ForceAccount>() +
                    $" WHERE Name = '{EscapeSoql(accountName)}'";
                QueryResult<ForceAccount> qr =
                    await _client.QueryAsync<ForceAccount>(query);
                if (qr.Done)
                {
                    // When several accounts share the name, the query has no ORDER BY and the
                    // first record returned is used.
                    return (ForceError.OK, qr.Records.FirstOrDefault());
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"QueryAccountNameAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await QueryAccountNameAsync(accountName);
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, null);
            }
            return (ForceError.Unknown, null);
        }
        /// <summary>
        /// Deletes the record of type T with the given Id; a false result from the client falls
        /// through to Unknown.
        /// </summary>
        public async Task<ForceError> DeleteAsync<T>(string ID)
            where T : ForceObject
        {
            try
            {
                await TryRefreshToken();
                string objectName = GetRequestName<T>();
                // The object name comes from T, so T must match the record the Id belongs to.
                bool success = await _client.DeleteAsync(objectName, ID);
                if (success)
                {
                    return ForceError.OK;
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"DeleteAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await DeleteAsync<T>(ID);
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return fe;
            }
            return ForceError.Unknown;
        }
        /// <summary>
        /// Lists every Contact with only its Id and LastModifiedDate filled in, for cheap change
        /// checks.
        /// </summary>
        public async Task<(ForceError, List<ForceContact>)>
            GetAllContactIDTimeAsync()
        {
            try
            {
                await TryRefreshToken();
                // SOQL field names are case-insensitive, so lowercase id still fills the Id
                // property.
                string query = "SELECT id, LastModifiedDate from Contact";
                QueryResult<ForceContact> qr =
                    await _client.QueryAsync<ForceContact>(query);
                while (!qr.Done)
                {
                    QueryResult<ForceContact> next = await _client.QueryContinuationAsync<ForceContact>(qr.NextRecordsUrl);
                    next.Records.InsertRange(0, qr.Records);
                    qr = next;
                }
                if (qr.Done)
                {
                    return (ForceError.OK, qr.Records);
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetAllContactIDTimeAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await GetAllContactIDTimeAsync();
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, null);
            }
            return (ForceError.Unknown, null);
        }
        /// <summary>
        /// Counts the records of T without fetching them.
        /// </summary>
        public async Task<(ForceError, int)> GetCountAsync<T>()
            where T : ForceObject
        {
            try
            {
                await TryRefreshToken();
                // For ForceAccount this builds "SELECT count() FROM Account".
                string query = $"SELECT count() FROM " +
                    $"{GetRequestName<T>()}";
                QueryResult<int> qr = await _client.QueryAsync<int>(query);
                if (qr.Done)
                {
                    // A count() query returns no rows, so the number is read from TotalSize and
                    // the int type argument only satisfies the generic call.
                    return (ForceError.OK, qr.TotalSize);
                }
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetCountAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await GetCountAsync<T>();
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, 0);
            }
            return (ForceError.Unknown, 0);
        }
        /// <summary>
        /// Fetches the signed-in user's profile from the OAuth userinfo endpoint, without the
        /// photo.
        /// </summary>
        public async Task<(ForceError, ForceUser)> GetUserInfoOnlyAsync()
        {
            try
            {
                await TryRefreshToken();
                // The host follows _useSandbox so the request matches the login server that issued
                // the token.
                string _userinfo_url = "https://login.salesforce.com/services/oauth2/userinfo";
                if (_useSandbox)
                {
                    _userinfo_url = "https://test.salesforce.com/services/oauth2/userinfo";
                }
                ForceUser user =
                    await _client.UserInfo<ForceUser>(_userinfo_url);
                // There is no Done check here, so any response that deserializes counts as OK.
                return (ForceError.OK, user);
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetUserInfoOnlyAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await GetUserInfoOnlyAsync();
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, null);
            }
        }
        /// <summary>
        /// Fetches the profile and then its photo, optionally writing the photo to disk as a JPEG.
        /// </summary>
        public async Task<(ForceError, ForceUser, BitmapImage)>
            GetUserInfoAsync(string photoSavePath)
        {
            try
            {
                await TryRefreshToken();
                string _userInfo = @"https://login.salesforce.com/services/oauth2/userinfo";
                if (_useSandbox)
                {
                    _userInfo = @"https://test.salesforce.com/services/oauth2/userinfo";
                }
                ForceUser user = await
                    _client.UserInfo<ForceUser>(_userInfo);
                // The image client is built from the API version found at login, and the access
                // token goes with each image request.
                ForceImageClient imageClient =
                    new ForceImageClient(_authClient.ApiVersion);
                // The photo URL comes from the profile just fetched, so a failure here also loses
                // the profile in the error result.
                BitmapImage image = await
                    imageClient.GetImageAsync(user.picture,
                    _authClient.AccessToken);
                // A null or empty path skips saving; SaveImage logs a save failure and never
                // reports it, so the result is still OK.
                if (string.IsNullOrEmpty(photoSavePath) == false)
                {
                    SaveImage(image, photoSavePath);
                }
                return (ForceError.OK, user, image);
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetUserInfoAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        // A retry repeats both the profile and the photo requests.
                        return await GetUserInfoAsync(photoSavePath);
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, null, null);
            }
        }
        /// <summary>
        /// Unlike the other calls this skips TryRefreshToken and never retries; any failure is
        /// mapped once and returned with false.
        /// </summary>
        public async Task<(ForceError, bool)> GetApiAvailabilityAsync()
        {
            try
            {
                bool check =
                    await _client.GetApiAvailabilityAsync();
                return (ForceError.OK, check);
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetApiAvailabilityAsync exception: {e}");
                ForceError fe = TryParseError(e);
                return (fe, false);
            }
        }
        /// <summary>
        /// Reports API limits; like GetApiAvailabilityAsync it neither refreshes nor retries.
        /// </summary>
        public async Task<(ForceError, ForceLimit)> GetApiLimitAsync()
        {
            try
            {
                var info =
                    await _client.GetApiLimitAsync();
                return (ForceError.OK, info);
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetApiLimitAsync exception: {e}");
                ForceError fe = TryParseError(e);
                return (fe, null);
            }
        }
        /// <summary>
        /// Lists the object types visible to the user; GetSupportedObjectsAsync is its only caller
        /// in this class.
        /// </summary>
        private async Task<(ForceError, List<InternalObject.SObject>)>
            GetSObjectsAsync()
        {
            try
            {
                await TryRefreshToken();
                var describeResult =
                    await _client.GetObjectsAsync<InternalObject.SObject>();
                // A null describe result is reported as Forbidden rather than as an empty list.
                if (describeResult != null)
                {
                    return (ForceError.OK, describeResult.SObjects);
                }
                return (ForceError.Forbidden, null);
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetSObjectsAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await GetSObjectsAsync();
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, null);
            }
        }
        /// <summary>
        /// Builds a flag set of which of Account, Contact and Lead the org exposes. Any error from
        /// the object list is returned with None.
        /// </summary>
        public async Task<(ForceError, SupportedObject)>
            GetSupportedObjectsAsync()
        {
            var (fe, sObjects) = await GetSObjectsAsync();
            if (fe != ForceError.OK)
            {
                return (fe, SupportedObject.None);
            }
            SupportedObject supportedObjects = SupportedObject.None;
            foreach (var sObject in sObjects)
            {
                // Stops scanning once the accumulated flags equal SupportedObject.All, since no
                // later entry can add anything.
                if (supportedObjects == SupportedObject.All)
                {
                    break;
                }
                // Compared by exact name; a list holding Account and Lead but no Contact yields
                // Account | Lead.
                if (sObject.name == GetRequestName<ForceAccount>())
                {
                    supportedObjects |= SupportedObject.Account;
                }
                if (sObject.name == GetRequestName<ForceContact>())
                {
                    supportedObjects |= SupportedObject.Contact;
                }
                if (sObject.name == GetRequestName<ForceLead>())
                {
                    supportedObjects |= SupportedObject.Lead;
                }
            }
            return (ForceError.OK, supportedObjects);
        }
        /// <summary>
        /// Returns the field names the client reports for T's object, with the usual retry on
        /// timeouts.
        /// </summary>
        public async Task<(ForceError, List<string>)> GetFieldNamesAsync<T>()
            where T : ForceObject
        {
            try
            {
                await TryRefreshToken();
                var objectName = GetRequestName<T>();
                var fieldNames = await _client.GetFieldNamesAsync(objectName);
                return (ForceError.OK, fieldNames);
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetFieldNamesAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await GetFieldNamesAsync<T>();
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, null);
            }
        }
        /// <summary>
        /// Returns two lists: expected standard fields that the object lacks, and expected fields
        /// that exist but cannot be both created and updated.
        /// </summary>
        public async Task<(ForceError, List<string>, List<string>)>
            CheckFieldsAsync<T>()
            where T : ForceObject
        {
            try
            {
                await TryRefreshToken();
                var objectName = GetRequestName<T>();
                List<string> missingFields = new List<string>();
                var fields = await _client.GetFieldsAsync(objectName);
                // Custom fields are excluded from the comparison, so a custom field cannot stand
                // in for a missing standard one.
                var fieldNames = fields.Where(f => !f.Custom)
                                        .Select(f => f.Name)
                                        .ToList();
                // Expected names minus present names: if Account's describe had no Fax, this
                // yields ["Fax"]. For any other T the list stays empty.
                if (typeof(T) == typeof(ForceAccount))
                {
                    missingFields = ACCOUNT_FIELDS.Except(fieldNames).ToList();
                }
                else if (typeof(T) == typeof(ForceContact))
                {
                    missingFields = CONTACT_FIELDS.Except(fieldNames).ToList();
                }
                else if (typeof(T) == typeof(ForceLead))
                {
                    missingFields = LEAD_FIELDS.Except(fieldNames).ToList();
                }
                List<string> noReadWriteAccessFields = new List<string>();
                // Every field is walked here, custom ones included, but only names in T's expected
                // list are recorded.
                foreach (var field in fields)
                {
                    // One missing permission is enough; a field that is createable but not
                    // updateable is still listed.
                    if ((!field.Createable) || (!field.Updateable))
                    {
                        if (typeof(T) == typeof(ForceAccount))
                        {
                            if (ACCOUNT_FIELDS.Contains(field.Name))
                            {
                                noReadWriteAccessFields.Add(field.Name);
                            }
                        }
                        else if (typeof(T) == typeof(ForceContact))
                        {
                            if (CONTACT_FIELDS.Contains(field.Name))
                            {
                                noReadWriteAccessFields.Add(field.Name);
                            }
                        }
                        else if (typeof(T) == typeof(ForceLead))
                        {
                            if (LEAD_FIELDS.Contains(field.Name))
                            {
                                noReadWriteAccessFields.Add(field.Name);
                            }
                        }
                    }
                }
                // Both lists can be empty, which means every expected field exists and is
                // writable.
                return (ForceError.OK, missingFields, noReadWriteAccessFields);
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"GetFieldNamesAsync exception: {e}");
                ForceError fe = TryParseError(e);
                if ((fe == ForceError.Timeout) ||
                    (fe == ForceError.ServiceUnavailable))
                {
                    if (retryCount < RETRY_LIMIT)
                    {
                        retryCount++;
                        await Task.Delay(1000 * retryCount);
                        return await CheckFieldsAsync<T>();
                    }
                    else
                    {
                        retryCount = 0;
                    }
                }
                return (fe, null, null);
            }
        }
        #endregion

        // ----------------------
        // common functions
        // ----------------------
        #region public function
        private static ForceError TryParseError(Exception ex)
        {
            // Turns an exception into a ForceError: library errors by their Error value, then by
            // HTTP status, and transport failures by WebException status. Anything unrecognised
            // gives Unknown.
            try
            {
                // The library's own exception carries both an Error value and an HTTP status; both
                // are logged before mapping.
                if (ex is ForceException fe)
                {
                    WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                        $"ForceException error={fe.Error}" +
                        $", http status={fe.HttpStatusCode}");
                    // Groups of the library's Error values mapped to one ForceError each. Only the
                    // Timeout group is retried by callers, so moving a value into or out of it
                    // changes retry behaviour.
                    switch (fe.Error)
                    {
                        case (Error)69:
                            {
                                return ForceError.NotModified;
                            }
                        case (Error)10:
                        case (Error)12:
                        case (Error)13:
                        case (Error)14:
                        case (Error)24:
                        case (Error)71:
                        case (Error)78:
                        case (Error)119:
                        case (Error)125:
                        case (Error)162:
                        case (Error)178:
                            {
                                return ForceError.BadRequest;
                            }
                        case (Error)3:
                        case (Error)4:
                        case (Error)49:
                        case (Error)57:
                        case (Error)181:
                            {
                                return ForceError.Unauthorized;
                            }
                        case (Error)18:
                        case (Error)29:
                        case (Error)30:
                        case (Error)31:
                        case (Error)33:
                        case (Error)35:
                        case (Error)62:
                        case (Error)73:
                        case (Error)79:
                        case (Error)205:
                        case (Error)207:
                        case (Error)219:
                            {
                                return ForceError.Forbidden;
                            }
                        case (Error)7:
                        case (Error)65:
                            {
                                return ForceError.NotFound;
                            }
                        case (Error)147:
                            {
                                return ForceError.NotAllowed;
                            }
                        case (Error)77:
                        case (Error)80:
                            {
                                return ForceError.Timeout;
                            }
                        case (Error)2:
                        case (Error)85:
                        case (Error)86:
                        case (Error)223:
                        case (Error)231:
                            {
                                return ForceError.Unsupported;
                            }
                        case (Error)81:
                        case (Error)149:
                            {
                                return ForceError.InternalError;
                            }
                        default:
                            {
                                // Unlisted values fall back to the HTTP status, used only when
                                // ForceError has a member with that same number; otherwise the
                                // result is Unknown.
                                if (Enum.IsDefined(typeof(ForceError),
                                    (ForceError)fe.HttpStatusCode))
                                {
                                    return (ForceError)fe.HttpStatusCode;
                                }
                            }
                            break;
                    }
                }
                else if (ex is HttpRequestException hre)
                {
                    // Transport failures reach here wrapped, with the WebException as the inner
                    // exception.
                    WebException we = hre?.InnerException as WebException;
                    if (we != null)
                    {
                        switch (we.Status)
                        {
                            // An HTTP error response is mapped by its status code under the same
                            // rule as above.
                            case WebExceptionStatus.ProtocolError:
                                {
                                    HttpWebResponse hwr =
                                        we.Response as HttpWebResponse;
                                    if (hwr != null)
                                    {
                                        ForceError statusError = (ForceError)hwr.StatusCode;
                                        if (Enum.IsDefined(typeof(ForceError), statusError))
                                        {
                                            return statusError;
                                        }
                                    }
                                }
                                break;
                            // Certificate and TLS handshake failures are reported as Unauthorized.
                            case WebExceptionStatus.TrustFailure:
                            case WebExceptionStatus.SecureChannelFailure:
                                {
                                    return ForceError.Unauthorized;
                                }
                            case WebExceptionStatus.MessageLengthLimitExceeded:
                                {
                                    return ForceError.Forbidden;
                                }
                            // Network-level failures become ServiceUnavailable, which every
                            // retrying caller retries.
                            case WebExceptionStatus.NameResolutionFailure:
                            case WebExceptionStatus.ConnectFailure:
                            case WebExceptionStatus.ReceiveFailure:
                            case WebExceptionStatus.SendFailure:
                            case WebExceptionStatus.PipelineFailure:
                            case WebExceptionStatus.ConnectionClosed:
                            case WebExceptionStatus.Timeout:
                            case WebExceptionStatus.ProxyNameResolutionFailure:
                                {
                                    return ForceError.ServiceUnavailable;
                                }
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // no process
            }
            // Also reached when inspecting the exception itself throws, since that is swallowed
            // above.
            return ForceError.Unknown;
        }
        /// <summary>
        /// Releases both clients. Exceptions are only written to the console, so Dispose never
        /// throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Set before disposing so the flag is true even when a Dispose call below fails.
                IsDisposed = true;
                _authClient?.Dispose();
                _client?.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
        #endregion
        #region private function
        /// <summary>
        /// All messages from this class go to the shared Logger under one source name.
        /// </summary>
        private static void WriteLog(LOG_LEVEL level, string log)
        {
            Logger.WriteLog("ForceManager", level, log);
        }
        /// <summary>
        /// Escapes a value for a single-quoted SOQL literal; null is returned unchanged and
        /// interpolates as an empty string.
        /// </summary>
        private static string EscapeSoql(string value)
        {
            if (value == null)
            {
                return value;
            }
            // Backslashes are doubled before quotes are escaped, so the backslash added before a
            // quote is not doubled again: a\b'c becomes a\\b\'c.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }
        /// <summary>
        /// Encodes the image as a single-frame JPEG and writes it to filePath; failures are logged,
        /// not thrown.
        /// </summary>
        private static void SaveImage(BitmapImage image, string filePath)
        {
            try
            {
                BitmapEncoder jpegEncoder = new JpegBitmapEncoder();
                jpegEncoder.Frames.Add(BitmapFrame.Create(image));
                // FileMode.Create replaces any existing file at the path.
                using (var fs = new System.IO.FileStream(filePath,
                    System.IO.FileMode.Create))
                {
                    jpegEncoder.Save(fs);
                }
            }
            catch (Exception ex)
            {
                WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                    $"SaveImage: {ex.Message}");
            }
        }
        /// <summary>
        /// Refreshes the token when a browser-login session is more than 14 minutes old; the result
        /// is only logged and the caller continues either way.
        /// </summary>
        private async Task TryRefreshToken()
        {
            // Password sessions, where the flag is false, are never refreshed here.
            if (_loginWithPass == false)
            {
                return;
            }
            // For example, a call made 15 minutes after login is past the 14-minute limit and
            // triggers a refresh.
            TimeSpan limitTime = new TimeSpan(0, 14, 0);
            if (DateTime.Now - lastLoginTime > limitTime)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"Last login over 14 min, try refresh token...");
                // lastLoginTime is not reset here, so the elapsed time keeps counting from the
                // login.
                bool check = await RefreshTokenAsync();
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"Rry refresh token result=" + check.ToString());
                return;
            }
        }
        /// <summary>
        /// Uses lastToken to get fresh tokens into _authClient and _client and reports success as a
        /// bool; every exception is caught and logged.
        /// </summary>
        private async Task<bool> RefreshTokenAsync()
        {
            try
            {
                // Creates a client when none exists, for example after Dispose-free paths left it
                // null.
                if (_authClient == null)
                {
                    _authClient = new AdvancedAuthClient();
                }
                if (_useSandbox)
                {
                    await _authClient.TokenRefreshAsync(
                        _clientID, lastToken, _clientSecret,
                        "https://test.salesforce.com/services/oauth2/token");
                }
                else
                {
                    await _authClient.TokenRefreshAsync(
                        _clientID, lastToken, _clientSecret);
                }
                // The data client holds the token it was built with, so it is built again with
                // the new one.
                _client = new AdvancedForceClient(_authClient.InstanceUrl,
                    _authClient.AccessToken, _authClient.ApiVersion);
                WriteLog(LOG_LEVEL.LL_TRACE_LOG,
                    "RefreshTokenAsync() success");
                return true;
            }
            catch (ForceAuthException fe)
            {
                WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                    $"RefreshTokenAsync() ForceAuthException: {fe}");
            }
            catch (HttpRequestException hre)
            {
                WriteLog(LOG_LEVEL.LL_SUB_FUNC,
                    $"RefreshTokenAsync() http exception: {hre}");
            }
            catch (Exception e)
            {
                WriteLog(LOG_LEVEL.LL_NORMAL_LOG,
                    $"RefreshTokenAsync() exception: {e}");
            }
            // Any failure ends here with false, leaving the old tokens in place.
            return false;
        }
        /// <summary>
        /// Revokes the current refresh token and then deletes the stored copy.
        /// </summary>
        public async Task LogoutAsync()
        {
            // With no auth client or refresh token this is a no-op, and the stored token is still
            // deleted.
            await LogoutTokenAsync(_authClient?.RefreshToken);
            _deleteTokenDelegate?.Invoke();
        }
        /// <summary>
        /// Posts the token to the revoke endpoint and ignores the outcome.
        /// </summary>
        public async Task LogoutTokenAsync(string token)
        {
            // Null or empty tokens return without any request.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            string mediaType = "application/x-www-form-urlencoded";
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue(mediaType));
            HttpRequestMessage rm = new HttpRequestMessage();
            rm.Method = HttpMethod.Post;
            // The token is sent as a form-encoded "token" field in the POST body.
            rm.RequestUri = new Uri(
                "https://login.salesforce.com/services/oauth2/revoke");
            rm.Content = new FormUrlEncodedContent(
                new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("token", token),
                });
            try
            {
                // The response is neither checked nor read, and any exception is swallowed, so the
                // caller always goes on to delete the stored token.
                var response = await client.SendAsync(rm);
            }
            catch (Exception)
            {
                // 응답이 실패해도 반드시 토큰삭제를 해줘야한다.
            }
        }
        #endregion
    }
}
