using System;

namespace MediaProtect.Core.Providers.Authentication
{
    /// <summary>
    /// Class which is representing a ApplicationException
    /// </summary>
    public class AuthenticationProviderException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationProviderException"/> class.
        /// </summary>
        /// <param name="providerAlias">The provider alias.</param>
        public AuthenticationProviderException(string providerAlias)
            : base(string.Format("The authentication provider in the simple configuration ({0}) was not found in the configured authentication providers", providerAlias))
        {
        }
    }
}
