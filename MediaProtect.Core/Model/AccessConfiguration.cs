using System.Collections.Generic;

namespace MediaProtect.Core.Model
{
    /// <summary>
    /// Used to save a rights configuration to an item
    /// </summary>
    public class AccessConfiguration
    {
        /// <summary>
        /// Gets or sets the node id.
        /// </summary>
        /// <value>
        /// The node id.
        /// </value>
        public int NodeId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [simple protection].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [simple protection]; otherwise, <c>false</c>.
        /// </value>
        public bool SimpleProtection { get; set; }

        /// <summary>
        /// Gets or sets the login node id.
        /// </summary>
        /// <value>
        /// The login node id.
        /// </value>
        public int LoginNodeId { get; set; }

        /// <summary>
        /// Gets or sets the no rights node id.
        /// </summary>
        /// <value>
        /// The no rights node id.
        /// </value>
        public int NoRightsNodeId { get; set; }

        /// <summary>
        /// Gets or sets the roles.
        /// </summary>
        /// <value>
        /// The roles.
        /// </value>
        public List<string> Roles { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public string Username { get; set; }
    }
}
