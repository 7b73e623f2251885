// Stand-in for the device: not the real device, only the HTTP API that DeviceAPP calls on port
// 3000 and the announcements it reads on UDP port 5007, on loopback. Its state lives in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace DeviceStub
{
    public static class Device
    {
        private const string Name = "ICU stand-in";
        private const string LoginForm = "<form method=\"post\" action=\"/login\"><input name=\"username\"><input name=\"password\" type=\"password\"><button>Sign in</button></form>";

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds one device: its sessions and subscription live in this application only.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.Create(args);
            var sessions = new ConcurrentDictionary<string, string>();
            string subscriptionValid = "0";

            app.MapGet("/login", () => Results.Content(LoginForm, "text/html"));
            app.MapPost("/login", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                if (string.IsNullOrEmpty(form["username"]) || string.IsNullOrEmpty(form["password"]))
                {
                    return Results.Unauthorized();
                }
                string sid = Guid.NewGuid().ToString("N");
                sessions[sid] = form["username"];
                context.Response.Cookies.Append("user_sid", sid);
                return Results.Redirect("/device/devicedata");
            });

            // The API answers 401 unless the request carries a session cookie this device issued.
            var api = app.MapGroup("/").AddEndpointFilter(async (context, next) =>
                context.HttpContext.Request.Cookies.TryGetValue("user_sid", out var sid) && sessions.ContainsKey(sid)
                    ? await next(context)
                    : Results.Unauthorized());
            api.MapGet("/device/devicedata", () => new { device_name = Name, device_id = "0001", subscription_valid = subscriptionValid });
            api.MapGet("/apisystem/check_mode", () => new { api_mode = "0" });
            api.MapPost("/device/set_ims_sub", (JsonElement data) =>
            {
                subscriptionValid = "1";
            });
            api.MapPost("/subscription/reset", (KeyValuePair<string, string>[] ids) =>
            {
                subscriptionValid = "0";
            });

            app.Lifetime.ApplicationStarted.Register(() => Task.Run(() => Announce(app.Lifetime.ApplicationStopping)));
            return app;
        }

        /// <summary>
        /// Announces the device every few seconds, as one JSON datagram to 127.0.0.1 port 5007.
        /// </summary>
        private static async Task Announce(CancellationToken stopping)
        {
            byte[] message = Encoding.ASCII.GetBytes(JsonSerializer.Serialize(new { ip_address = "127.0.0.1", device_type = "ICU-U-1", device_name = Name }));
            var target = new IPEndPoint(IPAddress.Loopback, 5007);
            using (var udp = new UdpClient())
            {
                try
                {
                    while (true)
                    {
                        await udp.SendAsync(message, message.Length, target);
                        await Task.Delay(TimeSpan.FromSeconds(3), stopping);
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
        }
    }
}
