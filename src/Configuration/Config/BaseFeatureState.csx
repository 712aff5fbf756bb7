// Base feature state script, compiled first for every install; the install's own script is
// appended after it. Each entry is a Func<string, FeatureStateDataSet, IEnumerable<object>, object>
// named exactly as the enum member it answers, called with the launch context, the data set and
// the caller's arguments.

// Service tags accepted by the renewal control logic for a device with no known dates.
Func<string, FeatureStateDataSet, IEnumerable<object>, object> loadconfiguration = (context, dataSet, arguments) => "^[0-9A-Z]{7}$";

// Card database check; the arguments are the version, the download URL and the file hash.
Func<string, FeatureStateDataSet, IEnumerable<object>, object> validatecard = (context, dataSet, arguments) =>
{
    var values = (arguments ?? Enumerable.Empty<object>()).Select(argument => Convert.ToString(argument)).ToArray();
    int version = values.Length > 0 ? int.Parse(values[0]) : 0;
    return new HashDBDetails
    {
        Version = version,
        DownloadPathURL = values.Length > 1 ? values[1] : null,
        DownloadFilehash = values.Length > 2 ? values[2] : null,
        IsUpdateAvailable = version > (dataSet.HashDBStore?.Version ?? 0)
    };
};

// Term extension of each renewal period flow, in years.
Func<string, FeatureStateDataSet, IEnumerable<object>, object> OptimizeRenewalPeriod = (context, dataSet, arguments) => 1.0;
Func<string, FeatureStateDataSet, IEnumerable<object>, object> NonOptimizeRenewalPeriod = (context, dataSet, arguments) => 3.0;
