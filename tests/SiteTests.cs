/*
 * Checks where the site root sends people: a visitor goes to the desktop or the mobile login page,
 * chosen by the user agent alone, and a logged-in member goes to a desktop page that is not a
 * login page.
 */
using Xunit;

namespace ZenroTia.Tests
{
    public class SiteTests
    {
        [Fact]
        public void HomeSendsVisitorsToTheLoginOfTheirBrowser()
        {
            SiteClient visitor = new SiteClient();
            visitor.Get("/");
            Assert.Equal("/Computer/Login.aspx", visitor.Location);
            Assert.Contains("name=\"cPassword\"", visitor.Get("/Computer/Login.aspx"));

            SiteClient phone = new SiteClient();
            // Only the user agent differs from the first visitor, and it alone switches the
            // redirect to the mobile login.
            phone.UserAgent = "Mozilla/5.0 (iPhone; CPU iPhone OS 6_0 like Mac OS X) Mobile/10A403";
            phone.Get("/");
            Assert.Equal("/Mobile/Login.aspx", phone.Location);
        }

        [Fact]
        public void MemberIsLoggedInAfterRegistering()
        {
            SiteClient alice = SiteClient.Member("alice");
            alice.Get("/");
            Assert.StartsWith("/Computer/", alice.Location);
            Assert.DoesNotContain("Login", alice.Location);
        }
    }
}
