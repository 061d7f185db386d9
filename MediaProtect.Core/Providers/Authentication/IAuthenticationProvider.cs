using System.Collections.Generic;

namespace MediaProtect.Core.Providers.Authentication
{
    /// <summary>
    /// Interface which defines an authentication provider
    /// </summary>
    public interface IAuthenticationProvider
    {
        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <returns>A IUser object</returns>
        IUser GetUser();
        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns>A IUser object</returns>
        IUser GetUser(string userName);
        /// <summary>
        /// Creates the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="email">The email.</param>
        /// <returns>A IUser object or a exception otherwise</returns>
        IUser CreateUser(string userName, string password, string email);
        /// <summary>
        /// Gets all roles.
        /// </summary>
        /// <returns>A list of strings with the configured roles</returns>
        List<string> GetAllRoles();
        /// <summary>
        /// Gets a value indicating whether this instance is logged in.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is logged in; otherwise, <c>false</c>.
        /// </value>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Gets the alias.
        /// </summary>
        /// <value>
        /// The alias.
        /// </value>
        string Alias { get; }
    }
}
