namespace MediaProtect.Access
{
    /// <summary>
    /// Where a node lies: in the media tree, where MediaProtect's rules apply, or elsewhere, where
    /// the content's public access applies
    /// </summary>
    public enum MediaNodeLocation
    {
        BelowRoot,
        AboveRoot
    }

    /// <summary>
    /// A node as the access checks see it
    /// </summary>
    public class MediaNode
    {
        private readonly string _path;
        private readonly MediaNodeLocation _location;

        public MediaNode(int id, string path, MediaNodeLocation location)
        {
            Id = id;
            _path = path;
            _location = location;
        }

        /// <summary>
        /// Gets the node id
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Gets the node's path of ids from the root, e.g. "-1,1050,1062"
        /// </summary>
        public string GetPath()
        {
            return _path;
        }

        /// <summary>
        /// Gets the node's location
        /// </summary>
        public MediaNodeLocation GetLocation()
        {
            return _location;
        }
    }
}
