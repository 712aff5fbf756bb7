using Torritix.SupportAssist.Client.AgentContracts;
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Interface to manage wrapper created for script interaction
    /// </summary>
    public interface IScriptWrapper
    {
        /// <summary>
        /// Load, compile and execute scripts
        /// </summary>
        void LoadAndCompileScripts(EProjectType eProjectType, EProjectType subClientType);        

        /// <summary>
        /// checks the term extension
        /// </summary>
        /// <param name="termExtension">Term extension</param>
        /// <param name="deviceDetails">Device details</param>
        /// <param name="ServiceTagRegularExpression">Service tag regular expression</param>
        /// <returns>true or false</returns>
        bool ProcessTermExtension(double termExtension, DeviceDetails deviceDetails, string ServiceTagRegularExpression);       
    }

}
