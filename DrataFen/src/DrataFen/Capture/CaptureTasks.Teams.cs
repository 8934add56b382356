using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Helpers;
using Solvivia.SiliconCore.TeamsIntegration;
using Solvivia.SiliconCore.TeamsIntegration.Models;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;

namespace DrataFen.Capture
{
    public static partial class CaptureTasks
    {
        /// <summary>
        /// Shares the saved capture at filePath to the channel: the file into the channel's files
        /// folder, then, with the attachment included, a message with the card; then the toast
        /// with the Teams link.
        /// </summary>
        public static async Task ShareToTeams(string filePath, Organization org, Team team, Channel channel, string message, bool includeAttachment)
        {
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            bool mp4 = extension == ".mp4";
            // An MP4 has no picture of its own; the card and the toast show the GIF made from it.
            string preview = mp4 ? App.Mp4GifLink : filePath;
            string link;
            try
            {
                link = await ShareToTeams(App.TeamsClient, filePath, preview, team, channel, message, includeAttachment);
            }
            catch (NoInternetException e)
            {
                System.Windows.MessageBox.Show(e.Message, "Error", System.Windows.MessageBoxButton.OK);
                App.MainScreen.SetTeamsStatus();
                return;
            }

            AppConfig.defaultOrgName = org.DisplayName;
            AppConfig.defaultTeamName = team.DisplayName;
            AppConfig.defaultChannelName = channel.DisplayName;

            ImageType type = mp4 || extension == ".gif" ? ImageType.Animated : ImageType.Static;
            using (Image img = File.Exists(preview) ? Image.FromFile(preview) : null)
            {
                App.Tag = new Tuple<Image, ImageType, UserActionType, string>(img, type, UserActionType.OpenTeamsLink, link);
                ToastHelper.CreateToastWithImage($"Shared to {team.DisplayName} > {channel.DisplayName}", img, type, App.Tag);
            }
        }

        /// <summary>
        /// The Teams part of the share. The channel's FilesFolder must be loaded. Returns the
        /// message's link when the attachment is included, else the file's.
        /// </summary>
        internal static async Task<string> ShareToTeams(TeamsClient client, string filePath, string previewPath, Team team, Channel channel, string message, bool includeAttachment)
        {
            string extension = Path.GetExtension(filePath).ToLowerInvariant();
            Microsoft.Graph.DriveItem file;
            if (extension == ".mp4")
            {
                file = await client.AddLargeFile(channel, filePath, Path.GetFileName(filePath));
            }
            else
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    file = await client.AddFile(channel, stream, extension == ".gif" ? TeamFileType.Gif : TeamFileType.Image, Path.GetFileNameWithoutExtension(filePath));
                }
            }
            // AddLargeFile gives null when the upload fails.
            if (file == null)
            {
                throw new NoInternetException();
            }
            if (!includeAttachment)
            {
                return file.WebUrl;
            }

            // The card's picture is sent as PNG; a GIF gives its first frame.
            byte[] png = new byte[0];
            int width = 0, height = 0;
            if (File.Exists(previewPath))
            {
                using (Image preview = Image.FromFile(previewPath))
                using (var ms = new MemoryStream())
                {
                    preview.Save(ms, ImageFormat.Png);
                    png = ms.ToArray();
                    width = preview.Width;
                    height = preview.Height;
                }
            }
            string tooltip = extension == ".mp4" ? "Open MP4" : extension == ".gif" ? "Open GIF" : "Open image";
            return await client.PostChatMessageWithImageAttachment(team, channel, message, file, png, height, width, tooltip);
        }
    }
}
