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
        /// Guards the creation of the instance
        /// </summary>
        private static readonly object Locker = new object();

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
                // The instance is created on first read; the null test is repeated inside the lock,
                // so threads that arrive together still get one instance. Activator builds it
                // through the parameterless constructor that the new() constraint requires.
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = Activator.CreateInstance<T>();
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
