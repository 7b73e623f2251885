using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using DeviceAPP;
using DeviceStub;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace DeviceAPP.Tests
{
    /// <summary>
    /// The jobs of MainWindow and its dialogs, run through LocalAPIServices against the stand-in
    /// device. One class, so its tests run one at a time over the services' shared cookie jar.
    /// </summary>
    public class LocalAPIServicesTests
    {
        private const string Email = "user@vendor.example";
        private const string Password = "secret";
        /// <summary>
        /// Port 0 lets the system pick a free port for each application; the tests read the real
        /// address back from Urls, so tests never clash over a fixed port.
        /// </summary>
        private static readonly string[] Loopback = { "--urls", "http://127.0.0.1:0" };

        /// <summary>
        /// Awaits StartAsync so the host listens and fills Urls before the test reads
        /// device.Urls.Single().
        /// </summary>
        private static async Task<WebApplication> Start(WebApplication app)
        {
            await app.StartAsync();
            return app;
        }

        /// <summary>
        /// Signs in through /login as the browser would, and hands the session cookie to
        /// CookieVisitor and back, as MainWindow does.
        /// </summary>
        private static async Task<Cookie> SignIn(string baseUrl)
        {
            var browserCookies = new CookieContainer();
            using (var browser = new HttpClient(new HttpClientHandler { CookieContainer = browserCookies }))
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "username", "admin" }, { "password", "admin" } });
                (await browser.PostAsync(baseUrl + "/login", form)).EnsureSuccessStatusCode();
            }
            var visitor = new CookieVisitor();
            bool delete = false;
            // Each System.Net cookie is copied field by field into a CefSharp.Cookie, the type the
            // browser's cookie store would hand to the visitor.
            foreach (Cookie cookie in browserCookies.GetAllCookies())
            {
                visitor.Visit(new CefSharp.Cookie { Name = cookie.Name, Value = cookie.Value, Path = cookie.Path, Domain = cookie.Domain }, 0, 1, ref delete);
            }
            return visitor.GetCookie(baseUrl);
        }

        /// <summary>
        /// The test's own token and subscription service: a password grant for the test's user
        /// gives a token only when giveToken is set, and the subscription request needs it.
        /// </summary>
        private static Task<WebApplication> StartSignInService(bool giveToken)
        {
            // The service runs on its own loopback port, apart from the device, so a test can
            // start it without a device at all.
            var app = WebApplication.Create(Loopback);
            app.MapPost("/Token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                // All four checks must hold. With giveToken false, even correct credentials get
                // the error body.
                bool granted = giveToken && form["grant_type"] == "password" && form["username"] == Email && form["password"] == Password;
                // A refused grant still answers 200 with an error field and no access_token, so
                // GetSubscriptionID must notice the missing token, not a failed status.
                return granted ? Results.Json(new { access_token = "T1" }) : Results.Json(new { error = "invalid_grant" });
            });
            // The Post body is bound from JSON. The call succeeds only with the bearer token T1
            // from /Token and the same credentials, and then gives the id S-42.
            app.MapPost("/subscription", (HttpRequest request, Post post) =>
                request.Headers.Authorization == "Bearer T1" && post.Email == Email && post.Password == Password
                    ? Results.Content("{\"Subscription_id\":\"S-42\"}", "application/json")
                    : Results.Unauthorized());
            return Start(app);
        }

        /// <summary>
        /// Binding to port 0 and stopping at once leaves a port that nothing listens on, so calls
        /// to it get their connection refused.
        /// </summary>
        private static string FreeLoopbackUrl()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        [Fact]
        public async Task RegisterSubscribesTheDevice()
        {
            await using (var device = await Start(Device.Build(Loopback)))
            await using (var signInService = await StartSignInService(true))
            {
                string baseUrl = device.Urls.Single();
                string service = signInService.Urls.Single();
                Cookie cookie = await SignIn(baseUrl);
                // The subscription starts at "0" on a new device. This call also puts the cookie
                // in the services' jar, which the cookie-less SetIMSData call below needs.
                Assert.Equal("0", (await LocalAPIServices.GetSystemAsync(baseUrl, cookie)).subscription_valid);

                // GetSubscriptionID first gets a token from /Token, then posts to /subscription
                // with it. Only that order yields S-42.
                string id = await LocalAPIServices.GetSubscriptionID(service + "/Token", service + "/subscription", new Post { Email = Email, Password = Password });

                Assert.Equal("S-42", id);
                Assert.True(await LocalAPIServices.SetIMSData(baseUrl, new IMSSubscriptionData { username = Email, password = Password, subscription_id = id }));
                Assert.Equal("1", (await LocalAPIServices.GetSystemAsync(baseUrl, cookie)).subscription_valid);
            }
        }

        [Fact]
        public async Task ResetEndsTheDevicesSubscription()
        {
            await using (var device = await Start(Device.Build(Loopback)))
            {
                string baseUrl = device.Urls.Single();
                Cookie cookie = await SignIn(baseUrl);
                // As MainWindow.Reset does first; it also puts the cookie in the services' jar.
                await LocalAPIServices.GetSystemAsync(baseUrl, cookie);
                Assert.True(await LocalAPIServices.SetIMSData(baseUrl, new IMSSubscriptionData { username = Email, password = Password, subscription_id = "S-42" }));

                Assert.True(await LocalAPIServices.ResetDevice(baseUrl, new IMSSubscriptionData { subscription_id = "1" }));
                Assert.Equal("0", (await LocalAPIServices.GetSystemAsync(baseUrl, cookie)).subscription_valid);
            }
        }

        [Fact]
        public async Task GetApiModeReadsTheDevicesMode()
        {
            await using (var device = await Start(Device.Build(Loopback)))
            {
                string baseUrl = device.Urls.Single();

                Assert.Equal("0", (await LocalAPIServices.GetApiMode(baseUrl, await SignIn(baseUrl))).api_mode);
            }
        }

        [Fact]
        public async Task GetSystemAsyncWithoutTheDevicesSessionGivesNull()
        {
            await using (var device = await Start(Device.Build(Loopback)))
            {
                Assert.Null(await LocalAPIServices.GetSystemAsync(device.Urls.Single(), new Cookie("user_sid", "forged", "/", "127.0.0.1")));
                // MainWindow's button poll passes null while no session cookie is captured.
                Assert.Null(await LocalAPIServices.GetApiMode(device.Urls.Single(), null));
                Assert.Null(await LocalAPIServices.GetSystemAsync(device.Urls.Single(), null));
            }
        }

        [Fact]
        public async Task GetSubscriptionIDWithoutAnAccessTokenGivesNull()
        {
            await using (var signInService = await StartSignInService(false))
            {
                string service = signInService.Urls.Single();

                // With giveToken false the token request gets the error body, so no subscription
                // request can carry T1, and the result is null.
                Assert.Null(await LocalAPIServices.GetSubscriptionID(service + "/Token", service + "/subscription", new Post { Email = Email, Password = Password }));
            }
        }

        [Fact]
        public async Task DeviceCallsWhereNothingListensGiveFalse()
        {
            string baseUrl = FreeLoopbackUrl();

            // With no listener on the port, both calls are expected to catch the failed connection
            // and give false.
            Assert.False(await LocalAPIServices.SetIMSData(baseUrl, new IMSSubscriptionData { subscription_id = "S-42" }));
            Assert.False(await LocalAPIServices.ResetDevice(baseUrl, new IMSSubscriptionData { subscription_id = "1" }));
        }

        [Fact]
        public async Task PingHostAnswersOnlyForAReachableHost()
        {
            Assert.True(await LocalAPIServices.PingHost("127.0.0.1"));
            Assert.False(await LocalAPIServices.PingHost("nohost.invalid"));
        }
    }
}
