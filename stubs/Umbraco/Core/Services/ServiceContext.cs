// Stand-in for Umbraco 7's ServiceContext and EntityService.
using System;
using Umbraco.Core.Models;
using Umbraco.Core.Persistence;

namespace Umbraco.Core.Services
{
    public class ServiceContext
    {
        public ServiceContext(UmbracoDatabase database)
        {
            MediaService = new MediaService(database);
            EntityService = new EntityService(database);
            ContentService = new ContentService(database);
            // One MemberService instance serves as the member, member type and user service,
            // whereas in Umbraco these are separate services and UserService has the type
            // IUserService.
            var memberService = new MemberService(database);
            MemberService = memberService;
            MemberTypeService = memberService;
            UserService = memberService;
            PublicAccessService = new PublicAccessService(database);
            MigrationEntryService = new MigrationEntryService(database);
        }

        public IMediaService MediaService { get; private set; }
        public IEntityService EntityService { get; private set; }
        public IContentService ContentService { get; private set; }
        public IMemberService MemberService { get; private set; }
        public IMemberTypeService MemberTypeService { get; private set; }
        public MemberService UserService { get; private set; }
        public IPublicAccessService PublicAccessService { get; private set; }
        public IMigrationEntryService MigrationEntryService { get; private set; }
    }

    public interface IEntityService
    {
        IUmbracoEntity Get(int id);
    }

    /// <summary>Any node of umbracoNode: media, content, member group.</summary>
    public class EntityService : IEntityService
    {
        private readonly UmbracoDatabase _database;

        public EntityService(UmbracoDatabase database)
        {
            _database = database;
        }

        public IUmbracoEntity Get(int id)
        {
            return _database.FirstOrDefault<UmbracoEntity>("SELECT id, uniqueID AS `Key`, text AS Name, parentID AS ParentId, path, trashed, nodeObjectType AS NodeObjectTypeId FROM umbracoNode WHERE id = @0", id);
        }

        /// <summary>Adds a node under the parent's path and returns its id.</summary>
        internal static int Insert(UmbracoDatabase database, Guid key, int parentId, string parentPath, string name, string objectType)
        {
            // Only uniqueID, parentID, path, text, trashed and nodeObjectType are written, whereas
            // Umbraco's repositories also set level, sortOrder, createDate and nodeUser.
            var id = database.ExecuteScalar<int>("INSERT INTO umbracoNode (uniqueID, parentID, path, text, trashed, nodeObjectType) VALUES (@0, @1, '', @2, 0, @3); SELECT LAST_INSERT_ID();",
                key, parentId, name, objectType);
            database.Execute("UPDATE umbracoNode SET path = @0 WHERE id = @1", parentPath + "," + id, id);
            return id;
        }
    }
}
