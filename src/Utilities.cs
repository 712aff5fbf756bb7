using Torritix.SupportAssist.Client.DomainModel;
using System.Collections.Immutable;
using System.Collections.Generic;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.CSharp.Scripting.Hosting;

namespace Torritix.SupportAssist.Client.Plugin.Policy
{
    /// <summary>
    /// Utility class
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Feature state data set
        /// </summary>
        public static FeatureStateDataSet FeatureStateDataSet
        {
            // Shared static state with no locking; whoever sets it replaces the value for every
            // caller.
            get;
            set;
        } = null;

        /// <summary>
        /// Feature Script State object
        /// </summary>
        public static ScriptState FeatureScriptState
        {
            // Holds the result of running the feature scripts; stays null until
            // LoadAndCompileScripts finishes, and is replaced each time it runs.
            get;
            set;
        } = null;

        /// <summary>
        /// Diagnostic script state
        /// </summary>
        public static DiagnosticScript DiagnosticScriptState
        {
            // Static and null until assigned, so readers must handle the unloaded case.
            get;
            set;
        } = null;

        /// <summary>
        /// Diagnostic script file name
        /// </summary>
        public const string HWDiagnosticScriptsFileName = @"Config/HWDiagnosticScripts.json";        

        /// <summary>
        /// Base file Script.
        /// </summary>
        public const string BaseFeatureStateScriptFileName = @"Config/BaseFeatureState.csx";

        /// <summary>
        /// Consumer File Script
        /// </summary>
        public const string ConsumerFeatureStateScriptFileName = @"Config/ConsumerFeatureState.csx";

        /// <summary>
        /// Commercial File script
        /// </summary>
        public const string CommercialFeatureStateScriptFileName = @"Config/CommercialFeatureState.csx";

        /// <summary>
        /// Consumer File Script before enrolment
        /// </summary>
        public const string UnconfiguredFeatureStateScriptFileName = @"Config/UnconfigureCommercialFeatureState.csx";

        /// <summary>
        /// Policy file name
        /// </summary>
        public const string PolicyFileName = @"Config/Policy.xml";

        /// <summary>
        /// Wac notification defaault card for consumer devices.
        /// </summary>
        public const string WacNotificationScriptFileNameConsumer = @"Notification/Inbuilt/ConsumerWacNotification.csx";

        /// <summary>
        /// Inbuilt cards for consumer devices
        /// </summary>
        public const string CardScriptFileNameConsumer = @"Notification/Inbuilt/ConsumerCardDetails.csx";

        /// <summary>
        /// Wac notification default card for commercial devices.
        /// </summary>
        public const string WacNotificationScriptFileNameCommercial = @"Notification/Inbuilt/CommercialWacNotification.csx";

        /// <summary>
        /// Inbuilt cards for commercial devices
        /// </summary>
        public const string CardScriptFileNameCommercial = @"Notification/Inbuilt/CommercialCardDetails.csx";

        /// <summary>
        /// Program data directory
        /// </summary>
        public static string ProgramDataDir
        {
            // Must be set before any script path is built, because Path.Combine throws
            // ArgumentNullException on a null part.
            get;
            set;
        } = null;

        /// <summary>
        /// List of all the script types referenced in the script map
        /// </summary>
        public static readonly ImmutableDictionary<EScriptFile, string> scriptFileDetails =
            ImmutableDictionary.Create<EScriptFile, string>()
                .Add(EScriptFile.BaseFeatureState, BaseFeatureStateScriptFileName)                
                .Add(EScriptFile.ConsumerFeatureState, ConsumerFeatureStateScriptFileName)
                .Add(EScriptFile.CommercialFeatureState, CommercialFeatureStateScriptFileName)
                .Add(EScriptFile.UnconfigureCommercialFeatureState, UnconfiguredFeatureStateScriptFileName)
                .Add(EScriptFile.Policy, PolicyFileName)
                .Add(EScriptFile.HWDiagnosticScripts, HWDiagnosticScriptsFileName)
                .Add(EScriptFile.ConsumerWacNotification, WacNotificationScriptFileNameConsumer)
                .Add(EScriptFile.ConsumerCardDetails, CardScriptFileNameConsumer)
                .Add(EScriptFile.CommercialWacNotification, WacNotificationScriptFileNameCommercial)
                .Add(EScriptFile.CommercialCardDetails, CardScriptFileNameCommercial)
                .Add(EScriptFile.AlertPolicy, PolicyFileName)
                .Add(EScriptFile.DiagnosticScriptMap, HWDiagnosticScriptsFileName)
                .Add(EScriptFile.HwDiagnosticMapping, HWDiagnosticScriptsFileName)
                .Add(EScriptFile.Filter, BaseFeatureStateScriptFileName)
                .Add(EScriptFile.CommercialWac, WacNotificationScriptFileNameCommercial)
                .Add(EScriptFile.ConsumerWac, WacNotificationScriptFileNameConsumer)
                .Add(EScriptFile.ConsumerCard, CardScriptFileNameConsumer)
                .Add(EScriptFile.WacNotification, WacNotificationScriptFileNameCommercial)
                .Add(EScriptFile.CardDetails, CardScriptFileNameCommercial);
    }
}
