// Stand-in for Umbraco 7's service event types.
using System.Collections.Generic;

namespace Umbraco.Core.Events
{
    public delegate void TypedEventHandler<in TSender, in TEventArgs>(TSender sender, TEventArgs e);

    public class SaveEventArgs<TEntity> : System.EventArgs
    {
        public SaveEventArgs(IEnumerable<TEntity> savedEntities)
        {
            SavedEntities = savedEntities;
        }

        public IEnumerable<TEntity> SavedEntities { get; private set; }
    }
}

namespace Umbraco.Core.Events
{
    public class DeleteEventArgs<TEntity> : System.EventArgs
    {
        public DeleteEventArgs(IEnumerable<TEntity> deletedEntities)
        {
            DeletedEntities = deletedEntities;
        }

        public IEnumerable<TEntity> DeletedEntities { get; private set; }
    }
}
