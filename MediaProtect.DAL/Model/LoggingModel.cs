using System;
using Newtonsoft.Json;
using Umbraco.Core.Persistence;
using Umbraco.Core.Persistence.DatabaseAnnotations;

namespace MediaProtect.DAL.Model
{
    /// <summary>
    /// Represents the Logging DTO
    /// </summary>
    [TableName("MediaProtectLog")]
    [PrimaryKey("LogId")]
    [ExplicitColumns]
    public class LoggingModel
    {
        /// <summary>
        /// Gets/Sets the DTOs Log Id
        /// </summary>
        [JsonProperty("logId")]
        [Column("LogId")]
        [PrimaryKeyColumn]
        public int LogId { get; set; }
        /// <summary>
        /// Gets/Sets the Media Id
        /// </summary>
        [Column("MediaId")]
        [JsonProperty("mediaId")]
        public int MediaId { get; set; }
        /// <summary>
        /// Gets/Sets the Media Path
        /// </summary>
        [Column("Path")]
        [JsonProperty("path")]
        public string Path { get; set; }
        /// <summary>
        /// Gets/Sets the Media Name
        /// </summary>
        [Column("MediaName")]
        [NullSetting(NullSetting = NullSettings.Null)]
        [JsonProperty("mediaName")]
        public string MediaName { get; set; }
        /// <summary>
        /// Gets/Sets if media is protected
        /// </summary>
        [Column("Protected")]
        [JsonProperty("protected")]
        public bool Protected { get; set; }
        /// <summary>
        /// Gets/Sets the Username of a request to media
        /// </summary>
        [Column("UserName")]
        [JsonProperty("userName")]
        public string UserName { get; set; }
        /// <summary>
        /// Gets/Sets the IP adress of a request to media
        /// </summary>
        [Column("UserIP")]
        [JsonProperty("userIp")]
        public string UserIP { get; set; }
        /// <summary>
        /// Gets/Sets the timestamp of the request
        /// </summary>
        [Column("LogDateTime")]
        [JsonProperty("logDateTime")]
        public DateTime LogDateTime { get; set; }
        /// <summary>
        /// Gets/Sets the timestamp of the request as formatted string
        /// </summary>
        [ResultColumn]
        [JsonProperty("formattedDateTime")]
        public string FormattedDateTime => LogDateTime.ToString();
    }
}
