// Stand-in for Umbraco 7's service event types.
using System.Collections.Generic;

namespace Umbraco.Core.Events
{
    public delegate void TypedEventHandler<in TSender, in TEventArgs>(TSender sender, TEventArgs e);

    /// <summary>
    /// Unlike Umbraco 7's, these argument classes derive straight from EventArgs, so handlers have
    /// no Cancel flag and no event messages.
    /// </summary>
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

namespace Umbraco.Core.Events
{
    public class MoveEventInfo<TEntity>
    {
        public MoveEventInfo(TEntity entity)
        {
            Entity = entity;
        }

        public TEntity Entity { get; private set; }
    }

    public class MoveEventArgs<TEntity> : System.EventArgs
    {
        public MoveEventArgs(params MoveEventInfo<TEntity>[] moveInfo)
        {
            MoveInfoCollection = moveInfo;
        }

        public IEnumerable<MoveEventInfo<TEntity>> MoveInfoCollection { get; private set; }
    }
}
