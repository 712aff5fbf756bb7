using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Interface for Confuguration file manager
    /// </summary>
    public interface IConfigurationFileManager
    {
        /// <summary>
        /// To validate the File Hash
        /// </summary>
        /// <param name="scriptFile">Script file</param>
        /// <returns>true or false</returns>
        internal bool ValidateFileHash(EScriptFile scriptFile);

        /// <summary>
        /// To save the file hash
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="centralDataStore">centraldatastore</param>
        /// <returns>true or false</returns>
        internal bool SaveHashDetails(string key, ICentralDataStore centralDataStore);
    }
}
