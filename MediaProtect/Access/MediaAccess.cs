/*
 * Decides whether a member may open a media item and manages the stored per-node protection rules.
 * MediaNodeHelper places each node above or below the root. Above the root, the content system's
 * public access service decides. Below the root, this class's AccessConfiguration records decide,
 * found by walking the node's comma-separated path from the deepest id outward so a configured
 * ancestor covers its descendants. Resolved answers are cached as AccessData per requested node in
 * a shared list guarded by ItemLock, and configurations are read once into a cache. Each update
 * method takes ItemLock, changes or deletes a configuration through MediaAccessHelper and clears
 * the cache; any failure is logged and rethrown as UpdateExeption with a localized message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MediaProtect.Core;
using MediaProtect.Core.Helpers;
using MediaProtect.Core.Model;
using MediaProtect.Core.Providers.Authentication;
using MediaProtect.Core.TypeExtensions;
using MediaProtect.DAL.Helpers;
using MediaProtect.Helpers;
using MediaProtect.Repository.Authentication;
using MediaProtect.Resources.Helpers;
using Umbraco.Core.Models;
using Convert = MediaProtect.Helpers.Convert;

namespace MediaProtect.Access
{
    /// <summary>
    /// All members are static; the only state is the lock and the cache-backed collections reached
    /// through CachingHelper.
    /// </summary>
    public class MediaAccess
    {
        /// <summary>
        /// Guards reads and writes of the shared AccessData cache list and serialises all
        /// configuration updates.
        /// </summary>
        private static readonly object ItemLock = new object();
        #region AccessCheck

        /// <summary>
        /// Looks the member up by the string form of memberId through AuthenticationRepository,
        /// then applies the node and member check.
        /// </summary>
        public static bool HasAccess(int nodeId, object memberId)
        {
            return HasAccess(nodeId, SingleTon<AuthenticationRepository>.Instance.GetUser(memberId.ToString()));
        }

        /// <summary>
        /// Resolves the node id from the file name and checks the user that GetUser returns when
        /// called without an argument.
        /// </summary>
        public static bool HasAccess(string fileName)
        {
            return HasAccess(Convert.FilenameToNodeId(fileName), SingleTon<AuthenticationRepository>.Instance.GetUser());
        }

        public static bool HasAccess(string fileName, object memberId)
        {
            return HasAccess(Convert.FilenameToNodeId(fileName), SingleTon<AuthenticationRepository>.Instance.GetUser(memberId.ToString()));
        }

        /// <summary>
        /// A file name that converts to node id 0 is granted access by the node and member check.
        /// </summary>
        public static bool HasAccess(string fileName, IUser member)
        {
            return HasAccess(Convert.FilenameToNodeId(fileName), member);
        }

        /// <summary>
        /// Id 0 is allowed without any lookup. For example, with roles "Staff,Partners" configured
        /// on folder 1050 and file 1072 at path "-1,1050,1072", a member with role Partners passes
        /// and a null member is refused.
        /// </summary>
        public static bool HasAccess(int nodeId, IUser member)
        {
            bool accessAllowed = false;
            if (nodeId == 0)
                accessAllowed = true;
            else
            {
                MediaNode media = MediaNodeHelper.GetNode(nodeId);
                // A node that no longer exists has no rule, as IsProtected answers for it.
                if (media == null)
                    return true;
                // Media above the root ignores this plugin's rules and checks the given member
                // against the content system's public access rules for the path.
                if (media.GetLocation() == MediaNodeLocation.AboveRoot)
                {
                    // An unprotected path passes for anyone. Otherwise a rule of type
                    // "MemberUsername" is compared with the member's user name, and any other rule
                    // value is treated as a role name. A null member is refused on a protected
                    // path.
                    accessAllowed = !ContextHelper.UmbracoHelper.IsProtected(media.GetPath()) ||
                                    (member != null && ContextHelper.Services.PublicAccessService.GetEntryForContent(media.GetPath()).Rules
                                        .Any(r => r.RuleType == "MemberUsername" ? r.RuleValue == member.UserName : member.Roles.Contains(r.RuleValue)));
                    return accessAllowed;
                }
                // Below the root, the resolved rule may be inherited from an ancestor; it comes
                // from the cache or is built and cached on first use.
                AccessData accessData = GetAccessData(nodeId, media.GetPath());
                // The checks run in order: unprotected, then listed user names, then roles. The
                // first check that matches grants access.
                if (!accessData.IsProtected())
                    accessAllowed = true;
                else if (member != null && accessData.GetUsernames().Contains(member.UserName))
                    accessAllowed = true;
                else if (accessData.GetRoles().Any(role => member != null && member.Roles.Contains(role)))
                    accessAllowed = true;
            }
            return accessAllowed;
        }

        public static bool IsDeleted(string fileName)
        {
            return IsDeletedInternal(Convert.FilenameToNodeId(fileName));
        }

        /// <summary>
        /// Returns true only when the node's path string begins with "-22". Id 0 returns false
        /// without a lookup.
        /// </summary>
        internal static bool IsDeletedInternal(int nodeId)
        {
            bool foundDeletedNode = false;
            if (nodeId != 0)
            {
                foundDeletedNode = MediaNodeHelper.GetNode(nodeId).GetPath().StartsWith("-22");
            }
            return foundDeletedNode;
        }

        /// <summary>
        /// Below the root, protection comes from the cached or newly built AccessData. Above the
        /// root, it comes from the content system's IsProtected for the node's path. Id 0 and a
        /// node that cannot be found both report unprotected.
        /// </summary>
        public static bool IsProtected(int nodeId)
        {
            bool heavyProtection = false;
            if (nodeId == 0)
                return heavyProtection;

            MediaNode media = MediaNodeHelper.GetNode(nodeId);

            if (media != null && media.GetLocation() == MediaNodeLocation.BelowRoot)
            {
                // The single-argument GetAccessData reloads the node to get its path when the
                // cache has no entry.
                AccessData accessData = GetAccessData(nodeId);
                heavyProtection = accessData != null && accessData.IsProtected();
            }
            else if (media != null)
            {
                return ContextHelper.UmbracoHelper.IsProtected(media.GetPath());
            }

            return heavyProtection;
        }

        /// <summary>
        /// Works like the id-only overload, but on a cache miss it builds AccessData from the given
        /// path. Above the root it still uses the node's own path.
        /// </summary>
        public static bool IsProtected(int nodeId, string path)
        {
            bool heavyProtection = false;
            if (nodeId == 0)
                return heavyProtection;

            MediaNode media = MediaNodeHelper.GetNode(nodeId);

            if (media != null && media.GetLocation() == MediaNodeLocation.BelowRoot)
            {
                // A cached entry for nodeId wins over the path argument, so the path matters only
                // on the first lookup for that node.
                AccessData accessData = GetAccessData(nodeId, path);
                heavyProtection = accessData != null && accessData.IsProtected();
            }
            else if (media != null)
            {
                return ContextHelper.UmbracoHelper.IsProtected(media.GetPath());
            }

            return heavyProtection;
        }

        public static bool IsProtected(string fileName)
        {
            return IsProtected(Convert.FilenameToNodeId(fileName));
        }

        /// <summary>
        /// True only when a configuration is stored for exactly this node; ancestors are not
        /// considered here.
        /// </summary>
        internal static bool IsProtectedBySimpleProtectionInternal(int nodeId)
        {
            return GetAccessConfigsList().Any(k => k.NodeId == nodeId);
        }

        /// <summary>
        /// Resolves inherited rules, then requires the node to be protected and roleName to be one
        /// of its roles.
        /// </summary>
        internal static bool IsProtectedBySimpleProtectionInternal(int nodeId, string roleName)
        {
            AccessData accessData = GetAccessData(nodeId);
            return accessData != null && accessData.IsProtected() && accessData.GetRoles().Contains(roleName);
        }

        #endregion

        #region Get config

        /// <summary>
        /// Checks the cache first so the node is loaded only on a miss; the path overload repeats
        /// the cache check before building.
        /// </summary>
        private static AccessData GetAccessData(int nodeId)
        {
            AccessData accessData;
            lock (ItemLock)
                accessData = AccessDataCollection.Find(n => n.NodeId == nodeId);
            if (accessData != null)
                return accessData;

            MediaNode media = MediaNodeHelper.GetNode(nodeId);
            return GetAccessData(nodeId, media.GetPath());
        }

        /// <summary>
        /// On a miss, the path is searched from the deepest id up. The first configured node
        /// supplies the rule; otherwise an unprotected AccessData is built. Either result is cached
        /// under nodeId, so unprotected answers are cached too. For example, with path
        /// "-1,1050,1072" and a configuration only on 1050, node 1072 has none, 1050 matches, and
        /// the entry is stored with NodeId 1072.
        /// </summary>
        private static AccessData GetAccessData(int nodeId, string path)
        {
            AccessData accessData;
            lock (ItemLock)
                accessData = AccessDataCollection.Find(n => n.NodeId == nodeId);
            if (accessData != null)
                return accessData;

            accessData = GetAccessDataInternalPartialStrict(path) //Let's check if we have a partial match hard set by the admin
                          ?? new AccessData(nodeId, false, string.Empty, string.Empty);
            // An inherited rule is cached under the requested node, so the next lookup finds it.
            accessData.NodeId = nodeId;
            //Save the result
            lock (ItemLock)
                AccessDataCollection.Add(accessData);

            return accessData;
        }

        private static AccessData GetAccessDataInternalPartialStrict(string path)
        {
            // Each comma-separated segment must parse as an int, or int.Parse throws. For example,
            // "-1,1050,1072" is tried as 1072, then 1050, then -1.
            var ids = new List<string>(path.Split(','));
            ids.Reverse(); //We should start searching the most specific one first
            foreach (string idstring in ids)
            {
                AccessData data = GetAccessDataForNode(int.Parse(idstring));
                if (data != null)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// Builds a protected AccessData from the configuration stored for exactly this node,
        /// passing its roles through ToCsv. Returns null when no configuration targets the node.
        /// </summary>
        private static AccessData GetAccessDataForNode(int nodeId)
        {
            var config = (from c in GetAccessConfigsList() where c.NodeId == nodeId select c).FirstOrDefault();

            if (config == null)
                return null;

            return new AccessData(nodeId, true, config.Username, config.Roles.ToCsv());
        }

        #endregion

        #region Url to redirect to

        /// <summary>
        /// Maps the file name to a node, finds its no-rights page id and returns that page's URL
        /// reduced to a path.
        /// </summary>
        internal static string GetUrlForLegacyMediaProtectInternal(string fileName)
        {
            return RelativiseUrl(ContextHelper.UmbracoHelper.NiceUrl(GetLegacyMediaProtectNodeIdInternal(Convert.FilenameToNodeId(fileName))));
        }

        internal static string GetUrlForLegacyMediaProtectInternal(int nodeId)
        {
            return RelativiseUrl(ContextHelper.UmbracoHelper.NiceUrl(GetLegacyMediaProtectNodeIdInternal(nodeId)));
        }

        /// <summary>
        /// Above the root, the no-access page comes from the public access entry for the node's
        /// path. Below the root, it comes from the nearest configured ancestor, or is 0 when no
        /// node on the path is configured.
        /// </summary>
        internal static int GetLegacyMediaProtectNodeIdInternal(int nodeId)
        {
            int rootNoRightsId;
            MediaNode media = MediaNodeHelper.GetNode(nodeId);
            //Above root? fall back to the public access settings
            if (media.GetLocation() == MediaNodeLocation.AboveRoot)
            {
                rootNoRightsId = ContextHelper.Services.PublicAccessService.GetEntryForContent(media.GetPath()).NoAccessNodeId;
            }
            else
            {
                AccessConfiguration config = GetNodeAccessConfig(media.GetPath());
                rootNoRightsId = config?.NoRightsNodeId ?? 0;
            }
            return rootNoRightsId;
        }

        internal static string GetUrlForSimpleProtectInternal(string fileName)
        {
            return RelativiseUrl(ContextHelper.UmbracoHelper.NiceUrl(GetSimpleProtectNodeIdInternal(Convert.FilenameToNodeId(fileName))));
        }

        /// <summary>
        /// Only http and https URLs are reduced, using Uri.AbsolutePath, which drops the scheme,
        /// host, query and fragment. Any other string, such as an already relative URL, is returned
        /// unchanged.
        /// </summary>
        private static string RelativiseUrl(string absUri)
        {
            if (absUri.StartsWith("http://") || absUri.StartsWith("https://"))
            {
                absUri = new Uri(absUri).AbsolutePath;
            }
            return absUri;
        }

        internal static string GetUrlForSimpleProtectInternal(int nodeId)
        {
            return RelativiseUrl(ContextHelper.UmbracoHelper.NiceUrl(GetSimpleProtectNodeIdInternal(nodeId)));
        }

        /// <summary>
        /// Mirrors the no-rights lookup but returns the login page: LoginNodeId from the public
        /// access entry above the root, or from the nearest configured ancestor below it, else 0.
        /// </summary>
        internal static int GetSimpleProtectNodeIdInternal(int nodeId)
        {
            int rootLogin;
            MediaNode media = MediaNodeHelper.GetNode(nodeId);
            //Above root? fall back to the public access settings
            if (media.GetLocation() == MediaNodeLocation.AboveRoot)
            {
                rootLogin = ContextHelper.Services.PublicAccessService.GetEntryForContent(media.GetPath()).LoginNodeId;
            }
            else
            {
                AccessConfiguration accessData = GetNodeAccessConfig(media.GetPath());
                rootLogin = accessData?.LoginNodeId ?? 0;
            }
            return rootLogin;
        }

        /// <summary>
        /// Reports the SimpleProtection flag of the nearest configured node on the path, and false
        /// when no node on the path is configured.
        /// </summary>
        public static bool IsProtectedBySimpleProtection(int nodeId)
        {
            AccessConfiguration accessConfiguration = GetNodeAccessConfig(MediaNodeHelper.GetNode(nodeId).GetPath());
            return accessConfiguration != null && accessConfiguration.SimpleProtection;
        }

        /// <summary>
        /// Returns the Username string of the nearest configured node on the path, or an empty
        /// string when none is configured.
        /// </summary>
        internal static string GetAccessUserForNodeInternal(int nodeId)
        {
            var accessConfiguration = GetNodeAccessConfig(MediaNodeHelper.GetNode(nodeId).GetPath());
            return accessConfiguration?.Username ?? string.Empty;
        }

        #endregion

        #region Get/Set/Remove Config

        /// <summary>
        /// Creates a configuration when the node has none; otherwise it updates the cached instance
        /// in place, leaving its roles and user names as they are.
        /// </summary>
        public static void ProtectMedia(bool simpleProtection, int nodeId, int loginNode, int noRightsNode)
        {
            lock (ItemLock)
            {
                try
                {
                    AccessConfiguration accessConfiguration = GetConfigForNode(nodeId) ??
                                                              new AccessConfiguration();
                    accessConfiguration.NodeId = nodeId;
                    accessConfiguration.SimpleProtection = simpleProtection;
                    accessConfiguration.LoginNodeId = loginNode;
                    accessConfiguration.NoRightsNodeId = noRightsNode;
                    SingleTon<MediaAccessHelper>.Instance.StoreAccessConfiguration(accessConfiguration);
                    // Runs only after StoreAccessConfiguration returns; a failure skips it and
                    // goes to the catch block.
                    CachingHelper.ClearCache();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError<MediaAccess>("ProtectMedia failed", exception);
                    // The original exception is only logged; the UpdateExeption thrown carries
                    // just the localized message.
                    CachingHelper.ClearCache(true);
                    throw new UpdateExeption(ResourceHelper.Current.GetStringResource("MediaProtectingError"));
                }
            }
        }

        /// <summary>
        /// Deletes the configuration stored for exactly this node. Descendants then fall back to
        /// the next configured ancestor, if there is one.
        /// </summary>
        public static void RemoveProtection(int nodeId)
        {
            lock (ItemLock)
            {
                try
                {
                    SingleTon<MediaAccessHelper>.Instance.Delete(nodeId);
                    CachingHelper.ClearCache();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError<MediaAccess>("RemoveProtection failed", exception);
                    throw new UpdateExeption(ResourceHelper.Current.GetStringResource("MediaRemoveprotectionError"));
                }
            }
        }

        /// <summary>
        /// Needs an existing configuration for the node. If there is none, the resulting exception
        /// is caught and reported as UpdateExeption. AddUniqueItem keeps the role list free of
        /// duplicates.
        /// </summary>
        public static void AddMembershipRoleToMedia(int nodeId, string roleName)
        {
            lock (ItemLock)
            {
                try
                {
                    AccessConfiguration accessConfiguration = GetConfigForNode(nodeId);
                    accessConfiguration.Roles.AddUniqueItem(roleName);
                    SingleTon<MediaAccessHelper>.Instance.StoreAccessConfiguration(accessConfiguration);
                    CachingHelper.ClearCache();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError<MediaAccess>("AddMembershipRoleToMedia failed", exception);
                    CachingHelper.ClearCache(true);
                    throw new UpdateExeption(ResourceHelper.Current.GetStringResource("MediaAddRoleProtectionError"));
                }
            }
        }

        public static void RemoveMembershipRoleFromMedia(int nodeId, string role)
        {
            lock (ItemLock)
            {
                try
                {
                    AccessConfiguration accessConfigurations = GetConfigForNode(nodeId);
                    // The result of RemoveItem is assigned back to Roles before storing.
                    accessConfigurations.Roles = accessConfigurations.Roles.RemoveItem(role);
                    SingleTon<MediaAccessHelper>.Instance.StoreAccessConfiguration(accessConfigurations);
                    CachingHelper.ClearCache();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError<MediaAccess>("RemoveMembershipRoleFromMedia failed", exception);
                    CachingHelper.ClearCache(true);
                    throw new UpdateExeption(ResourceHelper.Current.GetStringResource("MediaRemoveMemberGroupProtectionError"));
                }
            }
        }

        public static void RemoveMembershipUserFromMedia(int nodeId, string userName)
        {
            lock (ItemLock)
            {
                try
                {
                    AccessConfiguration accessConfigurations = GetConfigForNode(nodeId);
                    // Username is held as one string. It is split with ToList, the name is
                    // removed, and the rest is joined again with ToCsv before storing.
                    accessConfigurations.Username = accessConfigurations.Username.ToList().RemoveItem(userName).ToCsv();
                    SingleTon<MediaAccessHelper>.Instance.StoreAccessConfiguration(accessConfigurations);
                    CachingHelper.ClearCache();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError<MediaAccess>("RemoveMembershipUserFromMedia failed", exception);
                    CachingHelper.ClearCache(true);
                    throw new UpdateExeption(ResourceHelper.Current.GetStringResource("MediaRemoveMemberProtectionError"));
                }
            }
        }

        /// <summary>
        /// Like roles, a user name is added only once.
        /// </summary>
        public static void AddMembershipUserToMedia(int nodeId, string userName)
        {
            lock (ItemLock)
            {
                try
                {
                    AccessConfiguration accessConfiguration = GetConfigForNode(nodeId);
                    // The same split, change and rejoin on the Username string as in the removal
                    // method.
                    List<string> users = accessConfiguration.Username.ToList();
                    users.AddUniqueItem(userName);
                    accessConfiguration.Username = users.ToCsv();
                    SingleTon<MediaAccessHelper>.Instance.StoreAccessConfiguration(accessConfiguration);
                    CachingHelper.ClearCache();
                }
                catch (Exception exception)
                {
                    LogHelper.LogError<MediaAccess>("AddMembershipUserToMedia failed", exception);
                    CachingHelper.ClearCache(true);
                    throw new UpdateExeption(ResourceHelper.Current.GetStringResource("MediaAddMemberProtectionError"));
                }
            }
        }

        /// <summary>
        /// Above the root, returns every public access rule value for the given path, user-name
        /// rules included. Below the root, returns the resolved roles built from the node's own
        /// path, and the path argument is ignored.
        /// </summary>
        public static IEnumerable<string> AllowedGroups(int mediaId, string path)
        {
            var result = new List<string>();
            MediaNode media = MediaNodeHelper.GetNode(mediaId);

            if (media.GetLocation() == MediaNodeLocation.AboveRoot)
            {
                var rules = ContextHelper.Services.PublicAccessService.GetEntryForContent(path).Rules;
                result.AddRange(rules.Select(n => n.RuleValue));
            }
            else
            {
                AccessData accessData = GetAccessData(mediaId, media.GetPath());
                result.AddRange(accessData.GetRoles());
            }
            return result;
        }

        /// <summary>
        /// Takes the path from the published media item for the id converted from the file name.
        /// </summary>
        public static IEnumerable<string> AllowedGroups(string fileName)
        {
            int mediaId = Convert.FilenameToNodeId(fileName);
            IPublishedContent media = ContextHelper.UmbracoHelper.TypedMedia(mediaId);
            return AllowedGroups(mediaId, media.Path);
        }

        /// <summary>
        /// Below the root, returns the user names from the resolved rule, which may be inherited
        /// from an ancestor.
        /// </summary>
        public static IEnumerable<string> AllowedMembers(int mediaId, string path)
        {
            var result = new List<string>();
            //Will never work on rootNode
            MediaNode media = MediaNodeHelper.GetNode(mediaId);
            if (media.GetLocation() == MediaNodeLocation.AboveRoot)
            {
                throw new ArgumentException("Not implemented");
            }
            else
            {
                AccessData accessData = GetAccessData(mediaId, media.GetPath());
                result.AddRange(accessData.GetUsernames());
            }
            return result;
        }

        public static IEnumerable<string> AllowedMembers(string fileName)
        {
            int mediaId = Convert.FilenameToNodeId(fileName);
            IPublishedContent media = ContextHelper.UmbracoHelper.TypedMedia(mediaId);
            return AllowedMembers(mediaId, media.Path);
        }

        /// <summary>
        /// Scans every stored configuration and returns the ids of nodes that list the user name
        /// directly, using an exact, case-sensitive comparison. Nodes that only inherit protection
        /// are not returned.
        /// </summary>
        public static IEnumerable<int> GetProtectedNodesForUser(string userName)
        {
            var result = new List<int>();
            foreach (var conf in GetAccessConfigsList())
            {
                if (conf.Username.ToList().Any(n => n == userName))
                {
                    result.Add(conf.NodeId);
                }
            }
            return result;
        }

        /// <summary>
        /// Same scan as for user names, matching roleName exactly against each configuration's
        /// roles.
        /// </summary>
        public static IEnumerable<int> GetProtectedNodesForRole(string roleName)
        {
            var result = new List<int>();
            foreach (var conf in GetAccessConfigsList())
            {
                if (conf.Roles.Any(n => n == roleName))
                {
                    result.Add(conf.NodeId);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the configuration of the deepest node on the path that has one, or null. Because
        /// the query is deferred, the lookups stop at the first match.
        /// </summary>
        private static AccessConfiguration GetNodeAccessConfig(string path)
        {
            var ids = new List<string>(path.Split(','));
            ids.Reverse(); //We should start searching the most specific one first
            return (from idstring in ids select GetConfigForNode(idstring.ToInt())).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// Exact-node lookup over the cached list; if several entries share the id, the first one
        /// wins.
        /// </summary>
        private static AccessConfiguration GetConfigForNode(int nodeId)
        {
            return (from c in GetAccessConfigsList() where c.NodeId == nodeId select c).FirstOrDefault();
        }

        /// <summary>
        /// The stored rules are cached under "AccessConfigs". The same cached instance is returned,
        /// so the update methods mutate it in place before storing, and drop this server's cache
        /// when storing fails.
        /// </summary>
        private static IEnumerable<AccessConfiguration> GetAccessConfigsList()
        {
            //Get Access configs
            IEnumerable<AccessConfiguration> configs = CachingHelper.GetFromCache<IEnumerable<AccessConfiguration>>("AccessConfigs");
            if (configs != null)
                return configs;
            // On a cache miss, reads every configuration through MediaAccessHelper and caches the
            // result under the same key.
            configs = SingleTon<MediaAccessHelper>.Instance.ReadAccessConfiguration();
            CachingHelper.AddToCache(configs, "AccessConfigs");

            return configs;
        }

        /// <summary>
        /// Returns the cached list, creating an empty list and caching it when none exists. Callers
        /// read and add under ItemLock.
        /// </summary>
        private static List<AccessData> AccessDataCollection
        {
            get
            {
                List<AccessData> dataCollection = CachingHelper.GetFromCache<List<AccessData>>("AccessData");
                if (dataCollection != null)
                    return dataCollection;
                dataCollection = new List<AccessData>();
                CachingHelper.AddToCache(dataCollection, "AccessData");
                return dataCollection;
            }
        }
        #endregion
    }

    /// <summary>
    /// Thrown by each update method to report a localized failure message.
    /// </summary>
    public class UpdateExeption : ApplicationException
    {
        public UpdateExeption(string message)
            : base(message)
        {
        }
    }
}
