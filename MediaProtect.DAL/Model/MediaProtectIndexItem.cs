namespace MediaProtect.DAL.Model
{
    using System;

    using Umbraco.Core.Persistence;
    using Umbraco.Core.Persistence.DatabaseAnnotations;

    /// <summary>
    /// The MediaProtectIndexItem represents a row in the MediaProtectIndex DB table which contains information
    /// about an Umbraco media item that MediaProtect has already indexed
    /// </summary>
    [TableName("MediaProtectIndex")]
    [PrimaryKey("IndexId")]
    [ExplicitColumns]
    public class MediaProtectIndexItem
    {
        /// <summary>
        /// Stays 0 until the database assigns it on insert, because the column is auto-increment.
        /// </summary>
        private int _indexId;

        /// <summary>
        /// Has a non-clustered index for lookups by media item, but not a unique one, so the table
        /// itself does not stop duplicate rows for a node.
        /// </summary>
        private int _nodeId;

        /// <summary>
        /// Holds the value from GetFolderPath, which is lower-cased, so any lookup on this column
        /// should lower-case its folder first. It is null when the media item has no umbracoFile
        /// property.
        /// </summary>
        private string _umbracoFolder;

        /// <summary>
        /// Filled from DateTime.Now, so it is server local time, not UTC.
        /// </summary>
        private DateTime _indexDateTime;

        public MediaProtectIndexItem()
        {
        }

        /// <summary>
        /// Gets or sets the IndexID
        /// </summary>
        [PrimaryKeyColumn(AutoIncrement = true)]
        [Column("IndexId")]
        public int IndexId
        {
            get
            {
                return this._indexId;
            }
            set
            {
                this._indexId = value;
            }
        }

        /// <summary>
        /// Gets or sets the IndexNode ID
        /// </summary>
        [Index(IndexTypes.NonClustered, Name = "IX_IndexNodeId")]
        [Column("NodeId")]
        public int NodeId
        {
            get
            {
                return this._nodeId;
            }
            set
            {
                this._nodeId = value;
            }
        }

        /// <summary>
        /// Gets or sets the Umbraco folder of the media file - should be lower case.
        /// </summary>
        [Index(IndexTypes.NonClustered, Name = "IX_IndexUmbracoFolder")]
        [Column("UmbracoFolder")]
        public string UmbracoFolder
        {
            get
            {
                return this._umbracoFolder;
            }
            set
            {
                this._umbracoFolder = value;
            }
        }

        /// <summary>
        /// Gets or sets the indexing date time.
        /// </summary>
        [Column("LastUpdateDate")]
        public DateTime IndexDateTime
        {
            get
            {
                return this._indexDateTime;
            }
            set
            {
                this._indexDateTime = value;
            }
        }
    }
}
