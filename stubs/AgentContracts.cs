// Stand-in for the agent contracts assembly (Torritix.SupportAssist.Client.AgentContracts): the
// interfaces the plug-ins publish and call, and the enums they share.
using System.Collections.Generic;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.AgentContracts
{
    /// <summary>
    /// Agent services
    /// </summary>
    public enum EServiceType
    {
        PolicyManager
    }

    /// <summary>
    /// Events raised for central data store changes
    /// </summary>
    public enum ECentralDataStoreEvents
    {
        WARRANTY_CHANGED,
        AppSettingsUpdated
    }

    /// <summary>
    /// Events raised for site configuration changes
    /// </summary>
    public enum SiteConfigurationEvents
    {
        RefreshSiteConfiguration
    }

    /// <summary>
    /// Application settings kept by the central data store
    /// </summary>
    public enum EAppSetting
    {
        SaLanguage,
        PolicyManagerVersion
    }

    /// <summary>
    /// Where a feature is asked for
    /// </summary>
    public enum ELaunchContext
    {
        UI
    }

    /// <summary>
    /// Features the policy scripts decide
    /// </summary>
    public enum EFeatureName
    {
        HardwareScan,
        DriverUpdates,
        SystemOptimization,
        PremiumSupport,
        FleetReporting
    }

    /// <summary>
    /// Settings the policy scripts give
    /// </summary>
    public enum EFeatureSettingKeys
    {
        loadconfiguration,
        validatecard
    }

    /// <summary>
    /// Renewal period control flows
    /// </summary>
    public enum ERenewablePeriodFlow
    {
        OptimizeRenewalPeriod,
        NonOptimizeRenewalPeriod
    }

    /// <summary>
    /// When a scheduled job triggers
    /// </summary>
    public enum PrimaryTriggerCondition
    {
        OnAgentStart
    }

    /// <summary>
    /// Configuration of a scheduled job
    /// </summary>
    public class SchedulerConfiguration
    {
        public PrimaryTriggerCondition PrimaryTriggerCondition { get; set; }
    }

    /// <summary>
    /// A feature and the state the policy gives it
    /// </summary>
    public class SupportAssistFeatures
    {
        public EFeatureName FeatureName { get; set; }
        public ELaunchContext Context { get; set; }
        public IEnumerable<object> Arguments { get; set; }
        public bool State { get; set; }
    }

    /// <summary>
    /// The agent's central data store
    /// </summary>
    public interface ICentralDataStore
    {
        Task<InstallDetails> GetInstallDetailsAsync();
        Task<EProjectType> GetSubClientTypeAsync();
        Task<bool> CheckIfFirstServiceStartAsync();
        Task<ProxyDetails> GetProxyAsync();
        Task<DeviceDetails> GetDeviceDetailsAsync();
        Task<WarrantyDetails> GetWarrantyAsync();
        Task<List<WarrantyDetails>> GetWarrantyListAsync();
        Task<AssetDetails> GetAssetDetailsAsync();
        Task<string> GetAppSettingsValueAsync(EAppSetting appSetting);
        Task<bool> SaveAppSettingValueAsync(EAppSetting appSetting, string value);
        Task<Dictionary<string, string>> GetAppSettingsListAsync();
        Task<Dictionary<string, string>> GetPreferencesListAsync();
    }

    /// <summary>
    /// The agent's scheduler
    /// </summary>
    public interface IScheduler
    {
        Task<bool> RegisterOrUpdateAsync(SchedulerConfiguration configuration, string jobName, int interval, bool runImmediately);
    }

    /// <summary>
    /// The policy manager's published interface
    /// </summary>
    public interface IPolicyManager
    {
        AgentPluginInfo GetAgentPluginInfo();
        void OnStartPlugin();
        void OnStopPlugin();
        Task<EServiceType> GetServiceTypeAsync();
        Task<IEnumerable<SupportAssistFeatures>> GetFeatureStateAsync(IEnumerable<SupportAssistFeatures> features);
        Task<bool> GetFeatureStateAsync(EFeatureName feature, ELaunchContext context = ELaunchContext.UI, IEnumerable<object> arguments = null);
        Task<string> GetHwDiagnosticScriptsAsync(string scantype);
        Task<object> GetFeatureSettingsAsync(EFeatureSettingKeys configurationKeys, ELaunchContext context = ELaunchContext.UI, IEnumerable<object> arguments = null);
        Task<bool> CheckControlLogicAsync(ERenewablePeriodFlow renewablePeriodFlow);
        Task<bool> UpdateConfigurationFilesAsync();
        Task<bool> ClearFeatureStateDataSetAsync();
        Task<bool> ValidateFileAsync(EScriptFile scriptFile);
        Task<(EScriptFile wac, EScriptFile card)> GetScriptFileValueForWacCardAsync();
        Task<(string wacScript, string cardScript)> GetWacAndCardFileNameAsync();
    }
}
