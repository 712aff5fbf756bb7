/*
 * Checks the single rules the jobs rest on, one class at a time, through the implementation the
 * dependency resolver returns or through DataAccess directly. Term extension and diagnostic script
 * mapping run on plain inputs. The store, hash and start rules run against a TestHost's temporary
 * database and script folder. Rows reads a table straight from the database, so assertions see
 * what was actually stored. SavePolicyHash builds a valid key-and-hash state that each hash test
 * then breaks in exactly one way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DataStore;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.SecurityHelper;
using Xunit;

namespace Torritix.SupportAssist.Client.Plugin.Policy.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, each through the class the plug-in resolves for it.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// GetService returns null when nothing is registered for T, which would surface as a
        /// NullReferenceException at the call.
        /// </summary>
        private static T Resolve<T>() => DependencyResolver.ServiceProvider.GetService<T>();

        private static IList<E> Rows<E>() where E : class
        {
            // Opens the database by relative file name, so it reads the file in the current
            // directory that TestHost switched to its temporary folder. The read is committed
            // before the rows are returned.
            var unitOfWork = new UnitOfWork<DataAccess>("PolicyDataStore.db");
            unitOfWork.BeginTransaction();
            var rows = unitOfWork.Repository<E>().Read();
            unitOfWork.CommitTransaction();
            return rows;
        }

        #region ScriptWrapper

        /// <summary>
        /// Term 1.0 throughout. A date 100 days back passes and 400 days back fails. A first boot
        /// date wins over a manufacturing date (third row). The manufacturing date is used only
        /// when there is no first boot date (fourth row). With neither date, the result depends on
        /// the service tag matching the pattern, and an empty pattern fails.
        /// </summary>
        [Theory]
        [InlineData(100, 0, "7QX4K2B", "^[0-9A-Z]{7}$", true)]
        [InlineData(400, 0, "7QX4K2B", "^[0-9A-Z]{7}$", false)]
        [InlineData(100, 400, "7QX4K2B", "^[0-9A-Z]{7}$", true)]
        [InlineData(0, 400, "7QX4K2B", "^[0-9A-Z]{7}$", false)]
        [InlineData(0, 0, "7QX4K2B", "^[0-9A-Z]{7}$", true)]
        [InlineData(0, 0, "7QX-4K2", "^[0-9A-Z]{7}$", false)]
        [InlineData(0, 0, "7QX4K2B", "", false)]
        public void TermExtensionTakesFirstBootThenManufacturingDateThenServiceTag(int firstBootDaysAgo, int manufacturedDaysAgo, string serviceTag, string pattern, bool expected)
        {
            var deviceDetails = new DeviceDetails
            {
                ServiceTag = serviceTag,
                FirstBootDate = firstBootDaysAgo == 0 ? DateTime.MinValue : DateTime.Now.AddDays(-firstBootDaysAgo),
                ManufacturingDate = manufacturedDaysAgo == 0 ? DateTime.MinValue : DateTime.Now.AddDays(-manufacturedDaysAgo)
            };

            Assert.Equal(expected, Resolve<IScriptWrapper>().ProcessTermExtension(1.0, deviceDetails, pattern));
        }

        #endregion

        #region DiagnosticsScriptMapper

        [Theory]
        [InlineData("quickscan", EProjectType.Consumer, "consumer.xml")]
        [InlineData("QuickTest", EProjectType.Commercial, "commercial.xml")]
        [InlineData("StressScan", EProjectType.Commercial, "both.xml")]
        [InlineData("NoSuchScan", EProjectType.Consumer, null)]
        public void MappedScriptMatchesScriptThenDiagScriptForTheProjectType(string scanType, EProjectType projectType, string expected)
        {
            // The rows encode these rules: "quickscan" matches the Script of the Consumer row
            // regardless of case, and wins over the Legacy row whose DiagScript is QuickScan.
            // "QuickTest" matches by DiagScript and is then narrowed by project type. "StressScan"
            // hits a row whose single comma-joined entry is expected to cover Commercial. An
            // unknown name gives null.
            var map = new DiagnosticScript
            {
                ScriptMapping = new[]
                {
                    new ScriptMapping { Script = new[] { "Legacy" }, DiagScript = "QuickScan", DiagFileName = "legacy.xml", ProjectType = new[] { "Consumer" } },
                    new ScriptMapping { Script = new[] { "QuickScan" }, DiagScript = "QuickTest", DiagFileName = "consumer.xml", ProjectType = new[] { "Consumer" } },
                    new ScriptMapping { Script = new[] { "QuickScan" }, DiagScript = "QuickTest", DiagFileName = "commercial.xml", ProjectType = new[] { "Commercial" } },
                    new ScriptMapping { Script = new[] { "StressScan" }, DiagScript = "MemoryTest", DiagFileName = "both.xml", ProjectType = new[] { "Consumer, Commercial" } }
                }
            };

            Assert.Equal(expected, Resolve<IDiagnosticsScriptMapper>().GetMappedScript(map, scanType, projectType));
        }

        #endregion

        #region DataAccess

        [Fact]
        public void SaveHashDetailsUpdatesTheRowWhoseNameDiffersOnlyInCase()
        {
            using var host = new TestHost();
            var dataAccess = new DataAccess();
            Assert.True(dataAccess.SaveHashDetails(new List<HashDetails> { new HashDetails { Name = "Filter", Hash = "old" } }));

            // The second save names the same row in upper case. Exactly one row remains, carrying
            // the new hash.
            Assert.True(dataAccess.SaveHashDetails(new List<HashDetails> { new HashDetails { Name = "FILTER", Hash = "new" } }));

            Assert.Equal("new", Assert.Single(Rows<HashDetails>()).Hash);
        }

        [Fact]
        public void SaveRandomSecureKeyKeepsOneKeyRow()
        {
            using var host = new TestHost();
            var dataAccess = new DataAccess();
            // Null before any key has been saved.
            Assert.Null(dataAccess.GetRandomSecureKey());

            dataAccess.SaveRandomSecureKey("first");
            dataAccess.SaveRandomSecureKey("second");

            // The key is kept in the AppSettings table, and a later save replaces the earlier row
            // rather than adding one.
            Assert.Equal("second", Assert.Single(Rows<AppSettings>()).Key);
        }

        [Fact]
        public void HashDBDetailsKeepOnlyTheLatestRowAndDefaultToVersionZero()
        {
            using var host = new TestHost();
            var dataAccess = new DataAccess();
            // With no stored row, the getter returns details with version 0 rather than null.
            Assert.Equal(0, dataAccess.GetHashDBDetails().Version);

            dataAccess.SaveHashDBDetails(new HashDBDetails { Version = 1 });
            dataAccess.SaveHashDBDetails(new HashDBDetails { Version = 2 });

            Assert.Equal(2, Assert.Single(Rows<HashDBDetails>()).Version);
        }

        #endregion

        #region ConfigurationFileManager

        /// <summary>
        /// Saves the hashes of a script folder holding the policy file under a stored key.
        /// </summary>
        private static string SavePolicyHash(TestHost host, IConfigurationFileManager configurationFileManager)
        {
            // Points the plug-in's ProgramDataDir at the host's folder, so the script paths it
            // hashes are the ones WriteScriptFile writes.
            Utilities.ProgramDataDir = host.Store.InstallDetails.ProgramDataDir;
            var policy = host.WriteScriptFile(Utilities.PolicyFileName, "<Policies Version=\"2.0\" />");
            var key = Resolve<IEncryptionDecryption>().GenerateRandomSecureKey();
            new DataAccess().SaveRandomSecureKey(key);
            Assert.True(configurationFileManager.SaveHashDetails(key, host.Store));
            // Asserts the baseline is valid, so each test's later failure can only come from its
            // own single change.
            Assert.True(configurationFileManager.ValidateFileHash(EScriptFile.Policy));
            return policy;
        }

        [Fact]
        public void FileHashFailsForAFileChangedAfterItsHashWasSaved()
        {
            using var host = new TestHost();
            var configurationFileManager = Resolve<IConfigurationFileManager>();
            var policy = SavePolicyHash(host, configurationFileManager);

            // Changing the content after hashing must fail validation.
            File.AppendAllText(policy, "<!-- changed -->");

            Assert.False(configurationFileManager.ValidateFileHash(EScriptFile.Policy));
        }

        [Fact]
        public void FileHashFailsForAHashStoredUnderAnotherKey()
        {
            using var host = new TestHost();
            var configurationFileManager = Resolve<IConfigurationFileManager>();
            SavePolicyHash(host, configurationFileManager);

            // Replaces the stored key. The existing hashes were made under the old key, so
            // validation must fail.
            new DataAccess().SaveRandomSecureKey(Resolve<IEncryptionDecryption>().GenerateRandomSecureKey());

            Assert.False(configurationFileManager.ValidateFileHash(EScriptFile.Policy));
        }

        [Fact]
        public void FileHashFailsForAMissingFile()
        {
            using var host = new TestHost();
            var configurationFileManager = Resolve<IConfigurationFileManager>();
            var policy = SavePolicyHash(host, configurationFileManager);

            // A deleted file must fail validation rather than pass.
            File.Delete(policy);

            Assert.False(configurationFileManager.ValidateFileHash(EScriptFile.Policy));
        }

        #endregion

        #region PolicyManager

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StartWithAStoredKeySavesHashesOnlyOnTheFirstServiceStart(bool firstServiceStart)
        {
            using var host = new TestHost();
            var policy = host.WriteScriptFile(Utilities.PolicyFileName, "<Policies Version=\"2.0\" />");
            // The first Start stores a key and hashes the version 2.0 file. The rewrite afterwards
            // makes that stored hash stale.
            host.Start();
            File.WriteAllText(policy, "<Policies Version=\"2.1\" />");

            host.Store.FirstServiceStart = firstServiceStart;
            // This second Start finds the stored key. It re-hashes the rewritten file only when
            // FirstServiceStart is set, so validation passes only in that case.
            host.Start();

            Assert.Equal(firstServiceStart, Resolve<IConfigurationFileManager>().ValidateFileHash(EScriptFile.Policy));
        }

        [Fact]
        public void WithoutScriptsOrPackageFeaturesAreOffAndSettingsEmpty()
        {
            // No catalog and no script files written.
            using var host = new TestHost(withCatalog: false);
            var policyManager = host.Start();

            Assert.False(policyManager.GetFeatureStateAsync(EFeatureName.HardwareScan).Result);
            // The setting comes back as an empty string rather than null.
            Assert.Equal(string.Empty, policyManager.GetFeatureSettingsAsync(EFeatureSettingKeys.loadconfiguration).Result);
        }

        #endregion
    }
}
