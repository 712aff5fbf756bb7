/*
 * Builds one C# script from a base feature-state file plus at most one variant chosen by project
 * type and sub-client type, then compiles and runs it with Roslyn scripting. The run is blocked on
 * synchronously, and the resulting script state is stored in Utilities.FeatureScriptState for
 * other code to read. File paths come from Utilities.scriptFileDetails under the ClientPlugins
 * folder of Utilities.ProgramDataDir, so ProgramDataDir must be set before LoadAndCompileScripts
 * is called. A missing file or a script that fails to compile throws out of the method.
 * Separately, it decides from a device's first boot date, manufacturing date or service tag
 * whether an operation should go ahead.
 */
using Torritix.SupportAssist.Client.DomainModel;
using System;
using System.Runtime.Versioning;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using System.Reflection;
using System.Text;
using Microsoft.CodeAnalysis.CSharp.Scripting.Hosting;
using Microsoft.CSharp;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Collections.Immutable;
using System.Text.RegularExpressions;
using SupportAssistLogger = Torritix.SupportAssist.Client.Logger;
using System.Linq.Expressions;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// wrapper implemented to load, compile and execute script
    /// </summary>
    [SupportedOSPlatform("windows")]    
    internal class ScriptWrapper : IScriptWrapper
    {
        /// <summary>
        /// Load, compile and execute scripts
        /// </summary>
        public void LoadAndCompileScripts(EProjectType eProjectType,EProjectType subClientType)
        {
            // The imports let script code use these namespaces without qualifying names. The
            // references are the assemblies the script compiles against: the core libraries, LINQ,
            // the domain model assembly that holds WarrantyDetails, and the Microsoft.CSharp
            // binder assemblies that `dynamic` needs.
            var scriptOptions = ScriptOptions.Default
                .WithImports("System", "System.Linq", "System.Collections.Generic", "Torritix.SupportAssist.Client.DomainModel", "System.Text.RegularExpressions")
                .AddReferences(typeof(object).Assembly
                , typeof(Enumerable).Assembly
                , typeof(WarrantyDetails).Assembly
                , typeof(object).GetTypeInfo().Assembly
                , typeof(Microsoft.CSharp.RuntimeBinder.RuntimeBinderException).GetTypeInfo().Assembly
                , typeof(System.Runtime.CompilerServices.DynamicAttribute).GetTypeInfo().Assembly
                , typeof(ExpressionType).GetTypeInfo().Assembly
                , Assembly.Load(new AssemblyName("mscorlib"))
                , Assembly.Load(new AssemblyName("System.Runtime"))
                );
            // The script text is always the base file first, followed by at most one variant file.
            StringBuilder fileData = new StringBuilder();
            //Read the FeatureState file and put into builder
            string baseFeatureState = File.ReadAllText(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ClientPlugins, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.BaseFeatureState]));            
            fileData.Append(baseFeatureState);
            //if the system is consumer
            if (eProjectType == EProjectType.Consumer)
            {
                // For a Consumer project, subClientType is not checked.
                string consFeatureState = File.ReadAllText(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ClientPlugins, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.ConsumerFeatureState]));
                fileData.AppendLine(consFeatureState);
            }
            //if the system is commercial and enrolment is done
            else if (eProjectType == EProjectType.Commercial && subClientType == EProjectType.Commercial)
            {
                // For a Commercial project, subClientType picks the variant. Commercial gives the
                // commercial script, Consumer gives the unconfigured one, and any other sub-type
                // falls through to the error branch.
                string commFeatureState = File.ReadAllText(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ClientPlugins, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.CommercialFeatureState]));
                fileData.AppendLine(commFeatureState);
            }
            //if the system is commercial and enrolment is not done
            else if (eProjectType == EProjectType.Commercial && subClientType == EProjectType.Consumer)
            {
                string unconfiguredFeatureState = File.ReadAllText(Path.Combine(FolderPath.GetFolderPath(EFeaurePath.ClientPlugins, Utilities.ProgramDataDir), Utilities.scriptFileDetails[EScriptFile.UnconfigureCommercialFeatureState]));
                fileData.AppendLine(unconfiguredFeatureState);
            }
            else
            {
                // Execution still continues after this, so the script runs with only the base
                // file.
                Logger.Error("Invalid Project Type");
            }
            //Run the script
            Utilities.FeatureScriptState = CSharpScript.RunAsync(fileData.ToString(), scriptOptions).ConfigureAwait(false).GetAwaiter().GetResult();
        }        


        /// <summary>
        /// checks the term extension
        /// </summary>
        /// <param name="termExtension"></param>
        /// <param name="deviceDetails"></param>
        /// <param name="ServiceTagRegularExpression"></param>
        /// <returns></returns>
        public bool ProcessTermExtension(double termExtension, DeviceDetails deviceDetails, string ServiceTagRegularExpression)
        {
            // DateTime.MinValue marks a date as unset. The first boot date takes priority, and the
            // manufacturing date is used only when no first boot date is set.
            if (deviceDetails.FirstBootDate != DateTime.MinValue)
            {
                // The limit below treats each unit of termExtension as 12 months of 30 days. For
                // example, termExtension 1 gives 360 days, so a device that first booted 400 days
                // ago returns false.
                double numberOfDays = (DateTime.Now - deviceDetails.FirstBootDate).TotalDays;
                //return false(No file upload) if first boot date is beyond configurable term extension.
                if (numberOfDays > (termExtension * 12 * 30))
                {
                    Logger.Info("Operation not being done as First boot date is beyond configured date");
                    return false;
                }
                return true;
            }
            else if (deviceDetails.ManufacturingDate != DateTime.MinValue)
            {
                double numberOfDays = (DateTime.Now - deviceDetails.ManufacturingDate).TotalDays;
                //return false(No file upload) if no first boot date and manufacturing date is beyond configurable term extension.
                if (numberOfDays > (termExtension * 12 * 30))
                {
                    Logger.Info("Operation not being done as Manufacture date is beyond configured date");
                    return false;
                }
                return true;
            }
            else
            {
                // When neither date is set, the service tag pattern alone decides the result.
                return ShouldUploadLogFileForAnonymousUser(deviceDetails.ServiceTag, ServiceTagRegularExpression);
            }
        }

        private static bool ShouldUploadLogFileForAnonymousUser(string serviceTag, string ServiceTagRegularExpression)
        {
            // A null or empty pattern means no match, so the result is false.
            if (!string.IsNullOrEmpty(ServiceTagRegularExpression))
            {
                // The two-second timeout bounds matching time. A pattern that runs longer throws
                // RegexMatchTimeoutException to the caller, and a null service tag makes IsMatch
                // throw ArgumentNullException.
                Regex rg = new Regex(ServiceTagRegularExpression, RegexOptions.None, TimeSpan.FromSeconds(2));
                return rg.IsMatch(serviceTag);
            }
            else
            { 
                return false; 
            }
        }

        /// <summary>
        /// Logger instance to log details
        /// </summary>
        private static readonly SupportAssistLogger.ILogger Logger = SupportAssistLogger.LogManager.GetLogger(typeof(ScriptWrapper));
    }
}
