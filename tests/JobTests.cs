/*
 * Drives each public job of PolicyManager end to end on a TestHost. Each test starts the plug-in
 * in a fresh temporary folder, calls one job, and checks its result and, in most tests, what it
 * leaves in the database, the script folder or the static caches on Utilities. The policy file and
 * package come from the Configuration catalog folder. Some tests switch that catalog off partway
 * through to show which jobs need it. CardUpdateAvailable and the ConfigurationFileManager
 * property are helpers shared by several tests.
 */
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Xunit;

namespace Torritix.SupportAssist.Client.Plugin.Policy.Tests
{
    /// <summary>
    /// One test a job, through PolicyManager as the example host joins it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Arguments for the validatecard setting. The tests expect the first entry to be stored as
        /// the card version (5) and the second as its download path. A fresh database reports
        /// version 0, so the first check sees 5 as newer.
        /// </summary>
        private static readonly object[] NewCard = { "5", "https://cards.invalid/5.zip", "ab12" };

        /// <summary>
        /// Resolved from the shared service provider on every access rather than held in a field.
        /// </summary>
        private static IConfigurationFileManager ConfigurationFileManager => DependencyResolver.ServiceProvider.GetService<IConfigurationFileManager>();

        /// <summary>
        /// Blocks on the validatecard task in the UI context. The cast throws InvalidCastException
        /// if the setting returns anything other than HashDBDetails.
        /// </summary>
        private static bool CardUpdateAvailable(PolicyManager policyManager)
        {
            return ((HashDBDetails)policyManager.GetFeatureSettingsAsync(EFeatureSettingKeys.validatecard, ELaunchContext.UI, NewCard).Result).IsUpdateAvailable;
        }

        [Fact]
        public void StartStoresKeyHashAndPolicyVersionAndRegistersEvents()
        {
            using var host = new TestHost();
            // Copies the catalog's policy file into the script folder before Start, so Start has a
            // real policy file to hash and read a version from.
            host.WriteScriptFile(Utilities.PolicyFileName, File.ReadAllText(Path.Combine(TestHost.Catalog, Utilities.PolicyFileName)));

            host.Start();

            // After Start, a key is stored, the policy file validates against the hash saved under
            // it, and the version is recorded in app settings.
            Assert.False(string.IsNullOrEmpty(new DataAccess().GetRandomSecureKey()));
            Assert.True(ConfigurationFileManager.ValidateFileHash(EScriptFile.Policy));
            Assert.Equal("1.0.0", host.Store.AppSettings[EAppSetting.PolicyManagerVersion.ToString()]);
            // Plants a non-null data set so that the null checked afterwards can only come from
            // the WARRANTY_CHANGED handler that Start registered.
            Utilities.FeatureStateDataSet = new FeatureStateDataSet();
            host.Agent.RaiseEvent(ECentralDataStoreEvents.WARRANTY_CHANGED.ToString());
            Assert.Null(Utilities.FeatureStateDataSet);
        }

        [Theory]
        [InlineData(EProjectType.Consumer, EProjectType.Consumer, true, "HardwareScan=True PremiumSupport=True FleetReporting=False")]
        [InlineData(EProjectType.Commercial, EProjectType.Commercial, true, "HardwareScan=True PremiumSupport=True FleetReporting=True")]
        [InlineData(EProjectType.Commercial, EProjectType.Consumer, false, "HardwareScan=True PremiumSupport=False FleetReporting=False")]
        public void FeatureStatesComeFromTheInstallsScript(EProjectType projectType, EProjectType subClientType, bool systemOptimization, string expected)
        {
            using var host = new TestHost(projectType, subClientType);
            var policyManager = host.Start();

            // SystemOptimization is expected on only where the install and sub-client types agree.
            // In the third row, a commercial install with a consumer sub-client also loses
            // PremiumSupport and FleetReporting.
            Assert.Equal(systemOptimization, policyManager.GetFeatureStateAsync(EFeatureName.SystemOptimization).Result);
            // The three features are asked in one batch call. The expected string lists them in
            // this order, so the returned order is checked too.
            var features = new[] { EFeatureName.HardwareScan, EFeatureName.PremiumSupport, EFeatureName.FleetReporting }
                .Select(name => new SupportAssistFeatures { FeatureName = name }).ToList();
            var states = policyManager.GetFeatureStateAsync(features).Result;
            Assert.Equal(expected, string.Join(" ", states.Select(feature => $"{feature.FeatureName}={feature.State}")));
        }

        [Fact]
        public void SettingsComeFromTheBaseScriptAndANewerCardIsSaved()
        {
            using var host = new TestHost();
            var policyManager = host.Start();

            // No policy file is written here, yet the loadconfiguration setting still resolves
            // from the package's base script, to the same seven-character pattern RuleTests feeds
            // to term extension.
            Assert.Equal("^[0-9A-Z]{7}$", policyManager.GetFeatureSettingsAsync(EFeatureSettingKeys.loadconfiguration).Result);
            // The card check reports the update and also persists NewCard's version and URL as the
            // stored hash database details.
            Assert.True(CardUpdateAvailable(policyManager));
            var saved = new DataAccess().GetHashDBDetails();
            Assert.Equal(5, saved.Version);
            Assert.Equal("https://cards.invalid/5.zip", saved.DownloadPathURL);
        }

        [Fact]
        public void ControlLogicWeighsTheFirstBootDateAgainstEachFlowsTerm()
        {
            using var host = new TestHost();
            var policyManager = host.Start();

            // The host's first boot date is 500 days back. The expected results place that age
            // outside the Optimize flow's term and inside the NonOptimize flow's term.
            Assert.False(policyManager.CheckControlLogicAsync(ERenewablePeriodFlow.OptimizeRenewalPeriod).Result);
            Assert.True(policyManager.CheckControlLogicAsync(ERenewablePeriodFlow.NonOptimizeRenewalPeriod).Result);
        }

        [Fact]
        public void HardwareDiagnosticScriptIsMappedForTheSubClientType()
        {
            using var host = new TestHost(EProjectType.Commercial, EProjectType.Commercial);
            var policyManager = host.Start();

            Assert.Equal("CommercialQuickScan.xml", policyManager.GetHwDiagnosticScriptsAsync("QuickScan").Result);
        }

        [Fact]
        public void UpdateInstallsThePackageForTheInstall()
        {
            using var host = new TestHost();
            var policyManager = host.Start();
            // Asking for a state first fills the static script-state and data-set caches. The
            // nulls checked after the update then show that the update clears both.
            Assert.True(policyManager.GetFeatureStateAsync(EFeatureName.HardwareScan).Result);
            // A commercial WAC script in a consumer install stands for a file of the other project
            // kind, which the update is expected to delete.
            var otherKindsWac = host.WriteScriptFile(Utilities.WacNotificationScriptFileNameCommercial, "// stale");

            Assert.True(policyManager.UpdateConfigurationFilesAsync().Result);

            Assert.False(File.Exists(otherKindsWac));
            Assert.True(File.Exists(Path.Combine(host.ScriptFolder, Utilities.WacNotificationScriptFileNameConsumer)));
            Assert.True(File.Exists(Path.Combine(host.ScriptFolder, Utilities.CardScriptFileNameConsumer)));
            Assert.False(File.Exists(Path.Combine(host.ScriptFolder, "ConsumerWacNotification.csx")));
            // The UI configuration lands in ProgramData/WPFUI beside the PolicyManager folder, not
            // in a WPFUI folder nested inside the script folder.
            Assert.True(File.Exists(Path.Combine(host.Folder, "ProgramData", "WPFUI", "UiConfiguration.json")));
            Assert.False(Directory.Exists(Path.Combine(host.ScriptFolder, EFeaurePath.WPFUIFolder.ToString())));
            // Hashes are saved for newly installed files too, so the consumer card script
            // validates right after the update.
            Assert.True(ConfigurationFileManager.ValidateFileHash(EScriptFile.ConsumerCard));
            Assert.Null(Utilities.FeatureScriptState);
            Assert.Null(Utilities.FeatureStateDataSet);

            // With the catalog variable removed, the same update reports failure.
            host.SetCatalog(false);
            Assert.False(policyManager.UpdateConfigurationFilesAsync().Result);
        }

        [Fact]
        public void ValidateAcceptsAnUntouchedFileAndRestoresAChangedOne()
        {
            using var host = new TestHost();
            var policyManager = host.Start();
            // Installs the package and saves hashes, giving a known-good file to change
            // afterwards.
            Assert.True(policyManager.UpdateConfigurationFilesAsync().Result);
            var script = Path.Combine(host.ScriptFolder, Utilities.ConsumerFeatureStateScriptFileName);
            var original = File.ReadAllText(script);

            // With no catalog, an untouched file still validates, so checking a matching file
            // needs no package.
            host.SetCatalog(false);
            Assert.True(policyManager.ValidateFileAsync(EScriptFile.ConsumerFeatureState).Result);

            // The rewritten file no longer matches its hash. With the catalog back, validation
            // still succeeds because the file is restored to its installed content.
            File.WriteAllText(script, "// changed");
            host.SetCatalog(true);
            Assert.True(policyManager.ValidateFileAsync(EScriptFile.ConsumerFeatureState).Result);
            Assert.Equal(original, File.ReadAllText(script));
        }

        /// <summary>
        /// A null event name stands for an explicit call to ClearFeatureStateDataSetAsync.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("WARRANTY_CHANGED")]
        [InlineData("AppSettingsUpdated")]
        [InlineData("RefreshSiteConfiguration")]
        [InlineData("SessionChanged")]
        public void DataSetIsRebuiltAfterAClearOrAnEvent(string eventName)
        {
            using var host = new TestHost();
            var policyManager = host.Start();
            // The first check stores version 5. The second still reports an update, so its answer
            // comes from the data set built by the first call and not from the version just saved.
            Assert.True(CardUpdateAvailable(policyManager));
            Assert.True(CardUpdateAvailable(policyManager));

            if (eventName == null)
                Assert.True(policyManager.ClearFeatureStateDataSetAsync().Result);
            else
                Assert.Equal(1, host.Agent.RaiseEvent(eventName));

            // Once dropped, the data set is rebuilt against the stored version 5, and NewCard's
            // version 5 is no longer newer.
            Assert.False(CardUpdateAvailable(policyManager));
        }
    }
}
