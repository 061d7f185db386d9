using System.Collections.Generic;
using MediaProtect.Access;
using MediaProtect.Core;
using MediaProtect.Core.Providers.Authentication;
using MediaProtect.Repository.Authentication;
using Umbraco.Core.Events;

namespace MediaProtect.Library
{
    /// <summary>
    /// Static facade over MediaAccess so templates and other packages need not reference the access
    /// layer directly.
    /// </summary>
    public class Library
    {
        /// <summary>
        /// Liefert alle UmbracoGruppen, die auf Medien zugreifen können
        /// </summary>
        public static IEnumerable<string> AllowedGroups(int nodeId, string path)
        {
            return MediaAccess.AllowedGroups(nodeId, path);
        }

        /// <summary>
        /// Liefert alle UmbracoGruppen, die auf Medien zugreifen können
        /// </summary>
        public static IEnumerable<string> AllowedGroups(string fileName)
        {
            return MediaAccess.AllowedGroups(fileName);
        }

        /// <summary>
        /// Liefert alle UmbracoMember, die auf Medien zugreifen können
        /// </summary>
        public static IEnumerable<string> AllowedMembers(int nodeId, string path)
        {
            return MediaAccess.AllowedMembers(nodeId, path);
        }

        /// <summary>
        /// Liefert alle UmbracoMember, die auf Medien zugreifen können
        /// </summary>
        public static IEnumerable<string> AllowedMembers(string fileName)
        {
            return MediaAccess.AllowedMembers(fileName);
        }

        /// <summary>
        /// Prüft, ob der aktuell angemeldete User Zugriff auf das Mediafile hat.
        /// </summary>
        public static bool HasAccess(int nodeId, string path)
        {
            // The path argument is not passed on; only the node id and the current user decide
            // access.
            return MediaAccess.HasAccess(nodeId, LoggedInUser());
        }

        /// <summary>
        /// Prüft, ob der angegebene User Zugriff auf das Mediafile hat.
        /// </summary>
        public static bool HasAccess(int nodeId, string path, IUser user)
        {
            // Same as the overload above, but for a user other than the signed-in one; path is
            // again unused.
            return MediaAccess.HasAccess(nodeId, user);
        }

        /// <summary>
        /// Prüft einen Zugriff auf ein Mediafile.
        /// </summary>
        public static bool HasAccess(string fileName)
        {
            // Access is derived from the file name alone, without a node id.
            return MediaAccess.HasAccess(fileName);
        }

        /// <summary>
        /// Prüft ob das Node geschützt ist
        /// </summary>
        public static bool IsProtected(int nodeId, string path)
        {
            return MediaAccess.IsProtected(nodeId, path);
        }

        /// <summary>
        /// Prüft ob das Node geschützt ist
        /// </summary>
        public static bool IsProtected(string fileName)
        {
            return MediaAccess.IsProtected(fileName);
        }

        /// <summary>
        /// Prüft ob das Node über die Simple Protection geschützt ist
        /// </summary>
        public static bool IsProtectedByUserName(int nodeId)
        {
            // Only the simple, user-name based protection is checked here, not group protection.
            return MediaAccess.IsProtectedBySimpleProtection(nodeId);
        }

        /// <summary>
        /// Liefert ein Liste mit Medien-IDs welche für einen Benutzer geschützt sind.
        /// </summary>
        public static IEnumerable<int> GetProtectedNodesForUser(string userName)
        {
            return MediaAccess.GetProtectedNodesForUser(userName);
        }


        /// <summary>
        /// Liefert ein Liste mit Medien-IDs welche für eine Rolle geschützt sind.
        /// </summary>
        public static IEnumerable<int> GetProtectedNodesForRole(string roleName)
        {
            return MediaAccess.GetProtectedNodesForRole(roleName);
        }

        /// <summary>
        /// Liefert den aktuell angemeldeten User.
        /// </summary>
        private static IUser LoggedInUser()
        {
            // May return null when no one is signed in; GetCurrentUserName handles that case.
            return SingleTon<AuthenticationRepository>.Instance.GetUser();
        }

        /// <summary>
        /// Liefert das aktuell angemeldete user.name
        /// </summary>
        public static string GetCurrentUserName()
        {
            // An anonymous visitor yields an empty string rather than null, so the logging call
            // always gets a value.
            var userName = string.Empty;
            var user = LoggedInUser();
            if (user != null)
            {
                userName = user.UserName;
            }

            return userName;
        }
    }
}
