using System;
using System.Collections.Generic;
using MediaProtect.Configuration;
using MediaProtect.Core;
using MediaProtect.Core.Providers.Authentication;

namespace MediaProtect.Repository.Authentication
{
    /// <summary>
    /// Hands member calls to the authentication provider that the configuration names
    /// </summary>
    public class AuthenticationRepository : SingleTon<AuthenticationRepository>
    {
        private IAuthenticationProvider _provider;

        /// <summary>
        /// Gets the configured provider, created on first use
        /// </summary>
        /// <exception cref="AuthenticationProviderException">The configured name is no authentication provider type</exception>
        private IAuthenticationProvider Provider
        {
            get
            {
                if (_provider == null)
                {
                    var providerName = Config.ConfiguredAuthenticationProvider;
                    var providerType = typeof(AuthenticationRepository).Assembly.GetType(providerName) ?? Type.GetType(providerName);
                    if (providerType == null || !typeof(IAuthenticationProvider).IsAssignableFrom(providerType))
                    {
                        throw new AuthenticationProviderException(providerName);
                    }
                    _provider = (IAuthenticationProvider)Activator.CreateInstance(providerType);
                }
                return _provider;
            }
        }

        /// <summary>
        /// Gets the signed-in member, or null
        /// </summary>
        public IUser GetUser()
        {
            return Provider.GetUser();
        }

        /// <summary>
        /// Gets a member by user name, or null
        /// </summary>
        public IUser GetUser(string userName)
        {
            return Provider.GetUser(userName);
        }

        /// <summary>
        /// Creates a member
        /// </summary>
        public IUser CreateUser(string userName, string password, string email)
        {
            return Provider.CreateUser(userName, password, email);
        }

        /// <summary>
        /// Gets all roles, without the excluded ones
        /// </summary>
        public List<string> GetAllRoles()
        {
            return Provider.GetAllRoles();
        }
    }
}
