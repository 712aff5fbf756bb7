/*
 * Loads the diagnostic script map file from the policy manager folder into a shared static. From a
 * given map, it then picks a diagnostic file name for a scan type and project type.
 * GetMappedScript works on whatever DiagnosticScript it is handed, so the map must come from the
 * loaded state or from the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using Torritix.SupportAssist.Client.DomainModel;
using Torritix.SupportAssist.Client.Utilities;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Diagnostic script mapper class
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal class DiagnosticsScriptMapper : IDiagnosticsScriptMapper
    {
        /// <summary>
        /// Loading the diagnostics script
        /// </summary>
        void IDiagnosticsScriptMapper.LoadDiagnosticsScript()
        {
            // The file is read only while the shared state is null, so later calls reuse the first
            // parsed map even if the file changes.
            if (Utilities.DiagnosticScriptState == null)
            {
                using (StreamReader reader = new StreamReader(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.PolicyManager, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.DiagnosticScriptMap])))
                {
                    var jsonText = reader.ReadToEnd();
                    var option = JsonSerializerOptionsUtility.JsonSerializeCommasOptions();
                    Utilities.DiagnosticScriptState = System.Text.Json.JsonSerializer.Deserialize<DiagnosticScript>(jsonText, option);
                }
            }
        }

        /// <summary>
        /// Get diagnostics script based on projecttype,scantype
        /// </summary>
        /// <param name="diagnosticScript"></param>
        /// <param name="scantype"></param>
        /// <param name="projectType"></param>
        /// <returns></returns>
        string IDiagnosticsScriptMapper.GetMappedScript(DiagnosticScript diagnosticScript, string scantype, EProjectType projectType)
        {
            // The first pass matches scantype against the Script list exactly, ignoring case, and
            // projectType as a substring of any ProjectType entry. For example, Script ["quick"]
            // with ProjectType ["Alpha,Beta"] matches scantype "QUICK" for a project type named
            // Beta.
            string mappedScript = diagnosticScript.ScriptMapping.FirstOrDefault(x => x.Script.Any(script => script.Equals(scantype, StringComparison.InvariantCultureIgnoreCase)) && x.ProjectType.Any(p => p.Contains(projectType.ToString(), StringComparison.InvariantCultureIgnoreCase)))?.DiagFileName;
            if (string.IsNullOrWhiteSpace(mappedScript))
            {
                // The fallback compares scantype with the single DiagScript value instead; if
                // neither pass matches, the result is null.
                mappedScript = diagnosticScript.ScriptMapping.FirstOrDefault(x => x.DiagScript.Equals(scantype, StringComparison.InvariantCultureIgnoreCase) && x.ProjectType.Any(p => p.Contains(projectType.ToString(), StringComparison.InvariantCultureIgnoreCase)))?.DiagFileName;
            }

            return mappedScript;
        }
    }
}
