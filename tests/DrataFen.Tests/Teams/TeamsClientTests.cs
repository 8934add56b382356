/*
 * Exercises the Teams library against a local GraphServer loaded from Teams/tenant.json. Join
 * seeds an MSAL token cache, encrypted for the current user, into a registry value or a temp file.
 * It then signs in silently and gives the application a GraphServiceClient whose BaseUrl is the
 * local server. The tests read the user's organizations, teams and channels, upload files and post
 * cards, and check the results by listing drive items and the messages the server received. Each
 * test instance starts its own server; Dispose stops it, deletes the temp files and removes the
 * test registry subtree.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DrataFen.Capture;
using Microsoft.Graph.Auth;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solvivia.SiliconCore.TeamsIntegration;
using Solvivia.SiliconCore.TeamsIntegration.Models;
using Stubs;
using Xunit;

namespace DrataFen.Tests.Teams
{
    /// <summary>
    /// The Teams library against the loopback Graph stand-in, joined as App.SetupTeamsIntegration does.
    /// </summary>
    public class TeamsClientTests : IDisposable
    {
        private const string ClientId = "6731de76-14a6-49ae-97bc-6eba6914391e";
        private const string TenantId = "2f4a9838-26b7-47ee-be60-ccc1fdec5953";
        private const string UserId = "9188040d-6c67-4c5b-b112-36a304b66dad";
        /// <summary>
        /// Full path including the hive, as Registry.SetValue needs it; Dispose removes its parent
        /// key under HKEY_CURRENT_USER.
        /// </summary>
        private const string RegistryKey = "HKEY_CURRENT_USER\\Software\\DrataFen.Tests\\Teams";
        /// <summary>
        /// Secret written into the seeded cache; the server accepts it, while
        /// AFailingServiceSurfacesAsNoInternetException uses one it refuses.
        /// </summary>
        private const string Token = "tenant-access-token";

        /// <summary>
        /// Resolved against the test output directory, so tenant.json must be copied there with the
        /// build.
        /// </summary>
        private readonly GraphServer server = new GraphServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Teams", "tenant.json"));
        /// <summary>
        /// GetTempFileName creates an empty file; tests also use this name with .png and .mp4
        /// appended, and Dispose deletes all three.
        /// </summary>
        private readonly string tempFile = Path.GetTempFileName();

        public TeamsClientTests()
        {
            server.Start(0);
        }

        public void Dispose()
        {
            server.Stop();
            // File.Delete does not throw for a missing file, so names a test never created are
            // deleted without error.
            foreach (string file in new[] { tempFile, tempFile + ".png", tempFile + ".mp4" })
            {
                File.Delete(file);
            }
            // False means no exception when the key is absent, e.g. when the test used only the
            // file cache.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\DrataFen.Tests", false);
        }

        [Fact]
        public async Task GetUserWithChildrenReturnsOrganizationTeamsChannelsAndFilesFolders()
        {
            // GetUser(true) fills in the children, so organizations, teams, channels and files
            // folders are all loaded by this one call.
            var user = await (await Join(Token)).GetUser(true);

            Assert.Equal(("Ann de Vries", "ann@contoso.example", "Member"), (user.DisplayName, user.Email, user.Type));
            var organization = Assert.Single(user.Organizations);
            Assert.Equal("Contoso", organization.DisplayName);
            Assert.Equal(new[] { "Support Desk", "Releases" }, organization.Teams.Select(t => t.DisplayName));
            Assert.Equal(Microsoft.Graph.TeamVisibilityType.Private, organization.Teams[0].Visibility);
            Assert.Equal(new[] { "General", "Screenshots" }, organization.Teams[0].Channels.Select(c => c.DisplayName));
            Assert.Equal(Microsoft.Graph.ChannelMembershipType.Private, organization.Teams[0].Channels[1].MembershipType);
            Assert.Equal(Microsoft.Graph.TeamVisibilityType.HiddenMembership, organization.Teams[1].Visibility);
            Assert.Equal(Microsoft.Graph.ChannelMembershipType.Shared, organization.Teams[1].Channels[1].MembershipType);
            Assert.All(organization.Teams.SelectMany(t => t.Channels), c =>
            {
                // Each channel's files folder carries the channel's name and a drive id, and its
                // ParentTeam lists the channel among its own channels.
                Assert.Equal(c.DisplayName, c.FilesFolder.Name);
                Assert.NotNull(c.FilesFolder.ParentReference.DriveId);
                Assert.Contains(c, c.ParentTeam.Channels);
            });
        }

        [Fact]
        public async Task AddFileNamesByTypeIntoTheFolderCreateFolderMakesAndFindsAgain()
        {
            var client = await Join(Token);
            var channel = (await client.GetUser(true)).Organizations[0].Teams[0].Channels[0];

            // AddFile derives the extension from TeamFileType (Image gives .png, PlainText gives
            // .txt) and stores the bytes as given: 3 bytes, and 4 for "note" in UTF-8.
            var png = await client.AddFile(channel, new MemoryStream(new byte[] { 1, 2, 3 }), TeamFileType.Image, "shot", "Captures");
            var txt = await client.AddFile(channel, new MemoryStream(Encoding.UTF8.GetBytes("note")), TeamFileType.PlainText, "note", "Captures");

            Assert.Equal(("shot.png", 3L, "note.txt", 4L), (png.Name, png.AdditionalData["size"], txt.Name, txt.AdditionalData["size"]));
            // Called after the uploads already made the folder, so it must return the existing
            // one; the channel folder holds exactly one child named Captures.
            var folder = await client.CreateFolder(channel, "Captures");
            var drive = client.GraphServiceClient.Drives[folder.ParentReference.DriveId];
            Assert.Equal(new[] { "shot.png", "note.txt" }, (await drive.Items[folder.Id].Children.Request().GetAsync()).Select(i => i.Name));
            Assert.Equal("Captures", Assert.Single(await drive.Items[channel.FilesFolder.Id].Children.Request().GetAsync()).Name);
        }

        [Fact]
        public async Task UpdateChannelsForTeamReplacesTheChannelsWithOnesThatTakeAFileWithoutAFolder()
        {
            var client = await Join(Token);
            var team = (await client.GetUser(true)).Organizations[0].Teams[0];

            // The channels are replaced, yet the new objects must keep their FilesFolder, because
            // AddFile without a folder name writes straight into it.
            await client.UpdateChannelsForTeam(team);

            Assert.Equal(new[] { "General", "Screenshots" }, team.Channels.Select(c => c.DisplayName));
            var file = await client.AddFile(team.Channels[0], new MemoryStream(new byte[] { 1, 2 }), TeamFileType.Image, "shot");
            var drive = client.GraphServiceClient.Drives[team.Channels[0].FilesFolder.ParentReference.DriveId];
            Assert.Equal(file.Id, Assert.Single(await drive.Items[team.Channels[0].FilesFolder.Id].Children.Request().GetAsync()).Id);
        }

        [Fact]
        public async Task PromptForAuthenticationReportsAFailedSignIn()
        {
            // With the cache file gone there is no account to use; the prompt must report false
            // and leave Authenticated false.
            File.Delete(tempFile);
            var application = new ClientApplication(ClientId, tempFile);

            Assert.False(await application.PromptForAuthentication());
            Assert.False(application.Authenticated);
        }

        [Fact]
        public async Task AddLargeFileUploadsAFileOfSeveralSlices()
        {
            var client = await Join(Token);
            var channel = (await client.GetUser(true)).Organizations[0].Teams[1].Channels[0];
            // 3 × 327,680 − 1000 = 982,040 bytes, so at 320 KiB per slice the upload takes three
            // slices, the last one 1000 bytes short.
            var bytes = new byte[3 * 320 * 1024 - 1000];
            // A fixed seed makes the content the same on every run.
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(tempFile, bytes);

            var item = await client.AddLargeFile(channel, tempFile, "recording.mp4", "Recordings");

            Assert.Equal(("recording.mp4", (long)bytes.Length), (item.Name, item.AdditionalData["size"]));
            // BitConverter yields uppercase hex pairs joined by dashes; removing the dashes gives
            // the form the server reports under file.hashes.sha1Hash.
            Assert.Equal(BitConverter.ToString(SHA1.Create().ComputeHash(bytes)).Replace("-", ""), (string)((JObject)item.AdditionalData["file"])["hashes"]["sha1Hash"]);
        }

        [Fact]
        public async Task ShareToTeamsPutsAPngIntoTheChannelFolderAndPostsTheCardWithTheFileLinks()
        {
            var client = await Join(Token);
            var team = (await client.GetUser(true)).Organizations[0].Teams[0];
            var channel = team.Channels[1];
            string png = tempFile + ".png";
            using (var bitmap = new System.Drawing.Bitmap(3, 2))
            {
                bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            }

            // The text holds quotes and a backslash to check that they survive JSON escaping into
            // the card.
            string link = await CaptureTasks.ShareToTeams(client, png, png, team, channel, "Klik op \"Opslaan\" in C:\\temp", true);

            var file = Assert.Single(await client.GraphServiceClient.Drives[channel.FilesFolder.ParentReference.DriveId].Items[channel.FilesFolder.Id].Children.Request().GetAsync());
            Assert.Equal((Path.GetFileName(png), new FileInfo(png).Length), (file.Name, (long)file.AdditionalData["size"]));
            // Exactly one message is posted, and its card is a JSON string inside the first
            // attachment's content.
            var message = Assert.Single(server.Messages);
            var card = JObject.Parse((string)message["attachments"][0]["content"]);
            // Card body order: [0] file name, [1] the text passed in, [2] a select action opening
            // the file's WebUrl, [3] an action set whose first URL downloads the file.
            Assert.Equal((file.Name, "Klik op \"Opslaan\" in C:\\temp", file.WebUrl), ((string)card["body"][0]["text"], (string)card["body"][1]["text"], (string)card["body"][2]["selectAction"]["url"]));
            Assert.EndsWith("/_layouts/download.aspx?SourceUrl=" + file.WebUrl, (string)card["body"][3]["actions"][0]["url"]);
            // The image bytes are carried in hostedContents; decoding them back must give the 3×2
            // bitmap saved above.
            using (var image = System.Drawing.Image.FromStream(new MemoryStream((byte[])message["hostedContents"][0]["contentBytes"])))
            {
                Assert.Equal(new System.Drawing.Size(3, 2), image.Size);
            }
            // The returned link is a Teams message link built on the escaped channel id.
            Assert.StartsWith($"https://teams.microsoft.com/l/message/{Uri.EscapeDataString(channel.Id)}/", link);
        }

        [Fact]
        public async Task ShareToTeamsOnTheUiThreadUploadsAnMp4InAnUploadSessionAndWithoutTheAttachmentLinksTheFile()
        {
            var client = await Join(Token);
            var team = (await client.GetUser(true)).Organizations[0].Teams[1];
            var channel = team.Channels[0];
            // 2 × 327,680 + 10 = 655,370 bytes, just over two 320 KiB units.
            var bytes = new byte[2 * 320 * 1024 + 10];
            new Random(3).NextBytes(bytes);
            File.WriteAllBytes(tempFile + ".mp4", bytes);

            // Runs the share under a one-thread synchronization context, so continuations posted
            // back to it run on this thread through OnUiThread's loop, as they would from the
            // program's UI.
            string link = OnUiThread(() => CaptureTasks.ShareToTeams(client, tempFile + ".mp4", null, team, channel, "Release run", false));

            var file = Assert.Single(await client.GraphServiceClient.Drives[channel.FilesFolder.ParentReference.DriveId].Items[channel.FilesFolder.Id].Children.Request().GetAsync());
            // The mp4 keeps the temp file's name and full size, and the returned link is the
            // file's WebUrl.
            Assert.Equal((Path.GetFileName(tempFile) + ".mp4", (long)bytes.Length, file.WebUrl), (file.Name, (long)file.AdditionalData["size"], link));
            // No message reaches the server in this call.
            Assert.Empty(server.Messages);
        }

        [Fact]
        public async Task AFailingServiceSurfacesAsNoInternetException()
        {
            // Uses the file-based cache; the server refuses this token, and the library must
            // report it as NoInternetException.
            var client = await Join("token-the-service-refuses", fileCache: true);

            await Assert.ThrowsAsync<NoInternetException>(() => client.GetUser(true));
        }

        [Fact]
        public void TheConstructorRefusesAnUnauthenticatedClientApplication()
        {
            // No silent sign-in took place, so Authenticated stays false even though a Graph
            // client is set.
            var application = new ClientApplication(ClientId, tempFile) { GraphServiceClient = new Microsoft.Graph.GraphServiceClient(null) };

            // ThrowsAny accepts any exception type, so the check is made on the type's name.
            Assert.Equal("NotAuthenticatedException", Assert.ThrowsAny<Exception>(() => new TeamsClient(application)).GetType().Name);
        }

        /// <summary>
        /// Runs the task on this thread with a one-thread synchronization context, as the program's UI thread has,
        /// until it and every callback posted before it ended have run; an exception in any of them is thrown here.
        /// </summary>
        private static T OnUiThread<T>(Func<Task<T>> start)
        {
            var context = new OneThreadContext();
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var task = start();
                // Runs on the default scheduler rather than the context, so it can end the
                // consuming loop below once the task has ended, whether it succeeded or failed.
                task.ContinueWith(_ => context.Queue.CompleteAdding(), TaskScheduler.Default);
                // Blocks on the queue and runs each posted callback on this thread in the order it
                // was posted.
                foreach (var (callback, state) in context.Queue.GetConsumingEnumerable())
                {
                    callback(state);
                }
                // The task has ended by now; GetResult rethrows its exception directly instead of
                // wrapping it in an AggregateException.
                return task.GetAwaiter().GetResult();
            }
            finally
            {
                // Restored even when a callback or the task throws, so later code on this thread
                // keeps its own context.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private sealed class OneThreadContext : SynchronizationContext
        {
            public BlockingCollection<(SendOrPostCallback, object)> Queue { get; } = new BlockingCollection<(SendOrPostCallback, object)>();

            /// <summary>
            /// Only Post is queued; Send keeps the base behaviour.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => Queue.Add((d, state));
        }

        /// <summary>
        /// Seeds the token cache (registry, or file) with a signed-in account and an unexpired access token,
        /// signs in silently and builds the Graph client on the stand-in.
        /// </summary>
        private async Task<TeamsClient> Join(string accessToken, bool fileCache = false)
        {
            // The cache is stored encrypted with DPAPI for the current user with no extra entropy,
            // so the library can decrypt it when it loads the cache.
            byte[] cache = ProtectedData.Protect(Encoding.UTF8.GetBytes(MsalCache(accessToken)), null, DataProtectionScope.CurrentUser);
            ClientApplication application;
            if (fileCache)
            {
                File.WriteAllBytes(tempFile, cache);
                application = new ClientApplication(ClientId, tempFile);
            }
            else
            {
                Registry.SetValue(RegistryKey, "teams", cache, RegistryValueKind.Binary);
                // Registry-backed cache: the key path, the value name teams, and null as the last
                // argument.
                application = new ClientApplication(ClientId, RegistryKey, "teams", null);
            }

            // Silent sign-in must succeed from the seeded cache; the TeamsClient constructor
            // refuses an application that is not authenticated.
            await application.TryGetSilentToken();
            Assert.True(application.Authenticated);

            var authProvider = new InteractiveAuthenticationProvider(application.PublicClientApp, application.Scopes);
            // BaseUrl sends every Graph request to the local server.
            application.GraphServiceClient = new Microsoft.Graph.GraphServiceClient(authProvider) { BaseUrl = server.BaseUrl };
            return new TeamsClient(application);
        }

        /// <summary>
        /// An MSAL v3 token cache for one account of the stand-in's tenant.
        /// </summary>
        private static string MsalCache(string accessToken)
        {
            // The home account id is the user id and tenant id joined by a dot, and it ties
            // together the account, access token and refresh token entries.
            string homeAccountId = UserId + "." + TenantId, environment = "login.microsoftonline.com";
            // The token counts as cached now and expires 3600 seconds later, so it stays valid for
            // the test run; times are written as strings of Unix seconds.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return JsonConvert.SerializeObject(new
            {
                Account = new { a = new { home_account_id = homeAccountId, environment, realm = TenantId, local_account_id = UserId, username = "ann@contoso.example", authority_type = "MSSTS" } },
                AccessToken = new { t = new { home_account_id = homeAccountId, environment, client_id = ClientId, credential_type = "AccessToken", realm = TenantId, target = "user.read", secret = accessToken, cached_at = $"{now}", expires_on = $"{now + 3600}", extended_expires_on = $"{now + 3600}" } },
                RefreshToken = new { r = new { home_account_id = homeAccountId, environment, client_id = ClientId, credential_type = "RefreshToken", secret = "refresh-token" } }
            });
        }
    }
}
