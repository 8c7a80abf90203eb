using System.Reflection;

// The product whose updates this server distributes (an Oem ProductName of SolneDor.UpdateServer).
[assembly: AssemblyProduct("SolneDor Cayuga R")]
