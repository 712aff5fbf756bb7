using FluentNHibernate.Mapping;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// map class for hash table
    /// </summary>
    public class HashDetailsMap : ClassMap<HashDetails>
    {
        /// <summary>
        /// class constructor
        /// </summary>
        public HashDetailsMap()
        {
            // Name is the key and is assigned by the caller, which is why saves look up by name
            // before creating.
            Id(x => x.Name).GeneratedBy.Assigned();
            Map(x => x.Hash);
            Map(x => x.ModifiedTime);
        }
    }
}
