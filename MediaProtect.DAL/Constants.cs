/*
 * Defines the ProtectionType strings that mark a stored access entry as username-based or
 * role-based.
 */
namespace MediaProtect.DAL
{
    public class Constants
    {
        public class ProtectionType
        {
            public const string UsernameProtection = "UserNameProtection";
            public const string RolebasedProtection = "RolebasedProtection";
        }
    }
}
