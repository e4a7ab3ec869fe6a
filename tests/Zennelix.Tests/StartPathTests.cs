using Xunit;

namespace Zennelix.Tests
{
    public class StartPathTests
    {
        [Fact]
        public void FirstLaunchShowsLanguagePageThenLoginReachesMainMenu()
        {
            using var rig = new Rig();
            Assert.Contains("LanguagePage", rig.Screen());
            var login = rig.FirstLogin();
            Assert.Contains("PAGE MainMenu", login);
        }
    }
}
