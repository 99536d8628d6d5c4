/*
 * Extends the Salesforce toolkit's REST clients with a few extra calls. AdvancedForceClient keeps
 * the instance URL and API version it was built with. From them it composes
 * /services/data/{version}/ URLs for the resource root, the limits resource and an object's
 * describe resource, and fetches each through the base class's JSON HTTP client.
 * AdvancedAuthClient reads its InstanceUrl, lists the versions that instance offers and stores the
 * last one after sorting as ApiVersion, the same form of value AdvancedForceClient's constructor
 * takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Salesforce.Common;
using Salesforce.Common.Models.Json;

namespace ForceWrapper
{
    internal class AdvancedForceClient : Salesforce.Force.ForceClient
    {
        /// <summary>
        /// Copies of the constructor arguments, kept because every URL in this class is built from
        /// them.
        /// </summary>
        private readonly string apiVersion;
        private readonly string instanceUrl;

        
        public AdvancedForceClient(string instanceUrl, string accessToken, string apiVersion)
            : base(instanceUrl, accessToken, apiVersion)
        {
            this.instanceUrl = instanceUrl;
            this.apiVersion = apiVersion;
        }

        /// <summary>
        /// Reads the version's resource root and returns true only when the sobjects, query and
        /// identity entries are all non-empty; if any one is empty or absent, it returns false.
        /// </summary>
        public async Task<bool> GetApiAvailabilityAsync()
        {
            var versionChecker = new Uri(instanceUrl + "/services/data/" + apiVersion + "/");

            InternalObject.ForceResource resource = await _jsonHttpClient.HttpGetAsync<InternalObject.ForceResource>(versionChecker);

            if (!String.IsNullOrEmpty(resource.sobjects) &&
                (!String.IsNullOrEmpty(resource.query)) &&
                (!String.IsNullOrEmpty(resource.identity)))
                return true;
            
            return false;
        }

        /// <summary>
        /// Deserializes the limits resource into ForceLimit; JSON keys with no matching property
        /// are ignored by the default Newtonsoft mapping.
        /// </summary>
        public async Task<ForceLimit> GetApiLimitAsync()
        {
            var limitsUri = new Uri(instanceUrl + "/services/data/" + apiVersion + "/limits/");

            return await _jsonHttpClient.HttpGetAsync<ForceLimit>(limitsUri);
        }

        /// <summary>
        /// objectName is appended to the path as given, so it must already be the object's API
        /// name.
        /// </summary>
        public async Task<List<InternalObject.ForceField>> GetFieldsAsync(string objectName)
        {
            var query = new Uri(instanceUrl + "/services/data/" + apiVersion + "/sobjects/" + objectName + "/describe/");
            InternalObject.ForceDescribe response = await _jsonHttpClient.HttpGetAsync<InternalObject.ForceDescribe>(query);
            return response.Fields;
        }

        public async Task<List<string>> GetFieldNamesAsync(string objectName)
        {
            var query = new Uri(instanceUrl + "/services/data/" + apiVersion + "/sobjects/" + objectName + "/describe/");
            InternalObject.ForceDescribe response = await _jsonHttpClient.HttpGetAsync<InternalObject.ForceDescribe>(query);

            // Keeps only fields flagged Custom, so standard fields are left out; the names stay in
            // describe order.
            return response.Fields.Where(f => f.Custom == true).Select(f => f.Name).ToList();
        }
    }

    internal class AdvancedAuthClient : Salesforce.Common.AuthenticationClient
    {
        /// <summary>
        /// Requests the unversioned /services/data/ listing with a plain HttpClient and no token
        /// attached. It sets ApiVersion to "v" plus the Version of the last entry after sorting;
        /// for example, a last Version of "40.0" gives "v40.0". ApiVersion stays unchanged when the
        /// body is not a JSON array, the list is empty or that last Version is empty.
        /// </summary>
        public async Task GetLatestVersionAsync()
        {
            try
            {
                string url = InstanceUrl + "/services/data/";

                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(url);
                    string responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (response.IsSuccessStatusCode)
                    {
                        try
                        {
                            if (Newtonsoft.Json.Linq.JToken.Parse(responseContent).Type == Newtonsoft.Json.Linq.JTokenType.Array)
                            {
                                var obj = Newtonsoft.Json.Linq.JArray.Parse(responseContent);
                                List<InternalObject.ForceVersion> versions = JsonConvert.DeserializeObject<List<InternalObject.ForceVersion>>(obj.ToString());
                                if (versions != null )
                                {
                                    if (versions.Count > 0)
                                    {
                                        // List.Sort uses ForceVersion's default comparer, so which
                                        // entry ends up last, and counts as latest, depends on
                                        // that ordering.
                                        versions.Sort();
                                        if ((!string.IsNullOrEmpty(versions.Last().Version)))
                                            ApiVersion = "v" + versions.Last().Version;
                                    }
                                }
                            }
                        }
                        catch(Exception e)
                        {
                            throw new ForceException(Error.ProcessingError, e.Message);
                        }
                    }
                    else
                    {
                        // On a non-success status, the body is read as an authentication error
                        // response, and its error code and description become the ForceException.
                        var errorResponse = JsonConvert.DeserializeObject<AuthErrorResponse>(responseContent);

                        throw new ForceException(errorResponse.Error, errorResponse.ErrorDescription);
                    }
                }
            }
            catch (Exception e)
            {
                // Everything in the try is caught here and rethrown as ForceAuthException with
                // ProcessingError, keeping only the inner message. That includes the
                // ForceException thrown above for a failed status.
                throw new ForceAuthException(Error.ProcessingError, e.Message);
            }

        }

        /// <summary>
        /// Passes v36.0 to the base as the starting ApiVersion, which GetLatestVersionAsync may
        /// replace.
        /// </summary>
        public AdvancedAuthClient()
            : base("v36.0")
        {
            
        }
    }

}
