// Stand-in for Umbraco 7's constants: the object types of umbracoNode rows.
using System;

namespace Umbraco.Core
{
    public static class Constants
    {
        public static class ObjectTypes
        {
            public const string Media = "b796f64c-1f99-4ffb-b886-4bf4bc011a9c";
            public const string Document = "c66ba18e-eaf3-4cff-8a22-41b16d66a972";
            public static readonly Guid MediaGuid = new Guid(Media);
        }
    }
}
