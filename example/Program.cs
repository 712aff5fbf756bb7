// Plays the agent host for the policy manager plug-in: reads the central data store's values from the
// JSON file named on the command line, starts the plug-in, then runs one command a line from
// standard input and prints each result on one line.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Torritix.Client.Framework.Host;
using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Plugin.Policy;

namespace Torritix.SupportAssist.Client.Example
{
    public static class Program
    {
        /// <summary>
        /// The string enum converter makes enums in the store file and in printed settings appear
        /// as names, so the JSON can say "ProjectType": "Commercial" instead of a number.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

        public static int Main(string[] args)
        {
            // The program takes exactly one argument, the store file; any other count prints the
            // usage line and exits with code 2.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example STORE.json");
                return 2;
            }
            // The store is read once. Afterwards the plug-in sees only this in-memory object, and
            // any app setting it saves changes this object but not the file.
            var store = JsonSerializer.Deserialize<CentralDataStore>(File.ReadAllText(args[0]), JsonOptions);
            // The store and the scheduler are passed as the agent's internal plug-ins, which is
            // the only place the plug-in can look them up by type.
            var agent = new Agent(store, new Scheduler());
            IPolicyManager policyManager = new PolicyManager(agent);
            // The plug-in is started before any command line is read.
            policyManager.OnStartPlugin();

            string line;
            // Only the stop command calls OnStopPlugin. If input simply ends, ReadLine gives null
            // and the loop exits without stopping the plug-in.
            while ((line = Console.ReadLine()) != null)
            {
                // Runs of spaces are collapsed, so "  feature   HardwareScan" gives two words. A
                // blank line gives none and is skipped.
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "stop")
                {
                    policyManager.OnStopPlugin();
                    break;
                }
                try
                {
                    Console.WriteLine(Run(policyManager, agent, words[0], words.Skip(1).ToArray()));
                }
                catch (Exception ex) when (ex is ArgumentException || ex is IndexOutOfRangeException)
                {
                    // Only a bad enum name (ArgumentException from Enum.Parse) or a missing
                    // argument (IndexOutOfRangeException from words[0]) is reported here. An
                    // exception that comes out of Result is wrapped in an AggregateException, so
                    // it escapes this handler and ends the program.
                    Console.WriteLine($"error: {ex.Message}");
                }
            }
            return 0;
        }

        /// <summary>
        /// Maps each command to one policy manager call, blocks on Result, and turns the answer
        /// into one output line.
        /// </summary>
        private static string Run(IPolicyManager policyManager, Agent agent, string command, string[] words)
        {
            switch (command)
            {
                case "info":
                    var info = policyManager.GetAgentPluginInfo();
                    return $"{info.PluginName} {info.PluginVersion}";
                case "feature":
                    // Enum names are case-sensitive. For example, "feature HardwareScan" asks in
                    // the default UI context and prints True or False.
                    return policyManager.GetFeatureStateAsync(Enum.Parse<EFeatureName>(words[0])).Result.ToString();
                case "features":
                    // Each word becomes a request with only FeatureName set. "features
                    // HardwareScan DriverUpdates" prints something like "HardwareScan=True
                    // DriverUpdates=False".
                    var features = words.Select(word => new SupportAssistFeatures { FeatureName = Enum.Parse<EFeatureName>(word) }).ToList();
                    return string.Join(" ", policyManager.GetFeatureStateAsync(features).Result.Select(feature => $"{feature.FeatureName}={feature.State}"));
                case "setting":
                    // Words after the key are passed to the plug-in as string arguments.
                    var setting = policyManager.GetFeatureSettingsAsync(Enum.Parse<EFeatureSettingKeys>(words[0]), ELaunchContext.UI, words.Skip(1).ToArray()).Result;
                    // A string is printed as it is and null prints as an empty line. Any other
                    // value is written as JSON using its runtime type.
                    return setting is string || setting == null ? $"{setting}" : JsonSerializer.Serialize(setting, setting.GetType(), JsonOptions);
                case "control":
                    return policyManager.CheckControlLogicAsync(Enum.Parse<ERenewablePeriodFlow>(words[0])).Result.ToString();
                case "hwdiag":
                    // A null script name prints as "(none)".
                    return policyManager.GetHwDiagnosticScriptsAsync(words[0]).Result ?? "(none)";
                case "update":
                    return policyManager.UpdateConfigurationFilesAsync().Result.ToString();
                case "validate":
                    return policyManager.ValidateFileAsync(Enum.Parse<EScriptFile>(words[0])).Result.ToString();
                case "wac-card":
                    var names = policyManager.GetWacAndCardFileNameAsync().Result;
                    return $"{names.wacScript} {names.cardScript}";
                case "clear":
                    return policyManager.ClearFeatureStateDataSetAsync().Result.ToString();
                case "event":
                    // The event is raised on the agent directly, not through the plug-in. The
                    // output counts the registered handlers, and an unregistered name gives 0.
                    return $"{agent.RaiseEvent(words[0])} handler(s) called";
                default:
                    // An unknown command returns a message instead of throwing, so the loop
                    // carries on.
                    return $"unknown command: {command}";
            }
        }
    }
}
