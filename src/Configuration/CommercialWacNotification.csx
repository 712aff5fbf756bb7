// Default WAC notification of commercial devices.
var notification = new { Title = "Welcome", Message = "Your device is managed by your organization." };
