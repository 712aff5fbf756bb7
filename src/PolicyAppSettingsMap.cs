using FluentNHibernate.Mapping;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// app settings fluent map class
    /// </summary>
    public class PolicyAppSettingsMap : ClassMap<AppSettings>
    {
        /// <summary>
        /// mapping of columns
        /// </summary>
        public PolicyAppSettingsMap()
        {
            // Id uses the default generator, so a new row gets its Id from the mapping, not from
            // the caller.
            Id(x => x.Id);                       
            Map(x => x.Key);                     
            // ModifiedTime is a Unix timestamp taken from local time when the key is written.
            Map(x => x.ModifiedTime);            
        }
    }
}
