using System.Collections.Generic;

namespace Solvivia.SiliconCore.TeamsIntegration.Models
{
    /// <summary>
    /// A class containing the user credential information.
    /// </summary>
    public class TeamsUser
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the organizations.
        /// </summary>
        /// <value>The organizations.</value>
        public List<Organization> Organizations { get; internal set; }
    }
}
