// Stand-in for Umbraco 7's media and entity services over the host's umbracoNode and hostProperty tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Umbraco.Core.Events;
using Umbraco.Core.Models;
using Umbraco.Core.Persistence;

namespace Umbraco.Core.Services
{
    public interface IMediaService
    {
        IEnumerable<IMedia> GetRootMedia();
        IMedia GetById(int id);
        IEnumerable<IMedia> GetChildren(int id);
        IMedia CreateMedia(string name, int parentId, string mediaTypeAlias);
        void Save(IMedia media);
    }

    public class MediaService : IMediaService
    {
        private const string ObjectType = Constants.ObjectTypes.Media;

        private readonly UmbracoDatabase _database;

        public MediaService(UmbracoDatabase database)
        {
            _database = database;
        }

        public static event TypedEventHandler<IMediaService, SaveEventArgs<IMedia>> Saved;

        public IEnumerable<IMedia> GetRootMedia()
        {
            return Load("parentID = -1");
        }

        public IMedia GetById(int id)
        {
            return Load("id = @1", id).FirstOrDefault();
        }

        public IEnumerable<IMedia> GetChildren(int id)
        {
            return Load("parentID = @1", id);
        }

        /// <summary>The media is stored when it is saved.</summary>
        public IMedia CreateMedia(string name, int parentId, string mediaTypeAlias)
        {
            return new Media(name, parentId);
        }

        /// <summary>A new media gets its id, key and path ("-1,...,id"); its property values are stored.</summary>
        public void Save(IMedia media)
        {
            var item = (Media)media;
            if (item.Id == 0)
            {
                var parentPath = item.ParentId == -1 ? "-1" : _database.ExecuteScalar<string>("SELECT path FROM umbracoNode WHERE id = @0", item.ParentId);
                item.Key = Guid.NewGuid();
                item.Id = EntityService.Insert(_database, item.Key, item.ParentId, parentPath, item.Name, ObjectType);
                item.Path = parentPath + "," + item.Id;
            }
            else
            {
                _database.Execute("UPDATE umbracoNode SET text = @0 WHERE id = @1", item.Name, item.Id);
            }
            foreach (var property in item.Properties)
            {
                _database.Execute("REPLACE INTO hostProperty (nodeId, alias, value) VALUES (@0, @1, @2)", item.Id, property.Key, property.Value);
            }
            Saved?.Invoke(this, new SaveEventArgs<IMedia>(new[] { media }));
        }

        private IEnumerable<IMedia> Load(string where, params object[] args)
        {
            var nodes = _database.Fetch<UmbracoEntity>("SELECT id, uniqueID AS `Key`, text AS Name, parentID AS ParentId, path, trashed FROM umbracoNode WHERE nodeObjectType = @0 AND " + where + " ORDER BY id",
                new object[] { ObjectType }.Concat(args).ToArray());
            return nodes.Select(n =>
            {
                var media = new Media(n.Name, n.ParentId) { Id = n.Id, Key = n.Key, Path = n.Path, Trashed = n.Trashed };
                foreach (var property in _database.Fetch<HostProperty>("SELECT alias, value FROM hostProperty WHERE nodeId = @0", n.Id))
                {
                    media.SetValue(property.Alias, property.Value);
                }
                return media;
            }).ToList();
        }
    }

    /// <summary>A row of hostProperty: one property value of a node.</summary>
    internal class HostProperty
    {
        public string Alias { get; set; }
        public string Value { get; set; }
    }
}
