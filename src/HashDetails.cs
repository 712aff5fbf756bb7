using System;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// class for file hash details
    /// </summary>
    [Serializable]
    public class HashDetails
    {
        /// <summary>
        /// file name
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// hash value
        /// </summary>
        public virtual string Hash { get; set; }

        /// <summary>
        /// modifed time
        /// </summary>
        public virtual long ModifiedTime { get; set; }
    }
}
