// Stand-in for Umbraco 7's public access service: content protection over hostAccess and hostAccessRule.
using System.Collections.Generic;
using System.Linq;
using Umbraco.Core.Events;
using Umbraco.Core.Models;
using Umbraco.Core.Persistence;

namespace Umbraco.Core.Services
{
    public interface IPublicAccessService
    {
        PublicAccessEntry GetEntryForContent(string contentPath);
        void Save(PublicAccessEntry entry);
        void Delete(PublicAccessEntry entry);
    }

    public class PublicAccessService : IPublicAccessService
    {
        private readonly UmbracoDatabase _database;

        public PublicAccessService(UmbracoDatabase database)
        {
            _database = database;
        }

        public static event TypedEventHandler<IPublicAccessService, SaveEventArgs<PublicAccessEntry>> Saved;
        public static event TypedEventHandler<IPublicAccessService, DeleteEventArgs<PublicAccessEntry>> Deleted;

        /// <summary>The entry of the nearest node on the path ("-1,1050,1062") that has one, or null.</summary>
        public PublicAccessEntry GetEntryForContent(string contentPath)
        {
            foreach (var id in contentPath.Split(',').Reverse())
            {
                var entry = _database.FirstOrDefault<PublicAccessEntry>("SELECT nodeId AS ProtectedNodeId, loginNodeId, noAccessNodeId FROM hostAccess WHERE nodeId = @0", int.Parse(id));
                if (entry != null)
                {
                    entry.Rules = _database.Fetch<PublicAccessRule>("SELECT ruleType, ruleValue FROM hostAccessRule WHERE nodeId = @0", entry.ProtectedNodeId);
                    return entry;
                }
            }
            return null;
        }

        public void Save(PublicAccessEntry entry)
        {
            // Only Saved is raised, whereas Umbraco raises a cancellable Saving event before it
            // stores the entry.
            _database.Execute("REPLACE INTO hostAccess (nodeId, loginNodeId, noAccessNodeId) VALUES (@0, @1, @2)", entry.ProtectedNodeId, entry.LoginNodeId, entry.NoAccessNodeId);
            _database.Execute("DELETE FROM hostAccessRule WHERE nodeId = @0", entry.ProtectedNodeId);
            foreach (var rule in entry.Rules ?? Enumerable.Empty<PublicAccessRule>())
            {
                _database.Execute("INSERT INTO hostAccessRule (nodeId, ruleType, ruleValue) VALUES (@0, @1, @2)", entry.ProtectedNodeId, rule.RuleType, rule.RuleValue);
            }
            Saved?.Invoke(this, new SaveEventArgs<PublicAccessEntry>(new[] { entry }));
        }

        public void Delete(PublicAccessEntry entry)
        {
            // Only Deleted is raised, whereas Umbraco 7 raises a cancellable Deleting event first.
            _database.Execute("DELETE FROM hostAccessRule WHERE nodeId = @0", entry.ProtectedNodeId);
            _database.Execute("DELETE FROM hostAccess WHERE nodeId = @0", entry.ProtectedNodeId);
            Deleted?.Invoke(this, new DeleteEventArgs<PublicAccessEntry>(new[] { entry }));
        }
    }
}
