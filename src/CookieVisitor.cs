using CefSharp;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;

namespace DeviceAPP
{
    internal class  CookieVisitor : ICookieVisitor, IDisposable
    {
        /// <summary>
        /// Keyed by the domain exactly as CefSharp reports it; a later user_sid for the same domain
        /// replaces the earlier one.
        /// </summary>
        private Dictionary<string, System.Net.Cookie> cookiesByIp = new Dictionary<string, System.Net.Cookie>();
        private System.Net.Cookie icuCookie;
        /// <summary>
        /// Set once any user_sid has been seen; ClearCookies does not reset it.
        /// </summary>
        public bool validCookie;
        private static bool debugPresent = false;

        public bool Visit(CefSharp.Cookie cookie, int count, int total, ref bool deleteCookies)
        {

            if (cookie.Name == "user_sid")
            {
                this.icuCookie = new System.Net.Cookie();
                this.icuCookie.Name = cookie.Name;
                this.icuCookie.Value = cookie.Value;
                this.icuCookie.Path = cookie.Path;
                this.icuCookie.Domain = cookie.Domain;
                this.validCookie = true;

                cookiesByIp[cookie.Domain] = this.icuCookie;
            }
            // Returning true asks CefSharp to continue with the remaining cookies.
            return true;
        }

        public void ClearCookies()
        {
            this.cookiesByIp.Clear();
        }
        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Only records that disposal happened; there is nothing else to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }
        #endregion

        /// <summary>
        /// Returns null when no cookie was stored for that IP, or when the URL does not match the
        /// pattern.
        /// </summary>
        public System.Net.Cookie GetCookie(string ipAddress)
        {
            return cookiesByIp.GetValueOrDefault(ExtractIpAddress(ipAddress));
        }

        public static string ExtractIpAddress(string input)
        {
            // Requires http and a colon after the host, so an https URL or one with no port finds
            // nothing.
            string pattern = @"http://(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}):";
            // When nothing matches, group 1 is empty, so GetCookie looks up the empty string.
            return Regex.Match(input, pattern).Groups[1].Value;
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }

}
