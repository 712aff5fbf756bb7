using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    ///  Interface to DiagnosticScriptState
    /// </summary>
    public interface IDiagnosticsScriptMapper
    {
        /// <summary>
        /// Load the scripts from DB
        /// </summary>
        internal void LoadDiagnosticsScript();

        /// <summary>
        /// Get the mapped script, if cannot find, return empty
        /// </summary>
        /// <param name="diagnosticScript"></param>
        /// <param name="scantype"></param>
        /// <param name="projectType"></param>
        /// <returns>Mapped script</returns>
        internal string GetMappedScript(DiagnosticScript diagnosticScript, string scantype, EProjectType projectType);
    }
}
