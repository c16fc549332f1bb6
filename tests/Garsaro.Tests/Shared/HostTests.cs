using garsaro.shared.Tools;
using Xunit;

namespace Garsaro.Tests.Shared
{
    public class S2_HostAuthorisation
    {
        [Fact]
        public void S2_HostMatchesAnyPatternInTheList()
        {
            var hosts = new HostMatch("*.garsaro.com:443, gate-?.local:80/api*");
            Assert.True(hosts.IsValidHost("app.garsaro.com:443"));
            Assert.True(hosts.IsValidHost("gate-1.local:80/api/v1"));
            Assert.False(hosts.IsValidHost("gate-12.local:80/api"));
            Assert.False(hosts.IsValidHost("garsaro.com:443"));
        }

        [Fact]
        public void S2_WildcardEscapesRegexCharacters()
        {
            var m = new WildcardMatch("a+b.c");
            Assert.True(m.IsMatch("a+b.c"));
            Assert.False(m.IsMatch("aab.c"));
            Assert.False(m.IsMatch("a+bxc"));
        }
    }
}
