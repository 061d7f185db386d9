using System;
using Umbraco.Core;
using Umbraco.Core.Persistence;

namespace MediaProtect.Core.Helpers
{
    public static class DTOHelper
    {
        /// <summary>
        /// The table name comes from the TableName attribute when the type has one, and otherwise
        /// from the plain type name. For example, a type named AccessDto with no attribute maps to
        /// "AccessDto".
        /// </summary>
        public static string GetTableName(Type dtoType)
        {
            // Load the TableNameAttribute from the current dtoType
            var umbracoTableName = dtoType.FirstAttribute<TableNameAttribute>();
            // Check of the result of the TableNameAttribute <br />
            // First scenario is that its result is not equal to null, return its value as the table name <br />
            // Second scenario is to return the dtoType name as the table name
            return umbracoTableName != null ? umbracoTableName.Value : dtoType.Name;
        }
    }
}
