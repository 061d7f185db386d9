// Stand-in for Umbraco 7's content service: content pages are nodes of umbracoNode.
using System;
using Umbraco.Core.Models;
using Umbraco.Core.Persistence;

namespace Umbraco.Core.Models
{
    public interface IContent : IUmbracoEntity
    {
    }

    public class Content : UmbracoEntity, IContent
    {
    }
}

namespace Umbraco.Core.Services
{
    public interface IContentService
    {
        IContent CreateContentWithIdentity(string name, int parentId, string contentTypeAlias);
    }

    public class ContentService : IContentService
    {
        private readonly UmbracoDatabase _database;

        public ContentService(UmbracoDatabase database)
        {
            _database = database;
        }

        /// <summary>Creates and stores a content page under the parent (-1 for the root).</summary>
        public IContent CreateContentWithIdentity(string name, int parentId, string contentTypeAlias)
        {
            // contentTypeAlias is ignored and only an umbracoNode row is written, whereas Umbraco
            // looks up the content type by its alias and throws when none matches.
            var parentPath = parentId == -1 ? "-1" : _database.ExecuteScalar<string>("SELECT path FROM umbracoNode WHERE id = @0", parentId);
            var content = new Content { Key = Guid.NewGuid(), Name = name, ParentId = parentId, NodeObjectTypeId = new Guid(Constants.ObjectTypes.Document) };
            content.Id = EntityService.Insert(_database, content.Key, parentId, parentPath, name, Constants.ObjectTypes.Document);
            content.Path = parentPath + "," + content.Id;
            return content;
        }
    }
}
