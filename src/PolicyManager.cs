using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;
using Torritix.SupportAssist.Client.SecurityHelper;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.Utilities.AddOnUtility;
using Torritix.SupportAssist.Client.Utilities.Contracts;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Policy Plugin which has a list of prepared script and the framework to add the logic
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    [Plugin("{90fc112c-d4d6-48f7-8388-17bd13e16a38}", "SupportAssistPolicyManager Plugin", Version = "1.0")]
    [Descriptor(Description = "SupportAssistPolicyManger to support policy and config related feature in SupportAssist.")]
    [Publisher(Name = "Torritix Inc.", Website = "https://torritix.com", Support = "SupportAssist Client")]
    [PublishedInterface(typeof(IPolicyManager))]
    [PluginRequires(Id = "{7c9e6679-7425-40de-944b-e07fc1f90ae7}", Version = "1.0")]
    [PluginRequires(Id = "{07102f67-1231-47ea-81d1-e954ae73a8f9}", Version = "1.0")]
    public sealed class PolicyManager : IPolicyManager
    {
        #region Fields

        /// <summary>
        /// Plugin name, which will be displayed in the UI/Log.
        /// </summary>
        private const string PluginName = "SupportAssistPolicyManager Plugin";

        /// <summary>
        /// Holds the plugin version
        /// </summary>
        private const string PluginVersion = "1.0";

        /// <summary>
        /// Holds the agent plugin id
        /// </summary>
        private const string PluginId = "{90fc112c-d4d6-48f7-8388-17bd13e16a38}";

        /// <summary>
        /// The plugin description
        /// </summary>
        private const string PluginDesc = "SupportAssistPolicyManger to support policy and config related feature in SupportAssist.";

        /// <summary>
        /// Holds the agent publisher company name
        /// </summary>
        private const string PublisherCompany = "Torritix Inc.";

        /// <summary>
        /// Holds the service Publisher Website 
        /// </summary>
        private const string PublisherWebsite = "https://torritix.com";

        /// <summary>
        /// Holds the agent publisher support 
        /// </summary>
        private const string PublisherSupport = "SupportAssist Client";

        /// <summary>
        /// Contains logger reference
        /// </summary>
        private readonly ILogger Logger = LogManager.GetLogger(typeof(PolicyManager));

        /// <summary>
        /// Gets or sets the Singleton instance of the Client Agent
        /// </summary>
        internal static IAgent PolicyAgent { get; set; }

        /// <summary>
        /// Holds the dependency injection service provider
        /// </summary>
        internal static IServiceProvider DependencyContainer { get; set; }

        /// <summary>
        /// holds the reference to IDataAccess data access object
        /// </summary>
        private IDataAccess DataAccess;

        /// <summary>
        /// holds the reference to IConfigurationFileManager data access object
        /// </summary>
        private IConfigurationFileManager ConfigurationFileManager;

        /// <summary>
        /// holds the reference to IEncryptionDecryption Security helper object
        /// </summary>
        private IEncryptionDecryption EncryptionDecryption;

        private IPluginResolver PluginResolver;

        /// <summary>
        /// Lock for the script and data set caches, so parallel requests validate, download and compile once.
        /// </summary>
        private static readonly object _initializeLock = new object();

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Constructor to initialize the Agent
        /// </summary>
        /// <param name="agent">Instance of the agent</param>
        public PolicyManager(IAgent agent)
        {
            PolicyAgent = agent;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Retrieves the CentralDataStore interface
        /// </summary>
        public ICentralDataStore CentralDataStore
        {
            get
            {
                return PluginResolver.GetInternalPlugin(PolicyAgent, typeof(ICentralDataStore)) as ICentralDataStore;
            }
        }

        public IScheduler Scheduler
        {
            get
            {
                return PluginResolver.GetInternalPlugin(PolicyAgent, typeof(IScheduler)) as IScheduler;
            }
        }

        #endregion

        #region Event & Interrupts

        /// <summary>
        /// Returns the information of the plugin
        /// </summary>
        public AgentPluginInfo GetAgentPluginInfo()
        {
            // Both PluginVersion and PluginApiVersion report the same constant, so changing
            // PluginVersion also changes the reported API version.
            return new AgentPluginInfo()
            {
                PluginName = PluginName,
                PluginGuid = new Guid(PluginId),
                PluginVersion = PluginVersion,
                PluginDescription = PluginDesc,
                PluginApiVersion = PluginVersion,
                PluginEnabled = true
            };
        }

        /// <summary>
        /// Called once the plugin is loaded
        /// to initialize the Plugin
        /// </summary>
        public void OnStartPlugin()
        {
            // DependencyContainer is static and only assigned here when still null, so a provider
            // set earlier is kept and the resolver's provider is used only as the default.
            if (DependencyContainer == null)
                DependencyContainer = DependencyResolver.ServiceProvider;

            Logger.Info($"Plugin started:{EServiceType.PolicyManager}");
            DataAccess = DependencyContainer.GetService<IDataAccess>();
            EncryptionDecryption = DependencyContainer.GetService<IEncryptionDecryption>();
            ConfigurationFileManager = DependencyContainer.GetService<IConfigurationFileManager>();

            // PluginResolver must be resolved before the next line, because CentralDataStore is
            // read through PluginResolver and would throw on a null resolver.
            PluginResolver = DependencyContainer.GetService<IPluginResolver>();
            // A null store or null install details leaves ProgramDataDir null, and the fallback
            // below then fills it in.
            Utilities.ProgramDataDir = CentralDataStore?.GetInstallDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult()?.ProgramDataDir;

            // Whitespace is treated like null, so a blank ProgramDataDir from the store also falls
            // back to the common application data path.
            if (string.IsNullOrWhiteSpace(Utilities.ProgramDataDir))
            {
                // Every later path (scripts, downloads, WPF UI) is built from ProgramDataDir, so
                // this must be set before InitializePolicyManager runs.
                Utilities.ProgramDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "SupportAssist", "Agent");
            }

            InitializePolicyManager();

            Logger.Debug($"Start Plugin completed:{EServiceType.PolicyManager}");
        }

        /// <summary>
        /// Called before stopping the application plugin
        /// Dispose any resources that the plugin has created.
        /// </summary>
        public void OnStopPlugin()
        {
            Logger.Info($"Plugin Stopped:{EServiceType.PolicyManager}");
        }

        public Task<EServiceType> GetServiceTypeAsync()
        {
            return Task.Run(() => EServiceType.PolicyManager);
        }

        /// <summary>
        /// Initialize.
        /// </summary>
        private void InitializePolicyManager()
        {
            Logger.Info("Processing Policy Manager - InitializePolicyAsync Api on service start");
            try
            {

                // If this is a first time of service, then CreateRandomSecureKey will returns null
                // And we need to save the Hash config file with latest updates
                string hashKey = DataAccess.GetRandomSecureKey();

                // An empty key is reported as an error and no hash details are saved, while null
                // is handled as the first start and gets a new key.
                if (hashKey != string.Empty)
                {
                    //If it is empty then we need to create and save the key along with new configuration files
                    if (hashKey == null)
                    {
                        // The new key is saved only if it is not blank, so a failed generation
                        // leaves no key stored and the next start takes this branch again.
                        hashKey = EncryptionDecryption.GenerateRandomSecureKey();
                        if (!string.IsNullOrWhiteSpace(hashKey))
                        {
                            // The key is stored before the hash details are computed, so later
                            // checks and UpdateConfigurationFilesAsync read the same key back.
                            DataAccess.SaveRandomSecureKey(hashKey);
                            //Saving up the hash Key and Preferences
                            ConfigurationFileManager.SaveHashDetails(hashKey, CentralDataStore);
                        }
                    }
                    else
                    {
                        // With an existing key, hash details are rewritten only on the first
                        // service start, so after that the saved hashes are kept and files changed
                        // later fail ValidateFileHash.
                        Logger.Info("Checking if service has been started for first time && Saving Hash Details");
                        //Check if service has started for first time
                        if (CentralDataStore.CheckIfFirstServiceStartAsync().ConfigureAwait(false).GetAwaiter().GetResult())
                        {
                            // If this is the first time we will save the hash details
                            ConfigurationFileManager.SaveHashDetails(hashKey, CentralDataStore);
                        }
                    }
                }
                else
                {
                    // Event and session registration below still runs when no key is available.
                    Logger.Error("Unable to retrieve the RandomSecureKey for policy manager");
                }

                //Register for warranty, language and site configuration change events.
                PolicyAgent.RegisterForEvent(ECentralDataStoreEvents.WARRANTY_CHANGED.ToString(), WarrantyChangeEvent);

                // AppSettingsUpdated is handled as the language change, so any app settings update
                // resets the dataset.
                PolicyAgent.RegisterForEvent(ECentralDataStoreEvents.AppSettingsUpdated.ToString(), SAlanguageChangeEvent);

                PolicyAgent.RegisterForEvent(SiteConfigurationEvents.RefreshSiteConfiguration.ToString(), SiteConfigurationChanged);

                //Register for session change to clear the Feature State Dataset
                RegisterSessionChangeJob();
            }
            catch (Exception ex)
            {
                // Any exception here also skips the event and session registrations that follow
                // the failing step, so the dataset is then only reset by calls such as
                // UpdateConfigurationFilesAsync.
                Logger.Error("Error Occurred while processing InitializePolicyAsync " + ex.Message);
            }
        }

        #endregion Event & Interrupts

        #region API

        /// <summary>
        /// Processes the policy Logic for feature states
        /// </summary>
        /// <param name="features"></param>
        /// <returns></returns>
        public Task<IEnumerable<SupportAssistFeatures>> GetFeatureStateAsync(IEnumerable<SupportAssistFeatures> features)
        {
            return Task.Run(() =>
            {
                Logger.Debug("Processing Policy Manager - GetFeatureStateAsync Api with List of features");
                try
                {
                    foreach (var item in features)
                    {
                        // Each feature is evaluated in turn; an exception stops the loop, so the
                        // features after it keep their incoming State.
                        item.State = GetFeatureStateAsync(item.FeatureName, item.Context, item.Arguments).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Error Occurred while processing GetFeatureStateAsync " + ex.Message);
                }
                // The same enumerable is returned with State set in place on its items, and any
                // exception is swallowed after logging.
                return features;
            });
        }

        /// <summary>
        /// Processes the policy Logic against a feature
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public Task<bool> GetFeatureStateAsync(EFeatureName feature, ELaunchContext context = ELaunchContext.UI, IEnumerable<object> arguments = null)
        {
            return Task.Run(() =>
            {
                var result = false;
                try
                {
                    //check if script files are validated. If not, validate it.
                    var featureStateDataSet = InitializeScripts();
                    // FeatureScriptState stays null when validation of any policy file failed and
                    // the refresh did not fix it, so every feature then reports false.
                    if (Utilities.FeatureScriptState == null)
                    {
                        Logger.Error("Error Occurred while reading the script states. Hence returning without processing");
                        return result;
                    }
                    // Each feature is a script variable named after the enum value and holding a
                    // delegate of this signature; a variable that is missing gives null and the
                    // feature is treated as off.
                    dynamic featureState = (Func<string, FeatureStateDataSet, IEnumerable<object>, object>)Utilities.FeatureScriptState.GetVariable(feature.ToString())?.Value;
                    if (featureState == null)
                    {
                        Logger.Warning($"Feature might not be a part of the project. {feature}");
                        return result;
                    }
                    // The script gets the launch context as text, the cached dataset and the
                    // caller's arguments.
                    result = featureState.Invoke(context.ToString(), featureStateDataSet, arguments);
                    Logger.Debug($"Processing Policy Manager - GetFeatureStateAsync Api for the feature : {feature} returned {result} ");
                }
                catch (Exception ex)
                {
                    Logger.Error($"Error Occurred while processing GetFeatureStateAsync for feature {feature} :  {ex.Message}");
                }
                return result;
            });
        }

        /// <summary>
        /// Processes the hw diagnostic Policy Manager - Get HwDiagnostics Scripts.
        /// </summary>
        /// <param name="scantype"></param>
        /// <returns></returns>
        public Task<string> GetHwDiagnosticScriptsAsync(string scantype)
        {
            return Task.Run(() =>
            {
                Logger.Info("Processing Policy Manager - GetHwDiagnosticScripts Api");
                string hwDiagnosticValue = null;
                try
                {
                    IDiagnosticsScriptMapper diagnosticsScriptMapper = DependencyContainer.GetService<IDiagnosticsScriptMapper>();
                    // Mapping is loaded only after the hash check passes or a package refresh
                    // succeeds, so a failed refresh returns null.
                    if (ValidateFileAndUpdateIfRequired(EScriptFile.HwDiagnosticMapping))
                    {
                        diagnosticsScriptMapper.LoadDiagnosticsScript();
                        if (Utilities.DiagnosticScriptState != null)
                        {
                            var projectType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
                            hwDiagnosticValue = diagnosticsScriptMapper.GetMappedScript(Utilities.DiagnosticScriptState, scantype, projectType);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("Error Occurred while processing GetHwDiagnosticScripts " + ex.Message);
                }
                // The result is wrapped in a second Task that Task.Run unwraps, so callers get the
                // string itself.
                return Task.Run(() => hwDiagnosticValue);
            });
        }


        /// <summary>
        /// Processes the policy manager - get configuration settings.
        /// </summary>
        /// <param name="configurationKeys"></param>
        /// <returns></returns>
        public Task<object> GetFeatureSettingsAsync(EFeatureSettingKeys configurationKeys, ELaunchContext context = ELaunchContext.UI, IEnumerable<object> arguments = null)
        {
            return Task.Run(() =>
            {
                Logger.Debug($"Processing Policy Manager - GetFeatureSettingsAsync Api {configurationKeys}");
                try
                {
                    //check if script files are validated. If not, validate it.
                    var featureStateDataSet = InitializeScripts();
                    if (Utilities.FeatureScriptState == null)
                    {
                        Logger.Error("Error Occurred while reading the script states. Hence returning without processing");
                        // An empty string, not null, is returned when scripts are missing or a
                        // call fails.
                        return string.Empty;
                    }
                    // Unlike GetFeatureStateAsync, no null check is made here, so an unknown key
                    // throws and is logged as an error with an empty string returned.
                    dynamic variableScript = (Func<string, FeatureStateDataSet, IEnumerable<object>, object>)Utilities.FeatureScriptState.GetVariable(configurationKeys.ToString()).Value;

                    // make checkcard call once and store the hashdbdetails in application settings
                    // also update the hashdbdetails in the datastore
                    if (configurationKeys == EFeatureSettingKeys.validatecard)
                    {
                        // For validatecard the script is invoked twice: once here to save the
                        // details when an update is available, and again below for the value that
                        // is returned.
                        var cardDetailsWithState = (HashDBDetails)variableScript.Invoke(context.ToString(), featureStateDataSet, arguments);
                        if (cardDetailsWithState.IsUpdateAvailable)
                        {
                            // save the hashdbdetails object
                            DataAccess.SaveHashDBDetails(cardDetailsWithState);
                        }
                    }
                    return variableScript.Invoke(context.ToString(), featureStateDataSet, arguments);
                }
                catch (Exception ex)
                {
                    Logger.Error("Error Occurred while processing GetFeatureSettingsAsync API " + ex.Message);
                }
                return string.Empty;
            });
        }

        /// <summary>
        /// Check Control Logic Async method for Optimize Renewal Period and Non Optimize Renewal Period Control Logic
        /// </summary>
        public Task<bool> CheckControlLogicAsync(ERenewablePeriodFlow renewablePeriodFlow)
        {
            return Task.Run(() => CheckControlLogic(renewablePeriodFlow));
        }

        #endregion API

        #region Public Methods

        public Task<bool> UpdateConfigurationFilesAsync()
        {
            Logger.Info("Update Configuration Files called");
            //utilizing the already instantiated autoupdate service.
            var autoUpdate = DependencyContainer.GetService<IAutoUpdate>();
            // Folder path and store values are read on the calling thread before the background
            // work starts.
            var folderPath = FolderPath.GetFolderPath(EFeaurePath.ConfigurationDownloadFolder, Utilities.ProgramDataDir);
            var subClientType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
            var projectType = CentralDataStore.GetInstallDetailsAsync().GetAsyncResult().ProjectType;

            return Task.Run(() =>
            {
                var proxy = CentralDataStore.GetProxyAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                DirectoryUtility.CreateDirectory(folderPath);

                // ClientApi for Consumer/Commercial both updates with ClientApi, but Consumer product Zip contains additional Wac and Card
                var result = autoUpdate.DownloadConfigurationFiles(Path.Combine(folderPath, "SupportAssistConfiguration.cab"), proxy, subClientType);
                if (result)
                {
                    // Other-type scripts are deleted before the moves, so a consumer refresh
                    // removes the commercial WAC, and a commercial refresh removes both consumer
                    // scripts.
                    DeleteNonProjectRelatedFeatureFiles(projectType);
                    // move wac and card to relevant folder path based on project type.
                    MoveWacAndCardFiles(folderPath, projectType);

                    var wpfUi = Path.Combine(folderPath, EFeaurePath.WPFUIFolder.ToString());
                    if (System.IO.Directory.Exists(wpfUi))
                    {
                        foreach (var file in DirectoryUtility.GetFiles(wpfUi, "*.*", SearchOption.AllDirectories))
                        {
                            var destinationFileName = System.IO.Path.GetFileName(file);
                            // Files from every subfolder are moved flat into the WPF UI folder by
                            // file name, so files with the same name in different subfolders
                            // overwrite one another.
                            FileUtility.MoveFile(file, System.IO.Path.Combine(FolderPath.GetFolderPath(EFeaurePath.WPFUIFolder, Utilities.ProgramDataDir), destinationFileName));
                        }
                        DirectoryUtility.DeleteDirectory(wpfUi);
                    }

                    // Hashes are recomputed with the stored key after the new files are in place;
                    // this is what makes the next ValidateFileHash accept them.
                    var randomKey = DataAccess.GetRandomSecureKey();
                    //Saving up the hash Key and Preferences
                    ConfigurationFileManager.SaveHashDetails(randomKey, CentralDataStore);

                    //reset the datasets.
                    Utilities.FeatureScriptState = null;
                    // Both caches are cleared so that the next call rebuilds the dataset and
                    // recompiles the newly downloaded scripts.
                    Utilities.FeatureStateDataSet = null;
                }
                Logger.Info($"Update Configuration Files Status - {result}");
                // On a failed download nothing is moved or rehashed and the old caches stay in
                // place.
                return result;
            });
        }

        /// <summary>
        /// new method to reset featurestatedataset. update configuration files api is already resetting feature state dataset.
        /// method to reset featurestatedataset. done as part of issue #1473333
        /// </summary>
        /// <returns></returns>
        public Task<bool> ClearFeatureStateDataSetAsync()
        {
            // Only the dataset is cleared; compiled scripts stay, so new data is gathered with no
            // recompile.
            return Task.Run(() =>
            {
                Utilities.FeatureStateDataSet = null;
                return true;
            });
        }

        /// <summary>
        /// method to validate script file.
        /// </summary>
        /// <param name="scriptFile"></param>
        /// <returns>if script file validation is success return true, else return false.</returns>
        public Task<bool> ValidateFileAsync(EScriptFile scriptFile)
        {
            // A failed hash check starts a full package download on this call.
            return Task.Run(() => ValidateFileAndUpdateIfRequired(scriptFile));
        }

        /// <summary>
        /// method to return File paths for wac and card scripts based on AppType
        /// </summary>
        /// <returns></returns>
        public Task<(EScriptFile wac, EScriptFile card)> GetScriptFileValueForWacCardAsync()
        {
            return Task.Run(() =>
            {
                var projectType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
                EScriptFile wac = projectType == EProjectType.Consumer ? EScriptFile.ConsumerWacNotification : EScriptFile.WacNotification;
                EScriptFile card = projectType == EProjectType.Consumer ? EScriptFile.ConsumerCardDetails : EScriptFile.CardDetails;
                return (wac, card);
            });
        }

        /// <summary>
        /// method to return File name (wac and card) based on SubClientType (Consumer/Commerial)
        /// </summary>
        /// <returns></returns>
        public async Task<(string wacScript, string cardScript)> GetWacAndCardFileNameAsync()
        {
            var result = await GetScriptFileValueForWacCardAsync();
            // Script file names come from scriptFileDetails by enum, so every EScriptFile returned
            // above must have an entry or this throws KeyNotFoundException.
            return (Path.GetFileName(Utilities.scriptFileDetails[result.wac]),
                Path.GetFileName(Utilities.scriptFileDetails[result.card]));
        }
        #endregion  Public Methods

        #region Private methods

        /// <summary>
        /// Initialize the scripts
        /// </summary>
        /// <returns>The data set the scripts are invoked with</returns>
        private FeatureStateDataSet InitializeScripts()
        {
            lock (_initializeLock)
            {
                var installDetails = CentralDataStore.GetInstallDetailsAsync().GetAsyncResult();
                var licenseType = installDetails.ProjectType;
                //validate feature scripts only if feature state is null. Else its validated previously.
                if (Utilities.FeatureScriptState == null)
                {
                    // Scripts compile only when all required files validate; on failure
                    // FeatureScriptState stays null and the next call validates again.
                    if (ValidatePolicyFiles(licenseType))
                    {
                        var subClientType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();
                        // Load and compile scalable scripts
                        var scriptWrapper = DependencyContainer.GetService<IScriptWrapper>();
                        // Compilation is expected to set FeatureScriptState, which the callers check
                        // right after this call.
                        scriptWrapper.LoadAndCompileScripts(licenseType, subClientType);
                    }
                }
                // The dataset is rebuilt here on first use and after every reset by the event
                // handlers; it is built after the validation, whose package refresh resets it.
                var featureStateDataSet = Utilities.FeatureStateDataSet;
                if (featureStateDataSet == null)
                {
                    Utilities.FeatureStateDataSet = featureStateDataSet = GetFeatureStateDataSet();
                }
                return featureStateDataSet;
            }
        }

        /// <summary>
        /// method to validate file and update the compiled script.
        /// Return back true, if the validation is success.
        /// </summary>
        /// <param name="scriptFile"></param>
        /// <returns></returns>
        private bool ValidateFileAndUpdateIfRequired(EScriptFile scriptFile)
        {
            if (!ConfigurationFileManager.ValidateFileHash(scriptFile))
            {
                Logger.Error($"Error Occurred while validating the script file {scriptFile}");
                // A mismatch blocks the caller until the download and install finish, and the
                // result of the update stands as the validation result.
                return UpdateConfigurationFilesAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            return true;
        }
        /// <summary>
        ///  Process the WarrantyChangeEvent Event -- resets the feature state data set.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WarrantyChangeEvent(object sender, EventManagerArgs e)
        {
            Logger.Debug("FeatureStateDataSet got reset on WarrantyChangeEvent");
            Utilities.FeatureStateDataSet = null;
        }

        /// <summary>
        /// Process the SiteConfigurationChanged - resets the feature state data set. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SiteConfigurationChanged(object sender, EventManagerArgs e)
        {
            Logger.Debug("FeatureStateDataSet got reset on SiteConfigurationChanged Event.");
            Utilities.FeatureStateDataSet = null;
        }

        /// <summary>
        /// Process the SAlanguageChangeEvent Event -- resets the feature state data set.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SAlanguageChangeEvent(object sender, EventManagerArgs e)
        {
            Utilities.FeatureStateDataSet = null;
        }

        /// <summary>
        /// This method is used to register session change job.
        /// </summary>
        private void RegisterSessionChangeJob()
        {
            try
            {
                // Register and save the SessionChanged event 
                SchedulerConfiguration configuration = new SchedulerConfiguration();
                configuration.PrimaryTriggerCondition = PrimaryTriggerCondition.OnAgentStart;
                // The job is registered with a zero interval and the OnAgentStart trigger, and the
                // SessionChanged event it raises is handled below.
                Scheduler.RegisterOrUpdateAsync(configuration, "SessionChanged", 0, false).ConfigureAwait(false).GetAwaiter().GetResult();
                PolicyAgent.RegisterForEvent("SessionChanged", SessionChanged);
            }
            catch (Exception ex)
            {
                Logger.Error("Error occurs while executing: session change Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Handles the session changed task
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SessionChanged(object sender, EventManagerArgs e)
        {
            Logger.Info("SessionChange event called");

            Utilities.FeatureStateDataSet = null;
            // The cached signed-in user is cleared along with the dataset, so both are read again
            // for the new session.
            ApplicationConstants.LoggedInUserInfo = null;
        }

        /// <summary>
        /// Method to check the Control Logic.
        /// </summary>
        /// <returns></returns>
        private bool CheckControlLogic(ERenewablePeriodFlow renewablePeriodFlow)
        {
            Logger.Info("Processing Policy Manager - CheckControlLogic Api");
            try
            {
                //check if script files are validated. If not, validate it.
                var featureStateDataSet = InitializeScripts();
                if (Utilities.FeatureScriptState == null)
                {
                    Logger.Error("Error Occurred while reading the script states. Hence returning without processing");
                    return false;
                }

                string context = ELaunchContext.UI.ToString();
                IEnumerable<object> arguments = null;
                // Both variables are cast without a null check; a missing one throws, and the
                // exception is logged with false returned.
                dynamic variableScript = (Func<string, FeatureStateDataSet, IEnumerable<object>, object>)Utilities.FeatureScriptState.GetVariable(renewablePeriodFlow.ToString()).Value;
                dynamic loadConfig = (Func<string, FeatureStateDataSet, IEnumerable<object>, object>)Utilities.FeatureScriptState.GetVariable(EFeatureSettingKeys.loadconfiguration.ToString()).Value;

                DeviceDetails deviceDetails = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                IScriptWrapper scriptWrapper = DependencyContainer.GetService<IScriptWrapper>();

                // loadconfiguration output goes to ProcessTermExtension as a string, and
                // Convert.ToString turns null into an empty string.
                return scriptWrapper.ProcessTermExtension(variableScript.Invoke(context, featureStateDataSet, arguments), deviceDetails, Convert.ToString(loadConfig.Invoke(context, featureStateDataSet, arguments)));
            }
            catch (Exception ex)
            {
                Logger.Error("Error Occurred while processing GetFeatureSettingsAsync API " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Method to return the Feature State Data Set.
        /// </summary>
        /// <returns></returns>
        private FeatureStateDataSet GetFeatureStateDataSet()
        {
            Logger.Debug("Get Feature StateDataSet.");
            IServiceWindowLauncher serviceWindowLauncher = DependencyContainer.GetService<IServiceWindowLauncher>();

            FeatureStateDataSet featureStateDataSet = new FeatureStateDataSet
            {
                DeviceDetails = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult()
            };

            WarrantyDetails warrantyDetails = CentralDataStore.GetWarrantyAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            Logger.Info($"Warranty Status : {warrantyDetails?.Status}");
            featureStateDataSet.WarrantyDetails = warrantyDetails;
            featureStateDataSet.WarrantyList = CentralDataStore.GetWarrantyListAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            featureStateDataSet.DeviceDetails = CentralDataStore.GetDeviceDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            featureStateDataSet.ProjectType = CentralDataStore.GetSubClientTypeAsync().GetAsyncResult();

            featureStateDataSet.CountryCode = featureStateDataSet.DeviceDetails?.CountryCode;
            featureStateDataSet.OsLocale = featureStateDataSet.DeviceDetails?.OSLocale;
            featureStateDataSet.isAdmin = serviceWindowLauncher.CheckAdminPrivilegesForCurrentUser();
            Logger.Info($"IsAdminUser : {featureStateDataSet.isAdmin}");
            featureStateDataSet.SaLanguage = CentralDataStore.GetAppSettingsValueAsync(EAppSetting.SaLanguage).ConfigureAwait(false).GetAwaiter().GetResult();
            featureStateDataSet.BUId = featureStateDataSet.WarrantyDetails?.BUId;
            featureStateDataSet.AssetDetails = CentralDataStore.GetAssetDetailsAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            Logger.Debug("Device model" + featureStateDataSet.DeviceDetails?.Model);
            Logger.Debug("warranty status" + featureStateDataSet.WarrantyDetails?.Status.ToString());
            // isDss is true only if some warranty has service level DSS and an Active status,
            // matched without regard to case; otherwise it stays at its default.
            if (featureStateDataSet.WarrantyList?.Find(x => x.ServiceLevelCode == "DSS" && string.Compare(x.StatusDescription, "Active", true) == 0) != null)
            {
                featureStateDataSet.isDss = true;
            }
            featureStateDataSet.HashDBStore = DataAccess.GetHashDBDetails();
            featureStateDataSet.AppSettings = CentralDataStore.GetAppSettingsListAsync().GetAsyncResult();
            featureStateDataSet.Preferences = CentralDataStore.GetPreferencesListAsync().GetAsyncResult();

            return featureStateDataSet;
        }

        #region Script File Validation Methods

        /// <summary>
        /// method to validate all files required for policyManager.
        /// </summary>
        /// <param name="eProjectType"></param>
        /// <returns></returns>
        private bool ValidatePolicyFiles(EProjectType eProjectType)
        {
            // 0. ValidateFile with the file Hash in the script folder for filter.csx and then CommercialWac.csx or ConsumerWac.csx/ConsumerCard.csx
            // 1. if found mistamathch or file is not present, it will download ClientAPI package from the CatalogPC and replace
            // 2. and then we encounter any error in Catalog or if we find the mismatch still then we will disable the feature.
            if (eProjectType == EProjectType.Commercial)
            {
                // && stops at the first file that cannot be validated, so the later files are not
                // checked and no second download is started for them.
                return ValidateFileAndUpdateIfRequired(EScriptFile.Filter) &&
                       ValidateFileAndUpdateIfRequired(EScriptFile.CommercialWac);
            }
            else
            {
                return ValidateFileAndUpdateIfRequired(EScriptFile.Filter) &&
                      ValidateFileAndUpdateIfRequired(EScriptFile.ConsumerWac)
                      && ValidateFileAndUpdateIfRequired(EScriptFile.ConsumerCard);
            }

        }

        /// <summary>
        /// method to delete scriptfiles of other project type.
        /// </summary>
        /// <param name="eProjectType"></param>
        private void DeleteNonProjectRelatedFeatureFiles(EProjectType eProjectType)
        {
            Logger.Info($"Delete unrelated file as current project type is {eProjectType}");
            if (eProjectType == EProjectType.Commercial)
            {
                FileUtility.DeleteFile(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ScriptFolder, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.ConsumerWac]));
                FileUtility.DeleteFile(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ScriptFolder, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.ConsumerCard]));
            }
            else
            {
                FileUtility.DeleteFile(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ScriptFolder, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.CommercialWac]));
            }
        }

        /// <summary>
        /// method to move wac and card script to relevant folder path based on Project Type.
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="projectType"></param>
        private void MoveWacAndCardFiles(string folderPath, EProjectType projectType)
        {
            // Source names come from the WAC/card names for the subclient type, and targets are
            // the script paths for that type.
            var scriptDetails = GetScriptFileValueForWacCardAsync().GetAsyncResult();
            var filename = GetWacAndCardFileNameAsync().GetAsyncResult();

            FileUtility.MoveFile(Path.Combine(folderPath, filename.wacScript), Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ScriptFolder, Utilities.ProgramDataDir), Utilities.scriptFileDetails[scriptDetails.wac]));
            FileUtility.MoveFile(Path.Combine(folderPath, filename.cardScript), Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ScriptFolder, Utilities.ProgramDataDir), Utilities.scriptFileDetails[scriptDetails.card]));
            if (projectType == EProjectType.Consumer)
            {
                // For consumers the consumer scripts are also copied to the generic WAC and card
                // paths.
                FileUtility.MoveFile(Path.Combine(folderPath, "ConsumerWacNotification.csx"), Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ScriptFolder, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.WacNotification]));
                FileUtility.MoveFile(Path.Combine(folderPath, "ConsumerCardDetails.csx"), Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ScriptFolder, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.CardDetails]));
            }
            else
            {
                // for commercial case.
                ScriptUtilityProvider.DeleteFiles(Path.Combine(folderPath, "CommercialWacNotification.csx"));
                // For commercial installs any consumer-named commercial copies left in the
                // download folder are deleted.
                ScriptUtilityProvider.DeleteFiles(Path.Combine(folderPath, "CommercialCardDetails.csx"));
            }
        }
        #endregion Script File Validation Methods        
        #endregion Private methods
    }
}
