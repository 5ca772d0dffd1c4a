using System.IO;
using System.Web;
using ZenroTia.Page;
using Xunit;

namespace ZenroTia.Tests
{
    public class ValidaterTests : System.IDisposable
    {
        // Under Mono a stand-in request sends later config reads to Web.config handling: the
        // database tests' connection string is read before one exists, and none is left behind.
        static ValidaterTests() { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ZenroTia.Entity.FirebirdHelper).TypeHandle); }
        public void Dispose() { HttpContext.Current = null; }

        // a login form as the Login pages register it, posted with the given query
        static void Post(string query)
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/Computer/Login.aspx", query), new HttpResponse(new StringWriter()));
            Validater.Clear();
            Validater.Append(new ValidateInfo("cLoginName", "LoginName", "2..8 chars", (int)ValidateStyle.JustBetween, 2, 8));
            Validater.Append(new ValidateInfo("cPassword", "Password", "6-32 chars", (int)ValidateStyle.Empty, 6, 32));
        }

        [Fact]
        public void LengthOutsideMinMaxFailsAndKeepsNoValue()
        {
            foreach (string name in new string[] { "a", "abcdefghi" })
            {
                Post("cLoginName=" + name);
                Assert.False(Validater.Execute("cLoginName"));
                Assert.Equal("", Validater.Value());
                Assert.EndsWith("2..8 chars", Validater.Echo());
            }
            // empty shows the tips; only the Empty style lets it pass
            Post("");
            Assert.False(Validater.Execute("cLoginName"));
            Assert.Equal("2..8 chars", Validater.Echo());
            Assert.True(Validater.Execute("cPassword"));
            Assert.Equal("", Validater.Value());
        }

        [Fact]
        public void ValidFieldsKeepTheirValueForTheForm()
        {
            Post("cLoginName=ab&cPassword=123456");
            Assert.True(Validater.Execute("cLoginName"));
            Assert.True(Validater.Execute("cPassword"));
            Assert.Equal("cPassword", Validater.Name());
            Assert.Equal("123456", Validater.Value());
            Assert.Equal("", Validater.Echo());
            Assert.Equal("ab", Validater.Value("cLoginName"));
        }
    }
}
