/*
 * Maps HashDBDetails for FluentNHibernate, with Id as the identifier and Version, DownloadPathURL
 * and DownloadFilehash as plain columns, which DataAccess reads and replaces as one row.
 */
using Torritix.SupportAssist.Client.DomainModel;
using FluentNHibernate.Mapping;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Map class for HashDBDetails
    /// </summary>
    public class HashDBDetailsMap : ClassMap<HashDBDetails>
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public HashDBDetailsMap()
        {
            Id(x => x.Id);
            Map(x => x.Version);
            Map(x => x.DownloadPathURL);
            Map(x => x.DownloadFilehash);
        }
        #endregion
    }
}
