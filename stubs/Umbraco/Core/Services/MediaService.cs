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
        void Move(IMedia media, int parentId);
        void MoveToRecycleBin(IMedia media);
        void Delete(IMedia media);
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
        public static event TypedEventHandler<IMediaService, MoveEventArgs<IMedia>> Moved;
        public static event TypedEventHandler<IMediaService, MoveEventArgs<IMedia>> Trashed;
        public static event TypedEventHandler<IMediaService, DeleteEventArgs<IMedia>> Deleting;
        public static event TypedEventHandler<IMediaService, DeleteEventArgs<IMedia>> Deleted;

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
            // mediaTypeAlias is ignored, whereas Umbraco resolves the media type by its alias and
            // throws when none matches.
            return new Media(name, parentId);
        }

        /// <summary>A new media gets its id, key and path ("-1,...,id"); its property values are stored.</summary>
        public void Save(IMedia media)
        {
            // Only Saved is raised, whereas Umbraco first raises a cancellable Saving event and
            // skips the save when a handler cancels it.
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

        /// <summary>Moves the media and its descendants under the parent; their paths follow.</summary>
        public void Move(IMedia media, int parentId)
        {
            // A parentId of -21 is treated like any other parent here, whereas Umbraco hands that
            // case to MoveToRecycleBin, and no cancellable Moving event comes first.
            MoveNode(media, parentId, false);
            Moved?.Invoke(this, new MoveEventArgs<IMedia>(new MoveEventInfo<IMedia>(media)));
        }

        /// <summary>As in Umbraco 7, trashed media moves under the media recycle bin (-21).</summary>
        public void MoveToRecycleBin(IMedia media)
        {
            // No Trashing event is raised before the move, unlike Umbraco.
            MoveNode(media, -21, true);
            Trashed?.Invoke(this, new MoveEventArgs<IMedia>(new MoveEventInfo<IMedia>(media)));
        }

        /// <summary>Deletes the media and its descendants.</summary>
        public void Delete(IMedia media)
        {
            var args = new DeleteEventArgs<IMedia>(new[] { media });
            // A Deleting handler cannot stop the delete here, whereas Umbraco aborts the delete
            // when Deleting is cancelled.
            Deleting?.Invoke(this, args);
            var like = media.Path + ",%";
            _database.Execute("DELETE FROM hostProperty WHERE nodeId IN (SELECT id FROM umbracoNode WHERE id = @0 OR path LIKE @1)", media.Id, like);
            _database.Execute("DELETE FROM umbracoNode WHERE id = @0 OR path LIKE @1", media.Id, like);
            Deleted?.Invoke(this, args);
        }

        private void MoveNode(IMedia media, int parentId, bool trashed)
        {
            var item = (Media)media;
            var oldPath = item.Path;
            var parentPath = parentId == -1 ? "-1" : _database.ExecuteScalar<string>("SELECT path FROM umbracoNode WHERE id = @0", parentId);
            item.Path = parentPath + "," + item.Id;
            item.ParentId = parentId;
            item.Trashed = trashed;
            _database.Execute("UPDATE umbracoNode SET parentID = @0, trashed = @1 WHERE id = @2", parentId, trashed, item.Id);
            _database.Execute("UPDATE umbracoNode SET path = CONCAT(@0, SUBSTRING(path, @1)), trashed = @2 WHERE id = @3 OR path LIKE @4",
                item.Path, oldPath.Length + 1, trashed, item.Id, oldPath + ",%");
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
