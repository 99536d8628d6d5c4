/*
 * Stand-in for the Salesforce REST client's data part (Salesforce.Force.ForceClient), which no
 * registry serves. It queries and changes the records of the LocalOrg that the instance URL names;
 * _jsonHttpClient is open to subclasses, which read further resources through it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Salesforce.Common;
using Salesforce.Common.Models.Json;

namespace Salesforce.Force
{
    public class ForceClient : IDisposable
    {
        private static readonly JsonSerializer serializer =
            new JsonSerializer { NullValueHandling = NullValueHandling.Ignore };
        protected readonly JsonHttpClient _jsonHttpClient;
        private readonly LocalOrg org;
        private readonly string accessToken;
        private readonly string apiVersion;

        public ForceClient(string instanceUrl, string accessToken, string apiVersion)
        {
            org = LocalOrg.At(new Uri(instanceUrl));
            this.accessToken = accessToken;
            this.apiVersion = apiVersion;
            _jsonHttpClient = new JsonHttpClient(accessToken);
        }

        public Task<QueryResult<T>> QueryAsync<T>(string query)
        {
            return Task.Run(() =>
            {
                (int total, JArray records) = org.Query(query, accessToken);
                return new QueryResult<T> { Done = true, TotalSize = total, Records = records.ToObject<List<T>>() };
            });
        }

        /// <summary>
        /// Sends the record's non-null properties as the new record's values.
        /// </summary>
        public Task<SuccessResponse> CreateAsync(string objectName, object record)
        {
            return Task.Run(() => new SuccessResponse
                { Success = true, Id = org.Create(objectName, JObject.FromObject(record, serializer), accessToken) });
        }

        public Task<SuccessResponse> UpdateAsync(string objectName, string recordId, object record)
        {
            return Task.Run(() =>
            {
                org.Update(objectName, recordId, JObject.FromObject(record, serializer), accessToken);
                return new SuccessResponse { Success = true, Id = recordId };
            });
        }

        public Task<bool> DeleteAsync(string objectName, string recordId)
        {
            return Task.Run(() =>
            {
                org.Delete(objectName, recordId, accessToken);
                return true;
            });
        }

        /// <summary>
        /// Reads the user info at the given path from this org, whatever host the URL names.
        /// </summary>
        public Task<T> UserInfo<T>(string url)
        {
            return _jsonHttpClient.HttpGetAsync<T>(new Uri(org.Url + new Uri(url).AbsolutePath));
        }

        public Task<DescribeGlobalResult<T>> GetObjectsAsync<T>()
        {
            return _jsonHttpClient.HttpGetAsync<DescribeGlobalResult<T>>(
                new Uri(org.Url + "/services/data/" + apiVersion + "/sobjects/"));
        }

        public void Dispose()
        {
        }
    }
}
