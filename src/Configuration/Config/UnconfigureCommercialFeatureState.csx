// Feature states of a commercial install before enrolment. SystemOptimization and PremiumSupport
// are not defined, so such an install answers false for them.
Func<string, FeatureStateDataSet, IEnumerable<object>, object> HardwareScan = (context, dataSet, arguments) => true;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> DriverUpdates = (context, dataSet, arguments) => dataSet.isAdmin;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> FleetReporting = (context, dataSet, arguments) =>
    dataSet.ProjectType == EProjectType.Commercial;
