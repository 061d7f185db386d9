using MediaProtect.Core.Helpers;
using Umbraco.Core.Persistence;

namespace MediaProtect.DAL.Repository
{
    /// <summary>
    /// Creates or drops the table of a DTO, as its attributes define it
    /// </summary>
    /// <typeparam name="T">The DTO type</typeparam>
    public class CreateDTO<T>
    {
        /// <summary>
        /// Creates the table when it does not exist
        /// </summary>
        public void Install()
        {
            var schemaHelper = new DatabaseSchemaHelper(ContextHelper.DataBase);
            if (!schemaHelper.TableExist(DTOHelper.GetTableName(typeof(T))))
            {
                schemaHelper.CreateTable<T>();
            }
        }

        /// <summary>
        /// Drops the table when it exists
        /// </summary>
        public void UnInstall()
        {
            var tableName = DTOHelper.GetTableName(typeof(T));
            var schemaHelper = new DatabaseSchemaHelper(ContextHelper.DataBase);
            if (schemaHelper.TableExist(tableName))
            {
                schemaHelper.DropTable(tableName);
            }
        }
    }
}
