// Consumer feature states. FleetReporting is not defined, so a consumer install answers false for it.
var premiumSupportCountries = new[] { "US", "CA", "GB", "DE", "FR", "IN" };

Func<string, FeatureStateDataSet, IEnumerable<object>, object> HardwareScan = (context, dataSet, arguments) => true;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> DriverUpdates = (context, dataSet, arguments) => dataSet.isAdmin;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> SystemOptimization = (context, dataSet, arguments) =>
    dataSet.WarrantyDetails?.Status == EWarrantyStatus.Active;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> PremiumSupport = (context, dataSet, arguments) =>
    dataSet.isDss && premiumSupportCountries.Contains(dataSet.CountryCode) && (dataSet.SaLanguage ?? dataSet.OsLocale ?? "").StartsWith("en");
