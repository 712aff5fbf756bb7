// Plain stand-ins for the agent host, which is not rebuilt here: the agent (internal plug-ins and
// event handlers), its central data store (plain properties) and its scheduler (registered jobs).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.Client.Framework.Host
{
    /// <summary>
    /// Holds the internal plug-ins and the handlers of each event
    /// </summary>
    public class Agent : IAgent
    {
        private readonly Dictionary<string, List<EventHandler<EventManagerArgs>>> handlers = new Dictionary<string, List<EventHandler<EventManagerArgs>>>();

        public Agent(params object[] internalPlugins)
        {
            InternalPlugins = internalPlugins;
        }

        public IEnumerable<object> InternalPlugins { get; }

        public void RegisterForEvent(string eventName, EventHandler<EventManagerArgs> handler)
        {
            if (!handlers.TryGetValue(eventName, out var list))
                handlers[eventName] = list = new List<EventHandler<EventManagerArgs>>();
            list.Add(handler);
        }

        /// <summary>
        /// Calls the event's handlers and gives how many were called
        /// </summary>
        public int RaiseEvent(string eventName)
        {
            if (!handlers.TryGetValue(eventName, out var list))
                return 0;
            foreach (var handler in list)
                handler(this, new EventManagerArgs());
            return list.Count;
        }
    }

    /// <summary>
    /// Each Get gives what the property holds
    /// </summary>
    public class CentralDataStore : ICentralDataStore
    {
        public InstallDetails InstallDetails { get; set; }
        public EProjectType SubClientType { get; set; }
        public bool FirstServiceStart { get; set; }
        public ProxyDetails Proxy { get; set; }
        public DeviceDetails DeviceDetails { get; set; }
        public WarrantyDetails Warranty { get; set; }
        public List<WarrantyDetails> WarrantyList { get; set; }
        public AssetDetails AssetDetails { get; set; }
        public Dictionary<string, string> AppSettings { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Preferences { get; set; } = new Dictionary<string, string>();

        public Task<InstallDetails> GetInstallDetailsAsync() => Task.FromResult(InstallDetails);
        public Task<EProjectType> GetSubClientTypeAsync() => Task.FromResult(SubClientType);
        public Task<bool> CheckIfFirstServiceStartAsync() => Task.FromResult(FirstServiceStart);
        public Task<ProxyDetails> GetProxyAsync() => Task.FromResult(Proxy);
        public Task<DeviceDetails> GetDeviceDetailsAsync() => Task.FromResult(DeviceDetails);
        public Task<WarrantyDetails> GetWarrantyAsync() => Task.FromResult(Warranty);
        public Task<List<WarrantyDetails>> GetWarrantyListAsync() => Task.FromResult(WarrantyList);
        public Task<AssetDetails> GetAssetDetailsAsync() => Task.FromResult(AssetDetails);
        public Task<Dictionary<string, string>> GetAppSettingsListAsync() => Task.FromResult(AppSettings);
        public Task<Dictionary<string, string>> GetPreferencesListAsync() => Task.FromResult(Preferences);

        public Task<string> GetAppSettingsValueAsync(EAppSetting appSetting)
        {
            AppSettings.TryGetValue(appSetting.ToString(), out var value);
            return Task.FromResult(value);
        }

        public Task<bool> SaveAppSettingValueAsync(EAppSetting appSetting, string value)
        {
            AppSettings[appSetting.ToString()] = value;
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Keeps the registered jobs by name
    /// </summary>
    public class Scheduler : IScheduler
    {
        public Dictionary<string, SchedulerConfiguration> Jobs { get; } = new Dictionary<string, SchedulerConfiguration>();

        public Task<bool> RegisterOrUpdateAsync(SchedulerConfiguration configuration, string jobName, int interval, bool runImmediately)
        {
            Jobs[jobName] = configuration;
            return Task.FromResult(true);
        }
    }
}
