// Inbuilt cards of consumer devices.
var cards = new[] { "HardwareScan", "DriverUpdates" };
