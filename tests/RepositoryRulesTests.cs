/*
 * Checks how repositories turn server and network failures into exceptions or a null result,
 * calling them through IoC without any view model. Tests change the token, client id and the
 * static base URL; TestApp.Start in the constructor sets them up again for each test.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Services;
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
            // A token the server does not know must surface as UnauthorizedAccessException.
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Mvx.Resolve<ICompositionRepository>().Get(FeedFilterType.Friends, "", 1));

            // With no token and an empty client id, password sign-in must also raise
            // UnauthorizedAccessException.
            TestApp.Settings.Token = null;
            TestApp.Settings.ClientId = "";
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Mvx.Resolve<IAuthenticationRepository>().Authenticate("anna@example.com", "anna-secret"));
        }

        [Fact]
        public async Task MissingProfileReadsAsNull()
        {
            TestApp.Settings.Token = await Mvx.Resolve<IAuthenticationRepository>().Authenticate("anna@example.com", "anna-secret");
            // A profile id with no user reads as null rather than throwing.
            Assert.Null(await Mvx.Resolve<IUserRepository>().GetProfile(987654));
        }

        [Fact]
        public async Task FailedRequestsAndUploadsRaiseTheirErrorAndEndTheUploadTask()
        {
            var uploads = (UploadRepository)Mvx.Resolve<IUploadRepository>();
            // A wrong path on the running server makes the stream upload throw
            // InvalidOperationException; the closed port then gives HttpRequestException.
            AbstractRepository.BaseUrl = _server.Url + "nowhere/";
            await Assert.ThrowsAsync<InvalidOperationException>(() => uploads.Upload(MediaType.Picture, new MemoryStream(new byte[] { 1 }), "x", "x.png", CancellationToken.None));
            AbstractRepository.BaseUrl = "http://127.0.0.1:1/";
            await Assert.ThrowsAsync<HttpRequestException>(() => Mvx.Resolve<IStaticContentRepository>().MailTermsOfService());
            await Assert.ThrowsAsync<HttpRequestException>(() => uploads.Upload(MediaType.Picture, new byte[] { 1 }, "x", "x.png", CancellationToken.None));
            // ThrowsAsync matches the exact type, so the split upload must throw a plain
            // Exception, not a subclass.
            await Assert.ThrowsAsync<Exception>(() => uploads.UploadSplit(MediaType.Picture, new byte[] { 1 }, "x", "x.png", CancellationToken.None));
            // The base URL is restored before checking that the failed uploads left no upload
            // marked in progress.
            AbstractRepository.BaseUrl = _server.Url;
            Assert.False(Mvx.Resolve<IBackgroundNotificationService>().UploadInProgress);
        }
    }
}
