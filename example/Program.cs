/*
 * Chooses the host-info implementation through the runtime's OS checks, falling back to
 * GenericHostInfo on any other OS, and prints its values before sending one request. The request's
 * result carries the status, any error and the body decoded as a string together.
 */
using System;
using WelbeBex.Xplat;
using WelbeBex.Xplat.Generic;
using WelbeBex.Xplat.HTTP;
using WelbeBex.Xplat.Linux;
using WelbeBex.Xplat.macOS;
using WelbeBex.Xplat.Windows;

// Prints this host's info and the app's user agent, then GETs the URL given as the argument.
if (args.Length == 0) {
	Console.WriteLine ("Usage: dotnet run --project example -- <url>");
	// Exit code 1 marks the missing argument; a request that completes exits 0 even when it
	// reported an error.
	return 1;
}

IHostInfo host = OperatingSystem.IsLinux () ? new LinuxHostInfo ()
	: OperatingSystem.IsWindows () ? new WindowsHostInfo ()
	: OperatingSystem.IsMacOS () ? new macOSHostInfo ()
	: new GenericHostInfo ();
Console.WriteLine ($"OS: {host.OperatingSystem} {host.OperatingSystemVersion}");
Console.WriteLine ($"Device: {host.DeviceDescription} ({host.DeviceIdentifier})");
Console.WriteLine ($"Screen: {host.ScreenWidthPixels}x{host.ScreenHeightPixels} px, density {host.ScreenDensity}");
Console.WriteLine ($"User agent: {new GenericAppInfo ().UserAgent}");

var result = await new HTTPRequest (HTTPMethod.GET, args [0]).ExecuteAsync<string> ();
Console.WriteLine ($"Status: {result.Response.StatusCode}");
if (result.Error != null)
	Console.WriteLine ($"Error: {result.Error.Message}");
Console.WriteLine (result.Body);
return 0;
