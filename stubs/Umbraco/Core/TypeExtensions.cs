// Stand-in for Umbraco 7's type extension FirstAttribute.
using System;
using System.Linq;

namespace Umbraco.Core
{
    public static class TypeExtensions
    {
        public static T FirstAttribute<T>(this Type type) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), true).OfType<T>().FirstOrDefault();
        }
    }
}
