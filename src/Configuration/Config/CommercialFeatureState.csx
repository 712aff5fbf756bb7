// Feature states of a commercial install whose enrolment is done.
Func<string, FeatureStateDataSet, IEnumerable<object>, object> HardwareScan = (context, dataSet, arguments) => true;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> DriverUpdates = (context, dataSet, arguments) => dataSet.isAdmin;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> SystemOptimization = (context, dataSet, arguments) =>
    dataSet.WarrantyDetails?.Status == EWarrantyStatus.Active;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> PremiumSupport = (context, dataSet, arguments) => dataSet.isDss;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> FleetReporting = (context, dataSet, arguments) =>
    dataSet.ProjectType == EProjectType.Commercial;
