using System;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Holds the single row whose Key encrypts and decrypts the stored script hashes; the data
    /// layer only ever reads the first row.
    /// </summary>
    [Serializable]
    public class AppSettings
    {
        /// <summary>
        ///  Id for app settings
        /// </summary>
        public virtual long Id { get; set; }

        /// <summary>
        /// key for app settings table
        /// </summary>
        public virtual string Key { get; set; }

        /// <summary>
        /// Modified time for app settings record
        /// </summary>
        public virtual long ModifiedTime { get; set; }

    }
}
