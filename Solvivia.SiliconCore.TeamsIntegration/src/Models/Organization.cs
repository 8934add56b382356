using System.Collections.Generic;

namespace Solvivia.SiliconCore.TeamsIntegration.Models
{
    /// <summary>
    /// Class Organization.
    /// </summary>
    public class Organization
    {
        /// <summary>
        /// Gets or sets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the type of the tenant.
        /// </summary>
        /// <value>The type of the tenant.</value>
        public string TenantType { get; set; }

        /// <summary>
        /// Gets or sets the teams.
        /// </summary>
        /// <value>The teams.</value>
        public List<Team> Teams { get; set; }
    }
}
