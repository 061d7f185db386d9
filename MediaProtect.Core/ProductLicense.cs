using PackageGarden.Licensing;

namespace MediaProtect.Core
{
    /// <summary>
    /// Class which defines the ProductLicense
    /// </summary>
    public class ProductLicense
    {
        /// <summary>
        /// The holds an instance of the Validator class
        /// </summary>
        private static Validator _instance;

        /// <summary>
        /// Object for locking
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// Gets or sets the instance.
        /// </summary>
        /// <value>
        /// An instance of the Validator class
        /// </value>
        public static Validator Instance
        {
            get
            {
                // Double-checked: the null test is repeated inside the lock, so two threads that
                // both see null still build one Validator.
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        _instance = _instance ?? new Validator(
                            string.Format("376447c2-adf8-4a50-aa46-c0dc57118534"),
                            string.Format("MediaProtect"), string.Format("2c@0-$8Aka0?90:xDC7:6&Zeh/8b#2_UQ"),
                            string.Format("3444F803-11B1-4F08-91F0-C1174D2735A7"), 1);
                    }
                }
                return _instance;
            }
            // The public setter lets the validator be replaced, for example with a different
            // instance.
            set { _instance = value; }
        }
    }
}
