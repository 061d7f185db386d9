using System;
using System.Collections.Generic;
using System.Linq;
using MediaProtect.Core.TypeExtensions;
using Umbraco.Core.Persistence;
using Umbraco.Core.Persistence.DatabaseAnnotations;

namespace MediaProtect.DAL.Model
{
    /// <summary>
    /// Represents the Access DTO
    /// </summary>
    [PrimaryKey("Id")]
    [TableName("MediaProtectAccess")]
    [ExplicitColumns]
    public class MediaProtectAccessDTO
    {
        /// <summary>
        /// Gets/Sets the DTOs Id
        /// </summary>
        [PrimaryKeyColumn(AutoIncrement = true)]
        [Column("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets/Sets the NodeId of the media
        /// </summary>
        [Column("NodeGuid")]
        public Guid NodeGuid { get; set; }

        /// <summary>
        /// Gets/Sets the login page id
        /// </summary>
        [Column("LoginNodeGuid")]
        public Guid LoginNodeGuid { get; set; }
        
        /// <summary>
        /// Gets/Sets the no-access page id
        /// </summary>
        [Column("NoAccessNodeGuid")]
        public Guid NoAccessNodeGuid { get; set; }
        /// <summary>
        /// Gets/Sets the ProtectionType
        /// </summary>
        [Column("ProtectionType")]
        public string ProtectionType { get; set; }

        /// <summary>
        /// Gets/Sets the Username
        /// </summary>
        [Column("UserName")]
        [NullSetting(NullSetting = NullSettings.Null)]
        public string UserName { get; set; }


        /// <summary>
        /// Gets/Sets the roles
        /// </summary>
        [Column("Roles")]
        [NullSetting(NullSetting = NullSettings.Null)]
        public string Roles { get; set; }


        /// <summary>
        /// Last update of the entry
        /// </summary>
        [Column("LastUpdateDate")]
        public DateTime LastUpdateDate { get; set; }

        /// <summary>
        /// NodeId from access entry
        /// </summary>
        [ResultColumn]
        public int NodeId { get; set; }

        /// <summary>
        /// LoginNodeId from access entry
        /// </summary>
        [ResultColumn]
        public int LoginNodeId { get; set; }
        
        /// <summary>
        /// NoAccessNodeId from access entry
        /// </summary>
        [ResultColumn]
        public int NoAccessNodeId { get; set; }

        /// <summary>
        /// Selected roles as string array
        /// </summary>
        [ResultColumn]
        public List<string> SelectedRoles => Roles.AsString().ToList();
    }
}
