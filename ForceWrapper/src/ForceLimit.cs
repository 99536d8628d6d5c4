/*
 * Maps the limits resource's JSON onto typed classes: each limit is a Max and Remaining pair.
 * DailyApiRequests also carries per-client pairs whose keys are not valid C# names, some
 * containing spaces, hence the explicit JsonProperty names.
 */
using Newtonsoft.Json;

namespace ForceWrapper
{
    public class ForceLimitBase
    {
        [JsonProperty(PropertyName = "Max")]
        public int Max { get; set; }

        [JsonProperty(PropertyName = "Remaining")]
        public int Remaining { get; set; }

    }

    public class DailyApiRequest : ForceLimitBase
    {
        /// <summary>
        /// A client key absent from the response leaves its property null.
        /// </summary>
        [JsonProperty(PropertyName = "WorldCardTeam")]
        public ForceLimitBase WorldCardTeam { get; set; }

        [JsonProperty(PropertyName = "Workbench")]
        public ForceLimitBase Workbench { get; set; }

        [JsonProperty(PropertyName = "Salesforce Mobile Dashboards")]
        public ForceLimitBase MobileDashboards { get; set; }

        [JsonProperty(PropertyName = "Salesforce Touch")]
        public ForceLimitBase Touch { get; set; }
    }

    public class ForceLimit
    {
        [JsonProperty("DailyApiRequests")]
        public DailyApiRequest DailyApiRequests { get; set; }

        [JsonProperty(PropertyName = "DataStorageMB")]
        public ForceLimitBase DataStorageMB { get; set; }

        [JsonProperty(PropertyName = "FileStorageMB")]
        public ForceLimitBase FileStorageMB { get; set; }

    }
}
