using Microsoft.Graph;

namespace Solvivia.SiliconCore.TeamsIntegration.Models
{
    /// <summary>
    /// A team has one or more channels, class Channel.
    /// </summary>
    public class Channel
    {
        /// <summary>
        /// Must be set before CreateFolder is used while FilesFolder is still null.
        /// </summary>
        public Team ParentTeam { get; set; }

        public string Id { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }
        public string Email { get; set; }

        public string WebUrl { get; set; }

        /// <summary>
        /// Loaded by GetOrganizations with children or on demand in CreateFolder; uploads need it
        /// set.
        /// </summary>
        public DriveItem FilesFolder { get; set; }

        public ChannelMembershipType? MembershipType { get; set; }
    }
}
