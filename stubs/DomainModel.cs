// Stand-in for the product's domain model assembly (Torritix.SupportAssist.Client.DomainModel):
// the types the plug-in and its policy scripts read, and the folder layout under ProgramDataDir.
using System;
using System.Collections.Generic;
using System.IO;

namespace Torritix.SupportAssist.Client.DomainModel
{
    /// <summary>
    /// Kind of install, or of sub-client
    /// </summary>
    public enum EProjectType
    {
        Consumer,
        Commercial
    }

    /// <summary>
    /// Configuration files known to the policy manager
    /// </summary>
    public enum EScriptFile
    {
        BaseFeatureState,
        ConsumerFeatureState,
        CommercialFeatureState,
        UnconfigureCommercialFeatureState,
        Policy,
        HWDiagnosticScripts,
        ConsumerWacNotification,
        ConsumerCardDetails,
        CommercialWacNotification,
        CommercialCardDetails,
        AlertPolicy,
        DiagnosticScriptMap,
        HwDiagnosticMapping,
        Filter,
        CommercialWac,
        ConsumerWac,
        ConsumerCard,
        WacNotification,
        CardDetails
    }

    /// <summary>
    /// Features whose folders FolderPath names
    /// </summary>
    public enum EFeaurePath
    {
        PolicyManager,
        ClientPlugins,
        ScriptFolder,
        ConfigurationDownloadFolder,
        WPFUIFolder
    }

    /// <summary>
    /// Folders under the program data directory
    /// </summary>
    public static class FolderPath
    {
        /// <summary>
        /// The policy manager's scripts, downloads and configuration share one folder; the WPF UI has its own.
        /// </summary>
        public static string GetFolderPath(EFeaurePath feature, string programDataDir)
        {
            return Path.Combine(programDataDir, feature == EFeaurePath.WPFUIFolder ? "WPFUI" : "PolicyManager");
        }
    }

    /// <summary>
    /// Warranty state
    /// </summary>
    public enum EWarrantyStatus
    {
        Unknown,
        Active,
        Expired
    }

    /// <summary>
    /// Install details
    /// </summary>
    public class InstallDetails
    {
        public string ProgramDataDir { get; set; }
        public EProjectType ProjectType { get; set; }
    }

    /// <summary>
    /// Proxy used for downloads
    /// </summary>
    public class ProxyDetails
    {
    }

    /// <summary>
    /// Asset details of the device
    /// </summary>
    public class AssetDetails
    {
    }

    /// <summary>
    /// Device details
    /// </summary>
    public class DeviceDetails
    {
        public string ServiceTag { get; set; }
        public string Model { get; set; }
        public string CountryCode { get; set; }
        public string OSLocale { get; set; }
        public DateTime FirstBootDate { get; set; }
        public DateTime ManufacturingDate { get; set; }
    }

    /// <summary>
    /// Warranty details
    /// </summary>
    public class WarrantyDetails
    {
        public EWarrantyStatus Status { get; set; }
        public string BUId { get; set; }
        public string ServiceLevelCode { get; set; }
        public string StatusDescription { get; set; }
    }

    /// <summary>
    /// Details of the card database; stored by the policy manager
    /// </summary>
    [Serializable]
    public class HashDBDetails
    {
        public virtual long Id { get; set; }
        public virtual int Version { get; set; }
        public virtual string DownloadPathURL { get; set; }
        public virtual string DownloadFilehash { get; set; }
        public virtual bool IsUpdateAvailable { get; set; }
    }

    /// <summary>
    /// What the policy scripts decide from
    /// </summary>
    public class FeatureStateDataSet
    {
        public DeviceDetails DeviceDetails { get; set; }
        public WarrantyDetails WarrantyDetails { get; set; }
        public List<WarrantyDetails> WarrantyList { get; set; }
        public EProjectType ProjectType { get; set; }
        public string CountryCode { get; set; }
        public string OsLocale { get; set; }
        public bool isAdmin { get; set; }
        public string SaLanguage { get; set; }
        public string BUId { get; set; }
        public AssetDetails AssetDetails { get; set; }
        public bool isDss { get; set; }
        public HashDBDetails HashDBStore { get; set; }
        public Dictionary<string, string> AppSettings { get; set; }
        public Dictionary<string, string> Preferences { get; set; }
    }
}
