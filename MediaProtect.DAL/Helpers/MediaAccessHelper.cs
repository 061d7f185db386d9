/*
 * Saves and reads per-media access settings in the MediaProtectAccess table, where nodes are keyed
 * by Guid while callers work with int node ids. On write, MediaProtectAccessItemToDto turns each
 * id into a Guid through NodeHelper. StoreAccessConfiguration then updates the row found for that
 * Guid or inserts a new one. On read, Single and ReadAccessConfiguration turn the stored Guids
 * back into ids, each conversion being its own umbracoNode query. Delete and the id overload of
 * Single both end in the Guid overload of Single.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MediaProtect.Core;
using MediaProtect.Core.Helpers;
using MediaProtect.Core.Model;
using MediaProtect.Core.TypeExtensions;
using MediaProtect.DAL.Model;

namespace MediaProtect.DAL.Helpers
{
    /// <summary>
    /// MediaAccessHelper
    /// </summary>
    public class MediaAccessHelper : SingleTon<MediaAccessHelper>
    {
        /// <summary>
        /// Stores an access entry for a media node
        /// </summary>
        /// <param name="configuration">Access configuration</param>
        public void StoreAccessConfiguration(AccessConfiguration configuration)
        {
            // Building the row takes three id-to-Guid queries and stamps LastUpdateDate with local
            // time.
            var dto = MediaProtectAccessItemToDto(configuration);

            var existingEntry = Single(dto.NodeGuid);

            if (existingEntry == null)
                ContextHelper.DataBase.Insert(dto);
            else
            {
                // Without the found primary key, Update would not address the existing row, since
                // the new DTO's Id is unset.
                dto.Id = existingEntry.Id;
                ContextHelper.DataBase.Update(dto);
            }
        }

        /// <summary>
        /// Delete an entry by its nodeId
        /// </summary>
        /// <param name="nodeId"></param>
        public void Delete(int nodeId)
        {
            var dto = Single(nodeId);
            // No stored entry for the node means there is nothing to delete, so this returns
            // quietly.
            if (dto == null)
                return;
            ContextHelper.DataBase.Delete(dto);
        }

        /// <summary>
        /// Get a single entry by media node id
        /// </summary>
        /// <param name="nodeId">Media Node Id</param>
        public MediaProtectAccessDTO Single(int nodeId)
        {
            return Single(NodeHelper.NodeIdToGuid(nodeId));
        }

        /// <summary>
        /// Get a single entry by media node Guid
        /// </summary>
        /// <param name="nodeGuid">Media Node Guid</param>
        public MediaProtectAccessDTO Single(Guid nodeGuid)
        {
            var dto = ContextHelper.DataBase.SingleOrDefault<MediaProtectAccessDTO>("SELECT * FROM MediaProtectAccess WHERE NodeGuid = @0",nodeGuid);

            if (dto == null)
                return null;

            // The id properties are ResultColumns, not stored columns, so they are filled here
            // from the Guids, one query each.
            dto.NodeId = NodeHelper.NodeGuidToId(dto.NodeGuid);
            dto.LoginNodeId = NodeHelper.NodeGuidToId(dto.LoginNodeGuid);
            dto.NoAccessNodeId = NodeHelper.NodeGuidToId(dto.NoAccessNodeGuid);

            return dto;
        }


        /// <summary>
        /// Read all stored access configurations
        /// </summary>
        public IEnumerable<AccessConfiguration> ReadAccessConfiguration()
        {
            var configs = new List<AccessConfiguration>();
            foreach (var dto in ContextHelper.DataBase.Fetch<MediaProtectAccessDTO>("SELECT * FROM MediaProtectAccess;"))
            {
                // SimpleProtection is true only when ProtectionType exactly equals the
                // UsernameProtection string. RolebasedProtection or any other value reads as
                // role-based.
                configs.Add(new AccessConfiguration
                {
                    LoginNodeId = NodeHelper.NodeGuidToId(dto.LoginNodeGuid),
                    NodeId = NodeHelper.NodeGuidToId(dto.NodeGuid),
                    NoRightsNodeId = NodeHelper.NodeGuidToId(dto.NoAccessNodeGuid),
                    Roles = dto.SelectedRoles,
                    SimpleProtection = dto.ProtectionType.Equals(Constants.ProtectionType.UsernameProtection),
                    Username = dto.UserName
                });
            }
            // An empty table gives an empty list, not null.
            return configs;
        }

        /// <summary>
        /// Convert AccessConfigurationItem to a MediaProtectAccessDTO
        /// </summary>
        /// <param name="configItem">AccessConfigurationItem</param>
        private MediaProtectAccessDTO MediaProtectAccessItemToDto(AccessConfiguration configItem)
        {
            // Roles are joined by ToCsv into the single Roles column and are read back through
            // SelectedRoles.
            return new MediaProtectAccessDTO
            {
                NodeId = configItem.NodeId,
                NodeGuid = NodeHelper.NodeIdToGuid(configItem.NodeId),
                LoginNodeId = configItem.LoginNodeId,
                LoginNodeGuid = NodeHelper.NodeIdToGuid(configItem.LoginNodeId),
                NoAccessNodeId = configItem.NoRightsNodeId,
                NoAccessNodeGuid = NodeHelper.NodeIdToGuid(configItem.NoRightsNodeId),
                Roles = configItem.Roles.ToCsv(),
                UserName = configItem.Username,
                LastUpdateDate = DateTime.Now,
                ProtectionType = configItem.SimpleProtection
                    ? Constants.ProtectionType.UsernameProtection
                    : Constants.ProtectionType.RolebasedProtection,
            };
        }
    }
}
