using System;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>The repositories' own rules against the backend stand-in.</summary>
    [Collection("Mvx")]
    public class RepositoryRulesTests
    {
        private readonly ServerFixture _server;

        public RepositoryRulesTests(ServerFixture server)
        {
            _server = server;
            TestApp.Start(server.Url);
        }

        [Fact]
        public async Task UnknownTokenAndMissingClientBecomeUnauthorizedAccess()
        {
            TestApp.Settings.Token = "no-such-token";
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Mvx.Resolve<ICompositionRepository>().Get(FeedFilterType.Friends, "", 1));

            TestApp.Settings.Token = null;
            TestApp.Settings.ClientId = "";
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Mvx.Resolve<IAuthenticationRepository>().Authenticate("anna@example.com", "anna-secret"));
        }

        [Fact]
        public async Task MissingProfileReadsAsNull()
        {
            TestApp.Settings.Token = await Mvx.Resolve<IAuthenticationRepository>().Authenticate("anna@example.com", "anna-secret");
            Assert.Null(await Mvx.Resolve<IUserRepository>().GetProfile(987654));
        }
    }
}
