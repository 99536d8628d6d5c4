/*
 * Stand-in for the Salesforce REST client's data part (Salesforce.Force.ForceClient), which no
 * registry serves. It queries and changes the records of the LocalOrg that the instance URL names,
 * a query's records in batches; _jsonHttpClient is open to subclasses, which read further
 * resources through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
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
        // A query answers with at most this many records a batch, as the service does by default.
        private const int BatchSize = 2000;
        private readonly Dictionary<string, (int, JArray)> pending = new Dictionary<string, (int, JArray)>();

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
                return Batch<T>(total, records);
            });
        }

        /// <summary>
        /// Hands out the next batch of the query whose earlier batch named this URL.
        /// </summary>
        public Task<QueryResult<T>> QueryContinuationAsync<T>(string nextRecordsUrl)
        {
            return Task.Run(() =>
            {
                (int, JArray) rest;
                lock (pending)
                {
                    if (!pending.TryGetValue(nextRecordsUrl ?? "", out rest))
                    {
                        throw new ForceException(Error.NotFound, "No query at " + nextRecordsUrl, HttpStatusCode.NotFound);
                    }
                    pending.Remove(nextRecordsUrl);
                }
                return Batch<T>(rest.Item1, rest.Item2);
            });
        }

        /// <summary>
        /// The first BatchSize records; the rest wait under the NextRecordsUrl that the result names.
        /// </summary>
        private QueryResult<T> Batch<T>(int total, JArray records)
        {
            var result = new QueryResult<T> { Done = records.Count <= BatchSize, TotalSize = total,
                Records = new JArray(records.Take(BatchSize)).ToObject<List<T>>() };
            if (!result.Done)
            {
                result.NextRecordsUrl = "/services/data/" + apiVersion + "/query/" + Guid.NewGuid().ToString("N");
                lock (pending)
                {
                    pending[result.NextRecordsUrl] = (total, new JArray(records.Skip(BatchSize)));
                }
            }
            return result;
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
