using DeviceAPP;
using Xunit;

namespace DeviceAPP.Tests
{
    public class CookieVisitorTests
    {
        [Fact]
        public void VisitKeepsTheSessionCookieThatGetCookieFindsByTheDeviceUrl()
        {
            var visitor = new CookieVisitor();
            bool delete = false;

            visitor.Visit(new CefSharp.Cookie { Name = "theme", Value = "dark", Path = "/", Domain = "10.0.0.5" }, 0, 2, ref delete);
            visitor.Visit(new CefSharp.Cookie { Name = "user_sid", Value = "abc", Path = "/", Domain = "10.0.0.7" }, 1, 2, ref delete);

            Assert.True(visitor.validCookie);
            Assert.Equal("abc", visitor.GetCookie("http://10.0.0.7:3000").Value);
            // The theme cookie's host gives null, since GetCookie finds only the session cookie.
            Assert.Null(visitor.GetCookie("http://10.0.0.5:3000"));
            // A URL with no dotted IP address gives an empty string, not null.
            Assert.Equal("", CookieVisitor.ExtractIpAddress("http://localhost/login"));
        }
    }
}
