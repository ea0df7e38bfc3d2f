// Replacement for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices): the client, which hands its
// requests to the in-process backend stand-in (MobileServices.Backend) instead of sending them over the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MobileServices.Backend;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>Client of the mobile backend: sign-in, tables and custom APIs.</summary>
    public class MobileServiceClient
    {
        /// <summary>The header that carries the signed-in user's token.</summary>
        internal const string AuthHeader = "X-ZUMO-AUTH";

        /// <summary>Creates a client for the backend at the given address; nothing is sent there, the backend stand-in answers in-process.</summary>
        public MobileServiceClient(string applicationUrl, string applicationKey)
        {
        }

        /// <summary>The signed-in user; its token goes with every call.</summary>
        public MobileServiceUser CurrentUser { get; set; }

        /// <summary>
        /// The sign-in stand-in: the user of that provider signs in at once, the backend issues a token,
        /// and the user becomes CurrentUser.
        /// </summary>
        public async Task<MobileServiceUser> LoginAsync(Android.Content.Context context, MobileServiceAuthenticationProvider provider)
        {
            var request = CreateRequest(HttpMethod.Post, ".auth/login/" + ProviderName(provider), null);
            var response = await SendAsync(request);
            var body = JObject.Parse(await response.Content.ReadAsStringAsync());
            var user = new MobileServiceUser((string)body["user"]["userId"])
            {
                MobileServiceAuthenticationToken = (string)body["authenticationToken"]
            };
            CurrentUser = user;
            return user;
        }

        /// <summary>The table named after T.</summary>
        public IMobileServiceTable<T> GetTable<T>()
        {
            return new MobileServiceTable<T>(this, typeof(T).Name);
        }

        /// <summary>Calls a custom API with the parameters in the query string and reads its JSON answer as T.</summary>
        public async Task<T> InvokeApiAsync<T>(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            var response = await InvokeApiAsync(apiName, null, method, null, parameters);
            var json = await response.Content.ReadAsStringAsync();
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>Calls a custom API with the given body and headers and returns its answer.</summary>
        public async Task<HttpResponseMessage> InvokeApiAsync(string apiName, HttpContent content, HttpMethod method,
            IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters)
        {
            var request = CreateRequest(method ?? HttpMethod.Post, "api/" + apiName, parameters);
            request.Content = content;
            if (requestHeaders != null)
            {
                foreach (var header in requestHeaders)
                {
                    request.Headers.Remove(header.Key);
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && content != null)
                    {
                        content.Headers.Remove(header.Key);
                        content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            return await SendAsync(request);
        }

        /// <summary>A request for a path relative to the backend, with the current user's token.</summary>
        internal HttpRequestMessage CreateRequest(HttpMethod method, string path, IDictionary<string, string> parameters)
        {
            if (parameters != null && parameters.Count > 0)
            {
                path += "?" + string.Join("&", parameters.Select(p =>
                    Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            var request = new HttpRequestMessage(method, new Uri(path, UriKind.Relative));
            var user = CurrentUser;
            if (user != null && !string.IsNullOrEmpty(user.MobileServiceAuthenticationToken))
            {
                request.Headers.TryAddWithoutValidation(AuthHeader, user.MobileServiceAuthenticationToken);
            }
            return request;
        }

        /// <summary>A JSON body for a request.</summary>
        internal static HttpContent JsonContent(JToken body)
        {
            return new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");
        }

        /// <summary>Hands the request to the backend off the caller's thread; an error answer is thrown.</summary>
        internal async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            var response = await Task.Run(() => MobileBackend.Send(request));
            if (!response.IsSuccessStatusCode)
            {
                throw new MobileServiceInvalidOperationException(await ErrorMessage(response), request, response);
            }
            return response;
        }

        /// <summary>The message of an error answer: its "message" or "error", else the status.</summary>
        static async Task<string> ErrorMessage(HttpResponseMessage response)
        {
            try
            {
                var body = JObject.Parse(await response.Content.ReadAsStringAsync());
                var message = (string)body["message"] ?? (string)body["error"];
                if (!string.IsNullOrEmpty(message))
                {
                    return message;
                }
            }
            catch (JsonException)
            {
            }
            return string.Format("The request could not be completed.  ({0})", response.ReasonPhrase);
        }

        /// <summary>The provider's name in the sign-in address.</summary>
        static string ProviderName(MobileServiceAuthenticationProvider provider)
        {
            return provider == MobileServiceAuthenticationProvider.WindowsAzureActiveDirectory
                ? "aad"
                : provider.ToString().ToLowerInvariant();
        }
    }
}
