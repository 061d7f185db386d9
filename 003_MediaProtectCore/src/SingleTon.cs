using System;

namespace MediaProtect.Core
{
    /// <summary>
    /// Representiation of a Singleton based implementation
    /// </summary>
    /// <typeparam name="T">The type</typeparam>
    public abstract class SingleTon<T> where T : new()
    {
        /// <summary>
        /// The hold the instance of the Singleton object
        /// </summary>
        private static T _instance;

        /// <summary>
        /// Get the instance
        /// </summary>
        /// <value>
        /// The T
        /// </value>
        public static T Instance
        {
            get
            {
                // The instance is created on first read, without any lock. Activator builds it
                // through the parameterless constructor that the new() constraint requires.
                if (_instance == null)
                {
                    _instance = Activator.CreateInstance<T>();
                }
                return _instance;
            }
        }
    }
}
