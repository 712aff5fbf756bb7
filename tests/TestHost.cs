/*
 * Gives each test its own plug-in environment. A temporary folder becomes the current directory,
 * and the catalog variable points at the Configuration folder beside the test binaries. The static
 * Utilities caches are cleared, and a CentralDataStore, consumer by default, is wrapped in an
 * Agent. Start builds a new PolicyManager on that same Agent each time, so repeated starts share
 * the store and database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torritix.Client.Framework.Host;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Plugin.Policy;
using Xunit;

// The plug-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torritix.SupportAssist.Client.Plugin.Policy.Tests
{
    /// <summary>
    /// Joins the plug-in as the example host does, in a temporary working folder that holds the
    /// database and the ProgramDataDir.
    /// </summary>
    internal sealed class TestHost : IDisposable
    {
        public static readonly string Catalog = Path.Combine(AppContext.BaseDirectory, "Configuration");

        /// <summary>
        /// Captured when the host is constructed, before the constructor changes the current
        /// directory, so Dispose can put it back.
        /// </summary>
        private readonly string previousDirectory = Environment.CurrentDirectory;

        public TestHost(EProjectType projectType = EProjectType.Consumer, EProjectType subClientType = EProjectType.Consumer, bool withCatalog = true)
        {
            Folder = Directory.CreateTempSubdirectory("policy-tests-").FullName;
            // Relative paths, including the database file name, now resolve inside this test's
            // folder.
            Environment.CurrentDirectory = Folder;
            SetCatalog(withCatalog);
            // Clears the static caches so that nothing built by an earlier test carries over.
            Utilities.FeatureStateDataSet = null;
            Utilities.FeatureScriptState = null;
            Utilities.DiagnosticScriptState = null;
            var warranty = new WarrantyDetails { Status = EWarrantyStatus.Active, ServiceLevelCode = "DSS", StatusDescription = "Active" };
            Store = new CentralDataStore
            {
                InstallDetails = new InstallDetails { ProgramDataDir = Path.Combine(Folder, "ProgramData"), ProjectType = projectType },
                SubClientType = subClientType,
                DeviceDetails = new DeviceDetails { ServiceTag = "7QX4K2B", CountryCode = "US", OSLocale = "en-US", FirstBootDate = DateTime.Now.AddDays(-500) },
                Warranty = warranty,
                WarrantyList = new List<WarrantyDetails> { warranty },
                AppSettings = new Dictionary<string, string> { ["SaLanguage"] = "en-US" }
            };
            Agent = new Agent(Store, new Scheduler());
        }

        public string Folder { get; }

        public CentralDataStore Store { get; }

        public Agent Agent { get; }

        /// <summary>
        /// The folder that the script file constants are relative to
        /// </summary>
        public string ScriptFolder => Path.Combine(Folder, "ProgramData", "PolicyManager");

        public PolicyManager Start()
        {
            var policyManager = new PolicyManager(Agent);
            policyManager.OnStartPlugin();
            return policyManager;
        }

        public void SetCatalog(bool withCatalog)
        {
            // Passing null removes the variable, which is how tests simulate a missing catalog.
            Environment.SetEnvironmentVariable(AutoUpdate.CatalogVariable, withCatalog ? Catalog : null);
        }

        /// <summary>
        /// Writes a file of the script folder, creating its folder
        /// </summary>
        public string WriteScriptFile(string relativePath, string text)
        {
            var path = Path.Combine(ScriptFolder, relativePath);
            // Creates any missing parent folders, so relativePath may include subfolders. An
            // existing file is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            // Restores the previous directory before deleting, since the folder being deleted is
            // still the current directory.
            Environment.CurrentDirectory = previousDirectory;
            Directory.Delete(Folder, true);
        }
    }
}
