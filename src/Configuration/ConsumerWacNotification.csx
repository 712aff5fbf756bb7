// Default WAC notification of consumer devices.
var notification = new { Title = "Welcome", Message = "Your device is ready to use." };
