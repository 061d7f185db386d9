using MediaProtect.Access;

namespace MediaProtect.Library
{
    /// <summary>
    /// Static facade for writing protection rules; each call forwards unchanged to MediaAccess.
    /// </summary>
    public class Protection
    {
        /// <summary>
        /// Ein Nodes incl childnodes Schützen
        /// </summary>
        /// <param name="userNameProtection">Simple Protection</param>
        /// <param name="nodeId">Node der zu schützen ist</param>
        /// <param name="loginNode">Serid der Loginseite für Simple Protection</param>
        /// <param name="noRightsNode">Serid der Seite "Zugriff verweigert"</param>
        public static void ProtectMedia(bool userNameProtection, int nodeId, int loginNode, int noRightsNode)
        {
            // Child nodes are covered too, so protecting a folder protects everything below it.
            MediaAccess.ProtectMedia(userNameProtection, nodeId, loginNode, noRightsNode);
        }

        /// <summary>
        /// Einem media einen Member hinzufügen, der auf das Media (auch wenn es child media ist), zugreifen kann
        /// </summary>
        public static void AddMembershipUserToMedia(int nodeId, string userName)
        {
            // The member keeps access to child media of this node as well.
            MediaAccess.AddMembershipUserToMedia(nodeId, userName);
        }

        /// <summary>
        /// Einem media eine Rolle hinzufügen, die auf das Media (auch wenn es child media ist), zugreifen kann
        /// </summary>
        public static void AddMembershipRoleToMedia(int nodeId, string roleName)
        {
            // The role keeps access to child media of this node as well.
            MediaAccess.AddMembershipRoleToMedia(nodeId, roleName);
        }

        /// <summary>
        /// Von einem media eine Rolle entfernen, die auf das Media zugreifen konnte
        /// </summary>
        public static void RemoveMembershipRoleFromMedia(int nodeId, string roleName)
        {
            MediaAccess.RemoveMembershipRoleFromMedia(nodeId, roleName);
        }

         /// <summary>
        /// Von einem media einen Member entfernen, der auf das Media zugreifen konnte
        /// </summary>
        public static void RemoveMembershipUserFromMedia(int nodeId, string userName)
        {
            MediaAccess.RemoveMembershipUserFromMedia(nodeId, userName);
        }

        /// <summary>
        /// entfernt alle zugriffsrechte eines eines Medias aus den Schutztablellen
        /// </summary>
        public static void RemoveProtection(int nodeId)
        {
            // Clears all member and role entries for the node, not just one grant.
            MediaAccess.RemoveProtection(nodeId);
        }

        /// <summary>
        /// Prüft ob das Node über die Simple Protection geschützt ist
        /// </summary>
        public static bool IsProtectedByUserName(int nodeId)
        {
            return MediaAccess.IsProtectedBySimpleProtection(nodeId);
        }

    }
}
