using System.Runtime.InteropServices;

// The application id with which the body-worn camera web server binds its HTTPS certificate to its port
// (AxisBodyCamConnector/WebServer.GetApplicationId).
[assembly: Guid("6f1c2b9e-4d7a-4b8e-9a3e-2c5d8f0b7a41")]
