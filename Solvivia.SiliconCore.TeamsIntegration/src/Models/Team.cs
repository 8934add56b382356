using Microsoft.Graph;
using System.Collections.Generic;

namespace Solvivia.SiliconCore.TeamsIntegration.Models
{
    /// <summary>
    /// A team has one or more channels class Team, Teams have a hierarchy of channels you can put conversations in.
    /// </summary>
    public class Team
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the parent organization.
        /// </summary>
        /// <value>The parent organization.</value>
        public Organization ParentOrganization { get; set; }

        /// <summary>
        /// Gets or sets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the web URL.
        /// </summary>
        /// <value>The web URL.</value>
        public string WebUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Team"/> is archived.
        /// </summary>
        /// <value><c>true</c> if archived; otherwise, <c>false</c>.</value>
        public bool IsArchived { get; set; }

        /// <summary>
        /// Gets or sets the channels.
        /// </summary>
        /// <value>The channels.</value>
        public List<Channel> Channels { get; set; }

        /// <summary>
        /// Gets or sets the visibility.
        /// </summary>
        /// <value>The visibility.</value>
        public TeamVisibilityType? Visibility { get; set; }
    }
}
