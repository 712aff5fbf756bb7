/*
 * Shapes the diagnostic script map JSON: a root with a ScriptMapping array, where each entry lists
 * accepted scan types, an alternative DiagScript name, the returned diagnostic file name and the
 * matching project types.
 */
using System.Text.Json.Serialization;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    public class DiagnosticScript
    {
        [JsonPropertyName("ScriptMapping")]
        public ScriptMapping[] ScriptMapping { get; set; }
    }

    public class ScriptMapping
    {
        [JsonPropertyName("Script")]
        public string[] Script { get; set; }

        [JsonPropertyName("DiagScript")]
        public string DiagScript { get; set; }

        [JsonPropertyName("DiagFileName")]
        public string DiagFileName { get; set; }


        [JsonPropertyName("ProjectType")]
        public string[] ProjectType { get; set; }

    }
}
