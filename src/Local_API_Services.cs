/*
 * Wraps HTTP calls from the app to a device's local REST endpoints and to a token-protected
 * subscription service, plus an ICMP reachability check. Device calls go through GetClient, which
 * builds a fresh client per call over one static cookie jar, so a cookie added by GetSystemAsync
 * or GetApiMode is sent on later device requests to the same host. Each method disposes its client
 * and turns any failure into null or false instead of throwing. GetSubscriptionID first gets a
 * bearer token with a password grant, then posts the same object with that token.
 */
namespace DeviceAPP
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using System.Net.NetworkInformation;
    using Newtonsoft.Json.Linq;
    using System.Collections.Generic;
    using System.Windows.Markup;
    using DeviceAPP;
    using System.Windows;

    public class LocalAPIServices
    {
        /// <summary>
        /// Accepts JSON, sends Connection: close so the server drops the connection after each
        /// reply, and gives up after 20 seconds; disposing the client also disposes its handler.
        /// </summary>
        private static HttpClient GetClient(string url)
        {
            var handler = new HttpClientHandler()
            {
                UseCookies = true,
                CookieContainer = cookieJar,
                UseDefaultCredentials = false
            };
            var client = new HttpClient(handler)
            {
                BaseAddress = new Uri(url),
                DefaultRequestHeaders =
                {
                    Accept =
                    {
                        new MediaTypeWithQualityHeaderValue("application/json")
                    },
                    ConnectionClose = true
                },
                Timeout = TimeSpan.FromSeconds(20)
            };
            return client;
        }
        /// <summary>
        /// Static and shared by every client from GetClient, so cookies last for the life of the
        /// process.
        /// </summary>
        static CookieContainer cookieJar = new CookieContainer();
        private static bool debugPresent = false;
        public static async Task<ICUDeviceData> GetSystemAsync(string baseUrl, Cookie cookie)
        {
            // The cookie stays in the shared jar after this call and is sent on later requests to
            // the same host; with no cookie, the request goes with what the jar holds.
            if (cookie != null)
                cookieJar.Add(cookie);
            using (var client = GetClient(baseUrl))
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync("/device/devicedata");
                    response.EnsureSuccessStatusCode();
                    // A non-2xx status throws at EnsureSuccessStatusCode and lands in the catch,
                    // so callers get null for HTTP errors, timeouts and unparsable JSON alike.
                    return JsonConvert.DeserializeObject<ICUDeviceData>(await response.Content.ReadAsStringAsync());
                }
                catch (Exception ex)
                {
                     
                    return null;
                }
            }
        }
        
        /// <summary>
        /// Ping.Send blocks the calling thread for up to 5000 ms despite the Task return type; only
        /// PingException is caught, so other exceptions, such as for a null address, reach the
        /// caller.
        /// </summary>
        public static async Task<bool> PingHost(string nameOrAddress)
        {
            bool pingable = false;
            Ping pinger = null;

            try
            {
                pinger = new Ping();
                PingReply reply = pinger.Send(nameOrAddress, 5000);
                pingable = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                if (pinger != null)
                {
                    pinger.Dispose();
                }
            }

            return pingable;
        }

        public static async Task<bool> SetIMSData(string baseUrl, IMSSubscriptionData subscriptionData)
        {
            using (var client = GetClient(baseUrl))
            {
                try
                {
                    // True only when the device answers with a 2xx status.
                    var content = new StringContent(JsonConvert.SerializeObject(subscriptionData), Encoding.UTF8, "application/json");
                    (await client.PostAsync("/device/set_ims_sub", content))
                            .EnsureSuccessStatusCode();
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Both requests run on one client and wait with .Result, so the method finishes
        /// synchronously. If the token reply has no access_token or the second reply has no
        /// Subscription_id, SelectToken gives null, ToString throws, and the catch returns null.
        /// </summary>
        public static async Task<string> GetSubscriptionID(string Tokenurl, string SubscriptionURL, Post post)
        {
            var LoginCreds = new[]
            {
                new KeyValuePair<string, string>("grant_type", "password"),
                new KeyValuePair<string, string>("username", post.Email),
                new KeyValuePair<string, string>("password", post.Password)
            };
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    Uri u = new Uri(Tokenurl);
                    var json = JObject.Parse(client.PostAsync(u, new FormUrlEncodedContent(LoginCreds)).Result.Content.ReadAsStringAsync().Result);
                    string token = json.SelectToken("access_token").ToString();


                    Uri newurl = new Uri(SubscriptionURL);
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    // The whole post object is serialized, so its Email and Password go into this
                    // body as well.
                    var content = new StringContent(JsonConvert.SerializeObject(post), Encoding.UTF8, "application/json");
                    var request = client.PostAsync(newurl, content).Result.Content.ReadAsStringAsync().Result;

                    var response = JObject.Parse(request);

                    return response.SelectToken("Subscription_id").ToString();
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }

        public static async Task<bool> ResetDevice(string baseUrl, IMSSubscriptionData subscriptionData)
        {
            using (var client = GetClient(baseUrl))
            {
                // Newtonsoft writes KeyValuePair as an object with Key and Value, so the body is
                // [{"Key":"id","Value":"<subscription_id>"}], not {"id":...}.
                var Creds = new[]
                {
                new KeyValuePair<string, string>("id", subscriptionData.subscription_id),
                };

                try
                {
                    var content = new StringContent(JsonConvert.SerializeObject(Creds), Encoding.UTF8, "application/json");
                    (await client.PostAsync("/subscription/reset", content))
                            .EnsureSuccessStatusCode();
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Same cookie handling and error-to-null pattern as GetSystemAsync, against
        /// /apisystem/check_mode.
        /// </summary>
        public static async Task<ApiModeCollector> GetApiMode(string baseUrl, Cookie cookie)
        {
            if (cookie != null)
                cookieJar.Add(cookie);
            using (var client = GetClient(baseUrl))
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync("/apisystem/check_mode");

                    response.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<ApiModeCollector>(await response.Content.ReadAsStringAsync());
                }
                catch
                {
                    return null;
                }
            }
        }
    }

    public class LoginCredentails
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
