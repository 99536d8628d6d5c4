/*
 * Downloads an image from a URL using a bearer token and turns it into a frozen WPF BitmapImage.
 * Each call builds and disposes its own HttpClient. An empty argument, a 204, a non-image content
 * type or any exception during the request or decode all end in a null result instead of a thrown
 * error. Exceptions are also written to the log.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace ForceWrapper
{
    class ForceImageClient
    {
        const string UserAgent = "forcedotcom-toolkit-dotnet";
        private readonly string ApiVersion;
        /// <summary>
        /// A null or empty version falls back to v36.0; the version appears only in the User-Agent
        /// header.
        /// </summary>
        public ForceImageClient(string apiVersion)
        {
            if (String.IsNullOrEmpty(apiVersion))
                ApiVersion = "v36.0";
            else
                ApiVersion = apiVersion;
        }

        public async Task<BitmapImage> GetImageAsync(string uri, string token)
        {
            if (String.IsNullOrEmpty(uri) || String.IsNullOrEmpty(token))
                return null;

            HttpClient _httpClient = new HttpClient();
            _httpClient.DefaultRequestHeaders.UserAgent.Clear();
            // The User-Agent is the toolkit name, a slash and the version; with v36.0, the value
            // ends in /v36.0.
            _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd($"{UserAgent}/{ApiVersion}");
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            BitmapImage finalImage = null;
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(uri).ConfigureAwait(false);

                if (response.StatusCode == HttpStatusCode.NoContent)  // 204  photo is empty
                {
                    _httpClient.Dispose();
                    return null;
                }


                // Any content type not starting with "image", such as text/html, leaves finalImage
                // null.
                if (response.Content.Headers.ContentType.MediaType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = stream;
                        // OnLoad makes EndInit read the whole stream into memory, so the image
                        // stays valid after the using block disposes the stream. Freeze then makes
                        // it read-only and usable from threads other than the one that created it.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        image.Freeze();
                        finalImage = image;
                    }
                }
                _httpClient.Dispose();
            }
            catch (Exception e)
            {
                Logger.WriteLog("ForceManager", LOG_LEVEL.Error, "Get profile pic exceptin: " + e?.ToString());
                _httpClient?.Dispose();
                finalImage = null;
            }
            return finalImage;
        }
    }
}
