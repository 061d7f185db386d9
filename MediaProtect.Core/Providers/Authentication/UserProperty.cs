namespace MediaProtect.Core.Providers.Authentication
{
    /// <summary>
    /// Class which represents one User property which is stored as custom property inside the used ADProvider
    /// </summary>
    public class UserProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserProperty"/> class.
        /// </summary>
        /// <param name="alias">The alias.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public UserProperty(string alias, string name, object value)
        {
            // Alias, name and value are fixed at construction. Value is kept as an untyped object,
            // so callers must cast it to the type the provider stored.
            this.Alias = alias;
            this.Name = name;
            this.Value = value;
        }

        /// <summary>
        /// Gets the alias.
        /// </summary>
        /// <value>
        /// The alias.
        /// </value>
        public string Alias { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public object Value { get; private set; }
    }
}
