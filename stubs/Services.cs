// Stand-ins for the product's service registry (Torritix.SupportAssist.Client.ServiceRegistry),
// auto-update (Torritix.SupportAssist.Client.AutoUpdateUtilities) and policy schema
// (Torritix.SupportAssist.Client.XmlSchemaDefinition.Generated) assemblies. The configuration
// catalog server can't be had: AutoUpdate takes the package from the local folder that the
// environment variable CONFIGURATION_CATALOG names.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Torritix.Client.Framework.Interfaces;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Logger;

namespace Torritix.SupportAssist.Client.ServiceRegistry
{
    /// <summary>
    /// Finds the agent's internal plug-ins
    /// </summary>
    public interface IPluginResolver
    {
        object GetInternalPlugin(IAgent agent, Type type);
    }

    /// <summary>
    /// Gives the agent's internal plug-in of a type
    /// </summary>
    public class PluginResolver : IPluginResolver
    {
        public object GetInternalPlugin(IAgent agent, Type type)
        {
            return agent?.InternalPlugins.FirstOrDefault(type.IsInstanceOfType);
        }
    }
}

namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    /// <summary>
    /// Downloads configuration packages
    /// </summary>
    public interface IAutoUpdate
    {
        bool DownloadConfigurationFiles(string filePath, ProxyDetails proxy, EProjectType subClientType);
    }

    /// <summary>
    /// Copies the catalog folder's files, subfolders kept, into the folder of filePath.
    /// </summary>
    public class AutoUpdate : IAutoUpdate
    {
        /// <summary>
        /// Environment variable naming the local catalog folder
        /// </summary>
        public const string CatalogVariable = "CONFIGURATION_CATALOG";

        private static readonly ILogger Logger = LogManager.GetLogger(typeof(AutoUpdate));

        public bool DownloadConfigurationFiles(string filePath, ProxyDetails proxy, EProjectType subClientType)
        {
            string catalog = Environment.GetEnvironmentVariable(CatalogVariable);
            if (string.IsNullOrEmpty(catalog) || !Directory.Exists(catalog))
            {
                Logger.Error($"No configuration catalog: set {CatalogVariable} to the package folder ('{catalog}')");
                return false;
            }
            string targetFolder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            foreach (var file in Directory.GetFiles(catalog, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(targetFolder, Path.GetRelativePath(catalog, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            Logger.Info($"Configuration package for {subClientType} copied from {catalog}");
            return true;
        }
    }
}

namespace Torritix.SupportAssist.Client.XmlSchemaDefinition.Generated
{
    /// <summary>
    /// The policies document
    /// </summary>
    [XmlRoot("Policies")]
    public class Policies
    {
        [XmlAttribute]
        public string Version { get; set; }
    }
}
