// Inbuilt cards of commercial devices.
var cards = new[] { "HardwareScan", "FleetReporting" };
