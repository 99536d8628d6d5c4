/*
 * Stand-in for the Salesforce REST client's sign-in (Salesforce.Common.AuthenticationClient), which
 * no registry serves. It signs in to the LocalOrg on this machine rather than to a login server:
 * a user name (any password), or a code from the browser that stands for its user, gives an access
 * token for that org, and the code also gives a refresh token that TokenRefreshAsync redeems.
 * Client id, secret and token endpoint are not checked, and no login host is reached.
 */
using System;
using System.Threading.Tasks;
using Salesforce.Common.Models.Json;

namespace Salesforce.Common
{
    public class AuthenticationClient : IDisposable
    {
        public string InstanceUrl { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string Id { get; set; }
        public string ApiVersion { get; set; }

        public AuthenticationClient(string apiVersion)
        {
            ApiVersion = apiVersion;
        }

        public Task UsernamePasswordAsync(string clientId, string clientSecret, string username, string password)
        {
            return Task.Run(() => SignIn(username));
        }

        public Task WebServerAsync(string clientId, string clientSecret, string redirectUri, string code,
            string tokenRequestEndpointUrl = null)
        {
            return Task.Run(() =>
            {
                SignIn(code);
                RefreshToken = LocalOrg.Open().IssueRefreshToken(code);
            });
        }

        public Task TokenRefreshAsync(string clientId, string refreshToken, string clientSecret = "",
            string tokenRequestEndpointUrl = null)
        {
            return Task.Run(() =>
            {
                SignIn(LocalOrg.Open().Redeem(refreshToken));
                RefreshToken = refreshToken;
            });
        }

        private void SignIn(string user)
        {
            if (string.IsNullOrEmpty(user))
            {
                throw new ForceAuthException(Error.InvalidGrant, "authentication failure");
            }
            LocalOrg org = LocalOrg.Open();
            AccessToken = org.SignIn(user);
            InstanceUrl = org.Url;
            Id = org.Url + "/id/" + Uri.EscapeDataString(user);
        }

        public void Dispose()
        {
        }
    }
}
