/*
 * Stand-in for the Salesforce REST client's JSON reader (Salesforce.Common.JsonHttpClient), which no
 * registry serves: it reads a resource of the LocalOrg that the address names, as the signed-in user.
 */
using System;
using System.Threading.Tasks;

namespace Salesforce.Common
{
    public class JsonHttpClient
    {
        private readonly string accessToken;

        public JsonHttpClient(string accessToken)
        {
            this.accessToken = accessToken;
        }

        public Task<T> HttpGetAsync<T>(Uri uri)
        {
            return Task.Run(() => LocalOrg.At(uri).Get(uri.AbsolutePath, accessToken).ToObject<T>());
        }
    }
}
