/*
 * Reads a signed-in user's joined teams, their channels and each channel's files folder from
 * Microsoft Graph into the Team, Channel, Organization and TeamsUser models. It writes back by
 * uploading files into a channel's folders and by posting adaptive-card messages to a channel.
 * Every call goes through the GraphServiceClient of the ClientApplication, and the constructor
 * requires that object to be authenticated with that client set. GetUser builds the whole tree
 * through GetOrganizations, and UpdateAllForTeamsUserChannels or UpdateChannelsForTeam refresh
 * channels later; CreateFolder loads a missing FilesFolder and serves both upload methods. Most
 * methods turn any failure into NoInternetException.
 */
using System;
using System.Linq;
using Microsoft.Graph;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;

namespace Solvivia.SiliconCore.TeamsIntegration.Models
{
    /// <summary>
    /// Class TeamsClient.
    /// </summary>
    public class TeamsClient
    {
        #region Properties

        /// <summary>
        /// Gets the graph service client.
        /// </summary>
        /// <value>The graph service client.</value>
        public GraphServiceClient GraphServiceClient { get => ClientApplication == null ? null : ClientApplication.GraphServiceClient; }


        /// <summary>
        /// Gets the application.
        /// </summary>
        /// <value>The application.</value>
        public ClientApplication ClientApplication { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TeamsClient" /> class.
        /// </summary>
        /// <param name="clientApplication">The client application.</param>
        /// <exception cref="NotAuthenticatedException"></exception>
        /// <exception cref="System.Exception">Graph service client not set. Please set this first by using your preffered authentication provider.</exception>
        public TeamsClient(ClientApplication clientApplication)
        {
            // Checked only here; the GraphServiceClient property reads through ClientApplication
            // on every call, so later changes to that object affect all methods below.
            if (!clientApplication.Authenticated)
            {
                throw new NotAuthenticatedException();
            }

            if (clientApplication.GraphServiceClient == null)
            {
                throw new System.Exception("Graph service client not set. Please set this first by using your preffered authentication provider.");
            }

            ClientApplication = clientApplication;
        }

        /// <summary>
        /// Mutates the given user's teams in place and returns the same instance. A failure for one
        /// team stops the walk with NoInternetException, so earlier teams are already refreshed and
        /// later ones are not.
        /// </summary>
        public async Task<TeamsUser> UpdateAllForTeamsUserChannels(TeamsUser teamsUser)
        {
            // Organizations and each organization's Teams list must be non-null.
            foreach (var organization in teamsUser.Organizations)
            {
                foreach (var team in organization.Teams)
                {
                    // Replaces each team's channels, so calling this twice gives the same list.
                    await UpdateChannelsForTeam(team);
                }
            }

            return teamsUser;
        }

        /// <summary>
        /// Updates the teams for organization.
        /// </summary>
        /// <param name="organization">The organization.</param>
        /// <returns>Task&lt;List&lt;Team&gt;&gt;.</returns>
        public async Task<List<Team>> UpdateTeamsForOrganization(Organization organization)
        {
            // Requests full team objects and has no try/catch, so Graph errors reach the caller
            // unchanged; only the page returned by this one request is read.
            var joinedTeams = await this.GraphServiceClient.Me.JoinedTeams
            .Request()
            .GetAsync();

            // The organization argument is not read; each team in the new list has an empty
            // Channels list and no ParentOrganization.
            List<Team> teamsForOrg = new List<Team>();
            foreach (var team in joinedTeams)
            {
                teamsForOrg.Add(new Team()
                {
                    Id = team.Id,
                    DisplayName = team.DisplayName,
                    Description = team.Description,
                    WebUrl = team.WebUrl,
                    IsArchived = team.IsArchived ?? false,
                    Channels = new List<Channel>(),
                    Visibility = team.Visibility
                });
            }

            return teamsForOrg;
        }

        /// <summary>
        /// Updates the channels for team.
        /// </summary>
        /// <param name="team">The team.</param>
        /// <returns>Task&lt;Team&gt;.</returns>
        /// <exception cref="NoInternetException"></exception>
        public async Task<Team> UpdateChannelsForTeam(Team team)
        {
            try
            {
                // Selects only the fields copied into Channel below; other properties of the
                // returned channels stay null.
                var channels = await this.GraphServiceClient.Teams[team.Id].Channels
                   .Request().Select(m => new
                   {
                       m.DisplayName,
                       m.Description,
                       m.WebUrl,
                       m.Email,
                       m.MembershipType,
                       m.Id,
                   })
                   .GetAsync();

                // Cleared only after the channel list request succeeded, so a failure there keeps
                // the old channels, while a failure in the folder loop leaves the list partly
                // rebuilt. Team.Channels must be non-null.
                team.Channels.Clear();
                foreach (var channel in channels)
                {
                    // One extra request per channel; the folder's ParentReference supplies the
                    // DriveId that CreateFolder and the upload methods use to address it.
                    var folder = await this.GraphServiceClient.Teams[team.Id].Channels[channel.Id].FilesFolder
                        .Request().Select(m => new
                        {
                            m.Id,
                            m.ParentReference,
                            m.Name
                        }).GetAsync();

                    // ParentTeam is set directly here, since the team already exists.
                    team.Channels.Add(new Channel()
                    {
                        Id = channel.Id,
                        ParentTeam = team,
                        DisplayName = channel.DisplayName,
                        Description = channel.Description,
                        Email = channel.Email,
                        WebUrl = channel.WebUrl,
                        FilesFolder = folder,
                        MembershipType = channel.MembershipType
                    });
                }

                return team;
            }
            catch (System.Exception e)
            {
                // Internet connection issue
                throw new NoInternetException();
            }
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <returns>Task&lt;TeamsUser&gt;.</returns>
        /// <exception cref="NoInternetException"></exception>
        public async Task<TeamsUser> GetUser(bool includeChildren = false)
        {
            // Any failure, including one while loading organizations, ends in NoInternetException,
            // and the original exception is not kept.
            try
            {
                var meDetails = await this.GraphServiceClient.Me.Request().Select(u => new
                {
                    u.UserType,
                    u.Mail,
                    u.DisplayName
                })
                  .GetAsync();

                // Organizations comes from GetOrganizations, which also uses includeChildren to
                // decide whether channels and their folders are loaded.
                TeamsUser teamsUser = new TeamsUser()
                {
                    Type = meDetails.UserType,
                    DisplayName = meDetails.DisplayName,
                    Email = meDetails.Mail,
                    Organizations = await this.GetOrganizations(includeChildren)
                };
                return teamsUser;
            }
            catch (System.Exception e)
            {
                // Internet connection issue
                throw new NoInternetException();
            }
        }

        /// <summary>
        /// Posts to the channel an adaptive card showing the attachment's name, the text, the
        /// image, and links to open and download the file, then returns the new message's web URL.
        /// attachment must have WebUrl and Name set; imgHeight and imgWidth are not read.
        /// </summary>
        public async Task<string> PostChatMessageWithImageAttachment(Team team, Channel channel, string text, DriveItem attachment, byte[] imgAsByte, int imgHeight, int imgWidth, string clickImageToolTip)
        {
            // The hosted content's temporaryId must equal the id in imageSrcLink, and the body's
            // attachment tag must equal the attachment's Id; each pair takes its value from one of
            // these two variables.
            Guid attachmentGuid = Guid.Empty;
            Guid contentGuid = Guid.Empty;

            var hostedContentsCollectionPage = new ChatMessageHostedContentsCollectionPage();
            var chatmessageContent = new ChatMessageHostedContent
            {
                ContentBytes = imgAsByte,
                ContentType = "image/png",
                AdditionalData = new Dictionary<string, object>()
                                    {
                                        {
                                            "@microsoft.graph.temporaryId", attachmentGuid
                                        }
                                    }
            };
            hostedContentsCollectionPage.Add(chatmessageContent);

            // The card's Image url points at the hosted content through its temporary id, so the
            // image bytes are sent inside the message.
            string imageSrcLink = $"../hostedContents/{attachmentGuid}/$value";

            var uriAttachment = new UriBuilder(attachment.WebUrl).Uri;
            Uri downloadUri = new Uri(new Uri(new Uri(new Uri("http://" + uriAttachment.Host + "/"), uriAttachment.Segments[1]), uriAttachment.Segments[2]),
                "_layouts/download.aspx?SourceUrl=" + attachment.WebUrl);

            string downloadLinkUrl = downloadUri.AbsoluteUri;

            // Example: "Open image" becomes "Download image"; a tooltip without "Open" is used
            // unchanged for the download button.
            string downloadImageText = clickImageToolTip.Replace("Open", "Download");

            // The message text is written as a JSON string value; the file name, tooltip and urls
            // are inserted as they are.
            string attachmentContent = "{\r\n    \"$schema\": \"http://adaptivecards.io/schemas/adaptive-card.json\",\r\n    \"type\": \"AdaptiveCard\",\r\n    \"version\": \"1.2\",\r\n    \"body\": [\r\n        {\r\n            \"type\": \"TextBlock\",\r\n            \"text\": \"" + attachment.Name + "\",\r\n            \"size\": \"Large\",\r\n            \"weight\": \"Bolder\",\r\n            \"separator\": false,\r\n            \"isSubtle\": true\r\n        },\r\n        {\r\n            \"type\": \"TextBlock\",\r\n            \"text\": \"" + System.Web.HttpUtility.JavaScriptStringEncode(text) + "\",\r\n            \"isSubtle\": true,\r\n            \"spacing\": \"Small\",\r\n            \"wrap\": true,\r\n            \"fontType\": \"Default\",\r\n            \"separator\": false\r\n        },\r\n        {\r\n            \"type\": \"Image\",\r\n            \"url\": \"" + imageSrcLink + "\",\r\n            \"selectAction\": {\r\n                \"type\": \"Action.OpenUrl\",\r\n     \"title\": \"" + clickImageToolTip + "\",\r\n  \"url\": \"" + attachment.WebUrl + "\"\r\n  },\r\n            \"spacing\": \"Medium\"\r\n        },\r\n  {\r\n            \"type\": \"ActionSet\",\r\n            \"actions\": [\r\n                {\r\n                    \"type\": \"Action.OpenUrl\",\r\n                    \"title\": \"" + downloadImageText + "\",\r\n    \"url\": \"" + downloadLinkUrl + "\",\r\n  \"spacing\": \"Medium\"\r\n  }\r\n            ],\r\n            \"separator\": false,\r\n            \"spacing\": \"Large\"\r\n        }, \r\n      {\r\n            \"type\": \"TextBlock\",\r\n            \"text\": \"Powered by [Capture Tool](https://capturetool.example/) \",\r\n            \"wrap\": true,\r\n            \"separator\": false,\r\n            \"spacing\": \"Large\",\r\n            \"size\": \"Small\",\r\n            \"isSubtle\": true,\r\n            \"style\": \"\"\r\n        }\r\n            ]\r\n}";
            // The HTML body holds only an attachment tag whose id equals the attachment's Id,
            // which places the card in the message.
            var message = new ChatMessage
            {
                Subject = null,
                Body = new ItemBody
                {
                    ContentType = BodyType.Html,
                    Content = $"<attachment id=\"{contentGuid}\"></attachment>"
                },
                Attachments = new List<ChatMessageAttachment>()
                {
                   new ChatMessageAttachment()
                   {
                       Id = $"{contentGuid}",
                       ContentType = "application/vnd.microsoft.card.adaptive",
                       ContentUrl = null,
                       Content = attachmentContent,
                       Name = null,
                       ThumbnailUrl = null
                   }
                }
            };

            // The image bytes are attached for every tooltip except exactly "Open MP44"; in that
            // case the card keeps the same image url but no hosted content is sent.
            if (clickImageToolTip != "Open MP44")
            {
                message.HostedContents = hostedContentsCollectionPage;
            }

            try
            {
                // A null team or channel id is replaced by an empty string in the request path.
                // Only errors from this call are turned into NoInternetException.
                var chatMessage = await GraphServiceClient.Teams[team.Id ?? ""].Channels[channel.Id ?? ""].Messages
                    .Request()
                    .AddAsync(message);
                
                return chatMessage.WebUrl;
            }
            catch (System.Exception e)
            {
                // Internet connection issue
                throw new NoInternetException();
            }
        }

        /// <summary>
        /// https://learn.microsoft.com/en-us/onedrive/developer/rest-api/concepts/upload-large-files?view=odsp-graph-online
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="pathToFile"></param>
        /// <param name="fileNameWithExtension"></param>
        /// <param name="folderName"></param>
        /// <returns></returns>
        /// <exception cref="NoInternetException"></exception>
        public async Task<DriveItem> AddLargeFile(Channel channel, string pathToFile, string fileNameWithExtension, string folderName = "")
        {
            // A missing local file throws FileNotFoundException directly, outside the conversion
            // to NoInternetException.
            if (System.IO.File.Exists(pathToFile))
            {
                try
                {
                    using (FileStream stream = System.IO.File.OpenRead(pathToFile))
                    {
                        DriveItem folderDriveItem = null;

                        // A failure in CreateFolder arrives as NoInternetException and is caught
                        // by the outer handler, which throws a new one.
                        if (!string.IsNullOrEmpty(folderName))
                        {
                            // If folder name is defined, make sure the folder exist and return its object
                            folderDriveItem = await CreateFolder(channel, folderName);
                        }

                        // The rename conflict behavior makes the service store the upload under a
                        // new name when the name is already taken, instead of failing or replacing
                        // it.
                        var uploadProps = new DriveItemUploadableProperties
                        {
                            ODataType = null,
                            AdditionalData = new Dictionary<string, object>
                                {
                                    { "@microsoft.graph.conflictBehavior", "rename" }
                                }
                        };

                        // Without a folder name the file goes into the channel's files folder,
                        // which must already be set, because this path does not load it the way
                        // CreateFolder does.
                        var targetFolder = folderDriveItem ?? channel.FilesFolder;
                        var uploadSession = await GraphServiceClient.Drives[targetFolder.ParentReference.DriveId].Items[targetFolder.Id].ItemWithPath(fileNameWithExtension).CreateUploadSession(uploadProps).Request().PostAsync();

                        // 320 KiB is 327,680 bytes per slice; the upload service expects slice
                        // sizes that are multiples of 320 KiB. Example: a 1,000,000-byte file goes
                        // up in three slices of 327,680 bytes and one of 16,960.
                        int maxSliceSize = 320 * 1024;

                        var largeFileUploadTask = new LargeFileUploadTask<DriveItem>(uploadSession, stream, maxSliceSize);

                        // Writes each reported byte count to the console, with stream.Length as
                        // the total file size.
                        IProgress<long> progress = new Progress<long>(p => {
                            System.Console.WriteLine(string.Format("Uploaded {0} bytes of {1} bytes", p, stream.Length));
                        });

                        try
                        {
                            // The second argument is the maximum number of tries for the upload.
                            UploadResult<DriveItem> uploadResult = await largeFileUploadTask.UploadAsync(progress, 3);
                            // An unsuccessful result or a ServiceException gives null, and other
                            // exceptions become NoInternetException; the using block disposes the
                            // file stream in every case.
                            if (uploadResult.UploadSucceeded)
                            {
                                return uploadResult.ItemResponse;
                            }
                            else
                            {
                                return null;
                            }
                        }
                        catch (ServiceException ex)
                        {
                            return null;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Internet connection issue
                    throw new NoInternetException();
                }
            }
            else
            {
                throw new FileNotFoundException();
            }
        }

        /// <summary>
        /// Adds the file.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="stream">The stream.</param>
        /// <param name="teamFileType">Type of the team file.</param>
        /// <param name="fileNameWithoutExtension">The file name without extension.</param>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns>Task&lt;DriveItem&gt;.</returns>
        /// <exception cref="NoInternetException">
        /// </exception>
        public async Task<DriveItem> AddFile(Channel channel, Stream stream, TeamFileType teamFileType, string fileNameWithoutExtension, string folderName = "")
        {
            // Copies the whole stream into memory and uploads it with a single PUT, unlike the
            // sliced session in AddLargeFile.
            try
            {
                DriveItem driveItem = null;
                DriveItem folderDriveItem = null;

                if (!string.IsNullOrEmpty(folderName))
                {
                    // If folder name is defined, make sure the folder exist and return its object
                    folderDriveItem = await CreateFolder(channel, folderName);
                }


                // The extension comes from the file type: Image gives .png, Gif gives .gif,
                // PlainText gives .txt; a value outside these three leaves fileName empty.
                string fileName = "";
                switch (teamFileType)
                {
                    case TeamFileType.Image:
                        fileName = fileNameWithoutExtension + ".png";
                        break;
                    case TeamFileType.Gif:
                        fileName = fileNameWithoutExtension + ".gif";
                        break;
                    case TeamFileType.PlainText:
                        fileName = fileNameWithoutExtension + ".txt";
                        break;
                    default:
                        break;
                }


                // The input is copied from its current position to its end; ms must be rewound
                // because CopyToAsync leaves it at its end, and an unrewound stream would upload
                // nothing.
                using (Stream ms = new MemoryStream())
                {

                    await stream.CopyToAsync(ms);
                    ms.Seek(0, SeekOrigin.Begin);

                    // The same PUT is sent either to the created or found folder, or to the
                    // channel's files folder, which must then already be set.
                    if (folderDriveItem != null)
                    {
                        driveItem = await GraphServiceClient.Drives[folderDriveItem.ParentReference.DriveId].Items[folderDriveItem.Id].ItemWithPath(fileName)
                        .Content.Request().PutAsync<DriveItem>(ms); // upload file to specified Folder
                    }
                    else
                    {
                        driveItem = await GraphServiceClient.Drives[channel.FilesFolder.ParentReference.DriveId].Items[channel.FilesFolder.Id].ItemWithPath(fileName)
                        .Content.Request().PutAsync<DriveItem>(ms); // upload file to specified Folder
                    }
                }

                return driveItem;
            }
            catch (System.Exception e)
            {
                // Internet connection issue
                throw new NoInternetException();
            }
        }

        /// <summary>
        /// Returns the child folder with this name under the channel's files folder, creating it
        /// when absent. When FilesFolder is null, channel.ParentTeam must be set, because the
        /// folder is then fetched through the team id. Any failure ends in NoInternetException.
        /// </summary>
        public async Task<DriveItem> CreateFolder(Channel channel, string folderName)
        {
            try
            {
                // Loads the files folder and stores it on the channel, so later calls and the
                // upload methods reuse it.
                if (channel.FilesFolder == null)
                {
                    channel.FilesFolder = await this.GraphServiceClient.Teams[channel.ParentTeam.Id].Channels[channel.Id].FilesFolder
                    .Request().Select(m => new
                    {
                        m.Id,
                        m.ParentReference,
                        m.Name
                    })
                    .GetAsync();
                }

                DriveItem folderDriveItem = null;

                // The conflict behavior "fail" makes creation throw when a child with that name
                // already exists; the catch below relies on this to find and return the existing
                // folder.
                var driveItem = new DriveItem
                {
                    Name = folderName,
                    Folder = new Folder
                    {
                    },
                    AdditionalData = new Dictionary<string, object>()
                    {
                        {"@microsoft.graph.conflictBehavior", "fail"}
                      }
                };

                try
                {
                    folderDriveItem = await GraphServiceClient.Drives[channel.FilesFolder.ParentReference.DriveId].Items[channel.FilesFolder.Id]
                           .Children
                           .Request()
                           .AddAsync(driveItem);
                }
                catch
                {
                    //This folder already exist, return folder Driveitem
                    var driveItems = await GraphServiceClient.Drives[channel.FilesFolder.ParentReference.DriveId].Items[channel.FilesFolder.Id]
                          .Children
                          .Request()
                          .GetAsync();
                    // Matches the exact, case-sensitive name among the children returned by one
                    // request; any child item with that name matches, not only a folder.
                    folderDriveItem = driveItems.FirstOrDefault(x => x.Name == folderName);
                    // The rethrown exception is caught by the outer handler and replaced with
                    // NoInternetException.
                    if (folderDriveItem == null)
                    {
                        // Not there, so the creation failed for another reason.
                        throw;
                    }
                }

                return folderDriveItem;
            }
            catch (System.Exception e)
            {
                // Internet connection issue
                throw new NoInternetException();
            }
        }

        /// <summary>
        /// Gets the organizations.
        /// </summary>
        /// <param name="includeChildren">if set to <c>true</c> [include children].</param>
        /// <returns>Task&lt;List&lt;Organization&gt;&gt;.</returns>
        /// <exception cref="NoInternetException"></exception>
        private async Task<List<Organization>> GetOrganizations(bool includeChildren)
        {
            // Returns a list that always holds exactly one Organization, containing every joined
            // team and named after the first organization Graph returns. TenantType is left unset,
            // and teams get no ParentOrganization.
            try
            {
                List<Organization> joinedOrganizations = new List<Organization>();
                // Only the selected fields are requested, and only these are copied into each Team
                // below.
                var joinedTeams = await this.GraphServiceClient.Me.JoinedTeams
                .Request().Select(m => new
                {
                    m.DisplayName,
                    m.Description,
                    m.WebUrl,
                    m.IsArchived,
                    m.Id,
                    m.Visibility
                })
                .GetAsync();

                List<Team> teamsForOrg = new List<Team>();
                foreach (var team in joinedTeams)
                {
                    List<Channel> channelsForTeam = new List<Channel>();
                    // Without includeChildren each team gets an empty channel list, which
                    // UpdateChannelsForTeam can fill later.
                    if (includeChildren)
                    {
                        var channels = await this.GraphServiceClient.Teams[team.Id].Channels
                            .Request().Select(m => new
                            {
                                m.DisplayName,
                                m.Description,
                                m.WebUrl,
                                m.Email,
                                m.MembershipType,
                                m.Id,
                            })
                            .GetAsync();

                        var pc = await this.GraphServiceClient.Teams[team.Id].PrimaryChannel.Request().Select(x => x.Id).GetAsync();

                        foreach (var channel in channels)
                        {
                            var folder = await this.GraphServiceClient.Teams[team.Id].Channels[channel.Id].FilesFolder
                                .Request().Select(m => new
                                {
                                    m.Id,
                                    m.ParentReference,
                                    m.Name
                                }).GetAsync();

                            // ParentTeam cannot be set here because the Team object is built after
                            // this loop; the loop below sets it.
                            channelsForTeam.Add(new Channel()
                            {
                                Id = channel.Id,
                                DisplayName = channel.DisplayName,
                                Description = channel.Description,
                                Email = channel.Email,
                                WebUrl = channel.WebUrl,
                                FilesFolder = folder,
                                MembershipType = channel.MembershipType
                            });
                        }
                    }

                    var newTeam = new Team()
                    {
                        Id = team.Id,
                        DisplayName = team.DisplayName,
                        Description = team.Description,
                        WebUrl = team.WebUrl,
                        IsArchived = team.IsArchived ?? false,
                        Channels = channelsForTeam,
                        Visibility = team.Visibility
                    };
                    // Links each channel back to its team, which CreateFolder needs when it has to
                    // load a channel's files folder.
                    foreach (var ch in newTeam.Channels)
                    {
                        ch.ParentTeam = newTeam;
                    }
                    teamsForOrg.Add(newTeam);
                }

                // First() throws when Graph returns no organization, and the catch turns that into
                // NoInternetException.
                var organization = (await GraphServiceClient.Organization.Request().GetAsync()).First();
                joinedOrganizations.Add(new Organization() { DisplayName = organization.DisplayName, Teams = teamsForOrg });

                return joinedOrganizations;
            }
            catch (System.Exception e)
            {
                // Internet connection issue
                throw new NoInternetException();
            }
        }
    }
}
