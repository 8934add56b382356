/*
 * Tests HttpHelper and AuthorisationHelper against a MeldingensysteemServer seeded from
 * Zalsavex/service.json. ServiceFixture starts the server once per test class and writes its
 * address into the zalsavex_base_url setting of the executable's config, putting the original back
 * on dispose. The AppConfig collection turns off parallel runs for every class that saves this
 * file. Each test instance builds a helper from a token issued for known credentials, then checks
 * lookups, call creation and update, document uploads and the results returned when the service
 * cannot be reached.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DrataFen.Config;
using Microsoft.Office.Interop.Outlook;
using Stubs;
using Xunit;
using Zalsavex.CallApplication.Model.Helper;
using Zalsavex.CallApplication.OutlookAddin.Classes;
using Zalsavex.CallApplication.OutlookAddin.Models;

namespace DrataFen.Tests.Zalsavex
{
    /// <summary>
    /// The loopback Meldingensysteem stand-in at zalsavex_base_url for the tests of one class; the
    /// setting is restored afterwards.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// One server serves every test in the class, so calls and documents added by one test stay
        /// visible to later ones.
        /// </summary>
        public readonly MeldingensysteemServer Server = new MeldingensysteemServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Zalsavex", "service.json"));
        /// <summary>
        /// Field initializers run before the constructor rewrites the setting, so this holds the
        /// original value.
        /// </summary>
        private readonly string baseUrl = AppConfig.zalsavex_base_url;

        public ServiceFixture()
        {
            Server.Start(0);
            SetBaseUrl(Server.BaseUrl);
        }

        public static void SetBaseUrl(string url)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings["zalsavex_base_url"].Value = url;
            config.Save();
        }

        public void Dispose()
        {
            SetBaseUrl(baseUrl);
            Server.Stop();
        }
    }

    /// <summary>
    /// Tests that write AppConfig's file run alone, so no other test reads or saves it meanwhile.
    /// </summary>
    [CollectionDefinition("AppConfig", DisableParallelization = true)]
    public class AppConfigCollection
    {
    }

    /// <summary>
    /// HttpHelper and AuthorisationHelper against the stand-in, as App.SetZalsavexIntegration joins them.
    /// </summary>
    [Collection("AppConfig")]
    public class HttpHelperTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture service;
        private readonly HttpHelper helper;

        public HttpHelperTests(ServiceFixture service)
        {
            this.service = service;
            // The token is requested after the fixture set the URL, so the local server issues it.
            helper = new HttpHelper(AuthorisationHelper.GetAccessToken("ann", "Geheim-1"));
        }

        [Fact]
        public void TokenOnlyForGoodCredentialsAndSetCanConnectFollowsIt()
        {
            Assert.True(helper.SetCanConnect());
            // The password check is case-sensitive: "geheim-1" gets no token, and neither does a
            // null password.
            Assert.Null(AuthorisationHelper.GetAccessToken("ann", "geheim-1"));
            Assert.Null(AuthorisationHelper.GetAccessToken("ann", null));
            // Without a token, or with one the server does not know, SetCanConnect reports false.
            Assert.False(new HttpHelper(null).SetCanConnect());
            Assert.False(new HttpHelper("stale").SetCanConnect());
        }

        [Fact]
        public async Task LookupsGiveTheServiceLists()
        {
            Assert.Equal(new[] { "Polisportaal", "Schadeportaal" }, (await helper.GetZalsavexApplicationsAsync()).Select(a => a.Name));
            Assert.Equal(new[] { "Productie", "Acceptatie" }, (await helper.GetEnvironmentsAsync(1)).Select(e => e.Name));
            // Filtering by application alone gives two versions, adding environment 11 leaves one,
            // and no filter gives all three.
            Assert.Equal(new short[] { 101, 102 }, (await helper.GetVersionsAsync(1, null)).Select(v => v.Id));
            Assert.Equal("Release 5.2", (await helper.GetVersionsAsync(1, 11)).Single().Description);
            Assert.Equal(3, (await helper.GetVersionsAsync(null, null)).Count());
            Assert.Equal(new[] { "Fout", "Standaard verzoek" }, (await helper.GetCategoriesAsync()).Select(c => c.Title));
            Assert.Equal(new[] { "Hoog", "Normaal" }, (await helper.GetPrioritiesAsync(1)).Select(p => p.Title));
            Assert.Equal(new short[] { 1, 2 }, (await helper.GetSubCategoriesAsync()).Select(s => s.CategoryId));
            Assert.Equal(new[] { "Aangemeld", "In behandeling" }, (await helper.GetStatussesAsync()).Select(s => s.Title));
            Assert.Equal(new[] { "E-mail", "CaptureTool" }, (await helper.GetSourcesAsync()).Select(s => s.Title));
            var users = (await helper.GetUsersAsync()).ToList();
            Assert.Equal(("adevries", "Piet Jansen"), (users[0].WindowsName, users[1].ToString()));
            Assert.Contains(await helper.GetCalls(), c => c.FullTitle == "41 - Inloggen mislukt");
            Assert.Equal(7, await helper.GetUserIdByToken());
            Assert.True(await helper.HasSupplierOrZalsavexSupportRole());
            // The second user's token is valid but lacks the role, so the check is false.
            Assert.False(await new HttpHelper(AuthorisationHelper.GetAccessToken("piet", "Piet-2")).HasSupplierOrZalsavexSupportRole());
        }

        [Fact]
        public async Task CreatedCallTakesItsDocumentsAndAWrongReferenceCreatesNothing()
        {
            var model = new CallAddViewModel
            {
                ZALSAVEXApplicationId = 1, EnvironmentId = 11, Title = "Knop reageert niet", IsVisibleForMembers = true, CategoryId = 1, SubCategoryId = 1,
                StatusId = 1, AssignedToUserId = 2582, CreatedByUserId = 7, SourceId = 2, PriorityId = 1, Description = "Zie opname", DetectedInFullVersionId = 102,
                InternalCommentZALSAVEX = "", InternalCommentZALSAVEXSolvivia = ""
            };
            var created = await helper.CreateCallAsync(model);
            byte[] png = { 137, 80, 78, 71, 13, 10, 0, 255 };

            Assert.True(await helper.AddDocumentToCallAsync(created.Id, "opname 1.png", png));
            // The same bytes under an .exe name are refused, while the .png name is accepted.
            Assert.False(await helper.AddDocumentToCallAsync(created.Id, "setup.exe", png));
            Assert.EndsWith("/calls/" + created.Id, created.CallViewLink);
            var call = (await helper.GetCalls()).Single(c => c.Id == created.Id);
            Assert.Equal(("Knop reageert niet", (short?)1, 2582, (short?)102, (short)2), (call.Title, call.SubcategoryId, call.AssignedToUserId, call.DetectedInFullVersionId, call.SourceId));
            var document = Assert.Single(service.Server.Documents(created.Id));
            Assert.Equal("opname 1.png", document.FileName);
            Assert.Equal(png, document.Data);
            // A priority the service does not know makes CreateCallAsync return null instead of
            // throwing.
            model.PriorityId = 9;
            Assert.Null(await helper.CreateCallAsync(model));
        }

        [Fact]
        public async Task UpdateSetsStatusAndAppendsLogOfAnExistingCallOnly()
        {
            var updated = await helper.UpdateCallAsync(41, 2, "Schermopname toegevoegd");

            var call = (await helper.GetCalls()).Single(c => c.Id == 41);
            // The new remark is appended to the existing log after a CRLF, and the status is set
            // to the id passed in.
            Assert.Equal((41, (short)2, "Gemeld door klant\r\nSchermopname toegevoegd"), (updated.Id, call.StatusId, call.RemarksLog));
            // An unknown call id gives null.
            Assert.Null(await helper.UpdateCallAsync(999, 2, "x"));
        }

        [Fact]
        public async Task AddMailToCallAttachesTheMailAsMsgNamedAfterItsSubject()
        {
            var mail = new MailItem { Subject = "Factuur #12", Body = "Zie bijlage", Sender = new AddressEntry { Address = "klant@example.com" } };

            await helper.AddMailToCall(41, mail);

            // Last, because the shared server may already hold other documents for call 41.
            var document = service.Server.Documents(41).Last();
            // The "#" in the subject becomes a space in the file name: "Factuur #12" gives
            // "Factuur  12.msg", with two spaces.
            Assert.Equal("Factuur  12.msg", document.FileName);
            // The stored bytes include a header line carrying the subject.
            Assert.Contains("Subject: Factuur #12", Encoding.UTF8.GetString(document.Data));
        }

        [Fact]
        public async Task UnreachableServiceGivesNullAndFalseInsteadOfThrowing()
        {
            // Obtained while the setting still points at the running server.
            string token = AuthorisationHelper.GetAccessToken("ann", "Geheim-1");
            // Port 1 on loopback, where nothing listens, so every request fails to connect.
            ServiceFixture.SetBaseUrl("http://127.0.0.1:1/");
            try
            {
                var offline = new HttpHelper(token);
                // The helpers return null or false on connection failure instead of throwing.
                Assert.Null(AuthorisationHelper.GetAccessToken("ann", "Geheim-1"));
                Assert.False(offline.SetCanConnect());
                Assert.Null(await offline.GetUserIdByToken());
                Assert.Null(await offline.CreateCallAsync(new CallAddViewModel()));
                Assert.False(await offline.AddDocumentToCallAsync(41, "a.png", new byte[1]));
                Assert.Null(await offline.UpdateCallAsync(41, 1, "x"));
            }
            finally
            {
                // Restored in finally so later tests in the class reach the server even if an
                // assertion failed.
                ServiceFixture.SetBaseUrl(service.Server.BaseUrl);
            }
        }
    }
}
