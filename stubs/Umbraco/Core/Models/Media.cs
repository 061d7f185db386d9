// Stand-in for Umbraco 7's media and entity models: a node of umbracoNode with its property values.
using System;
using System.Collections.Generic;
using Umbraco.Core.Persistence;

namespace Umbraco.Core.Models
{
    public interface IUmbracoEntity
    {
        int Id { get; }
        Guid Key { get; }
        string Name { get; }
        int ParentId { get; }
        string Path { get; }
        Guid NodeObjectTypeId { get; }
    }

    public interface IMedia : IUmbracoEntity
    {
        bool HasProperty(string propertyTypeAlias);
        T GetValue<T>(string propertyTypeAlias);
        void SetValue(string propertyTypeAlias, object value);
        IEnumerable<IMedia> Children();
    }

    /// <summary>A row of umbracoNode.</summary>
    public class UmbracoEntity : IUmbracoEntity
    {
        public int Id { get; set; }
        public Guid Key { get; set; }
        public string Name { get; set; }
        public int ParentId { get; set; }
        public string Path { get; set; }
        public bool Trashed { get; set; }
        public Guid NodeObjectTypeId { get; set; }
    }

    /// <summary>
    /// Unlike Umbraco 7's Media, this one also serves as IPublishedContent and is built without a
    /// media type.
    /// </summary>
    public class Media : UmbracoEntity, IMedia, IPublishedContent
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Media(string name, int parentId)
        {
            Name = name;
            ParentId = parentId;
            NodeObjectTypeId = Constants.ObjectTypes.MediaGuid;
        }

        public bool HasProperty(string propertyTypeAlias)
        {
            return Properties.ContainsKey(propertyTypeAlias);
        }

        public T GetValue<T>(string propertyTypeAlias)
        {
            object value;
            return (T)UmbracoDatabase.ConvertValue(Properties.TryGetValue(propertyTypeAlias, out value) ? value : null, typeof(T));
        }

        /// <summary>
        /// Any alias is stored in this stub, whereas Umbraco 7 throws when the media type has no
        /// property type with that alias.
        /// </summary>
        public void SetValue(string propertyTypeAlias, object value)
        {
            Properties[propertyTypeAlias] = value;
        }

        public IEnumerable<IMedia> Children()
        {
            return ApplicationContext.Current.Services.MediaService.GetChildren(Id);
        }
    }
}
