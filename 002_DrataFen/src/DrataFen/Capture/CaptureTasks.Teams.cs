using Solvivia.SiliconCore.TeamsIntegration.Models;
using System;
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
        public static Task ShareToTeams(string filePath, Organization org, Team team, Channel channel, string message, bool includeAttachment)
        {
            throw new NotImplementedException();
        }
    }
}
