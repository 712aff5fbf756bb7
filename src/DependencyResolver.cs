/*
 * Builds the plugin's service provider once, on first access, by registering each interface with
 * its implementation in a shared service collection. Later reads return the same provider.
 * Constructor-injected types such as ConfigurationFileManager get their IDataAccess and
 * IEncryptionDecryption from it.
 */
using System;
using System.Runtime.Versioning;
using Torritix.SupportAssist.Client.AutoUpdateUtilities;
using Torritix.SupportAssist.Client.SecurityHelper;
using Torritix.SupportAssist.Client.ServiceRegistry;
using Torritix.SupportAssist.Client.Utilities;
using Torritix.SupportAssist.Client.Utilities.Contracts;
using Microsoft.Extensions.DependencyInjection;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Class to resolve the interface to the implementation class
    /// </summary>
    [SupportedOSPlatform("windows")]
    public static class DependencyResolver
    {
        //set for maintain the dependency register list
        private static ServiceCollection ServiceRegistryCollections { get; set; } = new ServiceCollection();

        private static readonly object _syncObject = new object();
        private static IServiceProvider _serviceProvider;
        /// <summary>
        /// Gets provider instance
        /// </summary>
        public static IServiceProvider ServiceProvider
        {
            get
            {
                // The lock makes concurrent first reads wait, so registrations are added and the
                // provider is built just once; after that, the early return skips the
                // registrations.
                lock (_syncObject)
                {
                    if (_serviceProvider != null)
                    {
                        return _serviceProvider;
                    }

                    // Singletons get one instance for the life of the provider.
                    ServiceRegistryCollections.AddSingleton<IPluginResolver, PluginResolver>();
                    ServiceRegistryCollections.AddSingleton<IEncryptionDecryption, EncryptionDecryption>();
                    ServiceRegistryCollections.AddSingleton<IDllImports, DllImports>();
                    ServiceRegistryCollections.AddSingleton<IServiceWindowLauncher, ServiceWindowLauncher>();
                    // Transient types get a new instance on every resolve, including DataAccess,
                    // whose constructor resets its static unit of work each time.
                    ServiceRegistryCollections.AddTransient<IScriptWrapper, ScriptWrapper>();
                    ServiceRegistryCollections.AddTransient<IDiagnosticsScriptMapper, DiagnosticsScriptMapper>();
                    ServiceRegistryCollections.AddTransient<IDataAccess, DataAccess>();
                    ServiceRegistryCollections.AddTransient<IConfigurationFileManager, ConfigurationFileManager>();
                    ServiceRegistryCollections.AddTransient<IAutoUpdate, AutoUpdate>();
                    ServiceRegistryCollections.AddTransient<IRegistryUtility, RegistryUtility>();
                    ServiceRegistryCollections.AddTransient<ICertificateUtility, CertificateUtility>();

                    return _serviceProvider = ServiceRegistryCollections.BuildServiceProvider();
                }
            }
        }
    }

}
