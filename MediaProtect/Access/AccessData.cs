using System.Collections.Generic;
using MediaProtect.Core.TypeExtensions;

namespace MediaProtect.Access
{
    /// <summary>
    /// The resolved access of a node: whether a rule applies, and its user names and roles
    /// </summary>
    public class AccessData
    {
        private readonly bool _isProtected;
        private readonly List<string> _usernames;
        private readonly List<string> _roles;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessData"/> class.
        /// </summary>
        /// <param name="nodeId">The node id</param>
        /// <param name="isProtected">Whether a rule applies</param>
        /// <param name="usernamesCsv">The user names, comma separated</param>
        /// <param name="rolesCsv">The roles, comma separated</param>
        public AccessData(int nodeId, bool isProtected, string usernamesCsv, string rolesCsv)
        {
            NodeId = nodeId;
            _isProtected = isProtected;
            _usernames = usernamesCsv.ToList();
            _roles = rolesCsv.ToList();
        }

        /// <summary>
        /// Gets the node id
        /// </summary>
        public int NodeId { get; internal set; }

        public bool IsProtected()
        {
            return _isProtected;
        }

        public List<string> GetUsernames()
        {
            return _usernames;
        }

        public List<string> GetRoles()
        {
            return _roles;
        }
    }
}
