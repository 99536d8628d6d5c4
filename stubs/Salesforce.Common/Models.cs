/*
 * Stand-in for the Salesforce REST client's JSON models (Salesforce.Common.Models.Json), which no
 * registry serves: the members that ForceWrapper reads.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Salesforce.Common.Models.Json
{
    /// <summary>
    /// Error codes of a refused request. ForceWrapper maps them by number, so each value sits in
    /// the group that its SalesforceManager tables read it as.
    /// </summary>
    public enum Error
    {
        ProcessingError = 0,
        InvalidGrant = 3,
        InvalidSessionId = 4,
        NotFound = 7,
        MalformedQuery = 10,
        InvalidField = 12,
    }

    public class AuthErrorResponse
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }

    public class SuccessResponse
    {
        public string Id { get; set; }
        public bool Success { get; set; }
    }

    public class QueryResult<T>
    {
        public int TotalSize { get; set; }
        public bool Done { get; set; }
        public List<T> Records { get; set; }
        public string NextRecordsUrl { get; set; }
    }

    public class DescribeGlobalResult<T>
    {
        public List<T> SObjects { get; set; }
    }
}
