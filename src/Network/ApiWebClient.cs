/*
 * Sends form-encoded HTTP requests to one base address and parses each response body as a JSON
 * object. The public Execute methods choose POST or GET and go through Send or SendAsync, which
 * both build the request with the virtual CreateRequestMessage. ApiWebClientEx overrides that hook
 * to add a client id, a version and a Cookie header, and to move an auth token into its own
 * header. Automatic cookie handling is turned off on the handler, so the Cookie header set by hand
 * is the one that is sent.
 */
#region

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CalneTia.Models;
using Newtonsoft.Json.Linq;

#endregion

namespace CalneTia.Network
{
    public class ApiWebClient
    {
        protected HttpClient Client { get; private set; }

        public ApiWebClient(string url)
        {
            var handler = new HttpClientHandler {UseCookies = false};
            Client = new HttpClient(handler) {BaseAddress = new Uri(url)};
        }

        /// <summary>
        /// POST puts the encoded pairs in the body, while GET appends them after a "?", so {a:"1",
        /// b:"2"} gives "path?a=1&amp;b=2" and an empty dictionary gives "path?". Any other request
        /// type throws before a message exists.
        /// </summary>
        protected virtual HttpRequestMessage CreateRequestMessage(string path, Dictionary<string, string> parameters,
            string requestType)
        {
            var _parameters = new List<KeyValuePair<string, string>>();

            foreach (var keyValuePair in parameters)
            {
                _parameters.Add(new KeyValuePair<string, string>(keyValuePair.Key, keyValuePair.Value));
            }

            var content = new FormUrlEncodedContent(_parameters);

            HttpRequestMessage message = null;

            switch (requestType)
            {
                case "POST":
                    message = new HttpRequestMessage(HttpMethod.Post, path);
                    message.Content = content;
                    break;

                case "GET":
                    message = new HttpRequestMessage(HttpMethod.Get,
                        $"{path}?{content.ReadAsStringAsync().Result}");
                    break;

                default:
                    throw new InvalidOperationException("invalid request type");
            }

            return message;
        }

        /// <summary>
        /// Blocks on the call and on reading the body. The body is parsed whatever the status code,
        /// so JObject.Parse throws if an error response is not a JSON object.
        /// </summary>
        protected dynamic Send(string path, Dictionary<string, string> parameters, string requestType)
        {
            var message = CreateRequestMessage(path, parameters, requestType);

            var response = Client.SendAsync(message).Result;
            var str = response.Content.ReadAsStringAsync().Result;
            return JObject.Parse(str);
        }

        /// <summary>
        /// Only the send is awaited; the body is still read by blocking on Result.
        /// </summary>
        protected async Task<dynamic> SendAsync(string path, Dictionary<string, string> parameters, string requestType)
        {
            var message = CreateRequestMessage(path, parameters, requestType);

            var response = await Client.SendAsync(message).ConfigureAwait(false);
            var str = response.Content.ReadAsStringAsync().Result;
            return JObject.Parse(str);
        }

        public Task<dynamic> ExecutePostAsync(string path, Dictionary<string, string> parameters)
        {
            return SendAsync(path, parameters, "POST");
        }

        public dynamic ExecutePost(string path, Dictionary<string, string> parameters)
        {
            return Send(path, parameters, "POST");
        }

        public Task<dynamic> ExecuteGetAsync(string path, Dictionary<string, string> parameters)
        {
            return SendAsync(path, parameters, "GET");
        }

        public dynamic ExecuteGet(string path, Dictionary<string, string> parameters)
        {
            return Send(path, parameters, "GET");
        }
    }

    public class ApiWebClientEx : ApiWebClient
    {
        public ApiWebClientEx(string url) : base(url) { }

        /// <summary>
        /// Changes the caller's dictionary in place: it adds the id and version keys and removes
        /// auth_token, so the same dictionary carries these changes into any later call. An unknown
        /// request type throws before the dictionary is touched.
        /// </summary>
        protected override HttpRequestMessage CreateRequestMessage(string path, Dictionary<string, string> parameters,
            string requestType)
        {
            var cid = Settings.ClientSettings.Default.ClientID;
            var orig_version = MainModel.OrigVersion;

            switch (requestType)
            {
                case "POST":
                    // POST bodies carry the id as print_client_id, while GET queries carry it as
                    // cid.
                    parameters["print_client_id"] = cid;
                    break;

                case "GET":
                    parameters["cid"] = cid;
                    break;

                default:
                    throw new InvalidOperationException("invalid request type");
            }

            parameters["version"] = orig_version;

            // The token is taken out before the base call builds the request, so it is sent only
            // in the X-AuthToken header, never in the query string or the body.
            string auth = null;
            if (parameters.ContainsKey("auth_token"))
            {
                auth = parameters["auth_token"];
                parameters.Remove("auth_token");
            }

            var message = base.CreateRequestMessage(path, parameters, requestType);
            // The cookie repeats the same id and version that were added to the parameters.
            message.Headers.Add("Cookie", $"a2ppcid={cid}; a2ppcversion={orig_version}");
            if (auth != null)
                message.Headers.Add("X-AuthToken", auth);

            return message;
        }
    }
}
