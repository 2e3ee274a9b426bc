/*
 * Reports the entry assembly's simple name as both name and display name, its version, and a user
 * agent from DefaultUserAgent.
 */
using System;
using System.Reflection;

namespace WelbeBex.Xplat.Generic;

public class GenericAppInfo : IAppInfo
{
	public string Name => Assembly.GetEntryAssembly ().GetName ().Name;
	
	public string DisplayName => Assembly.GetEntryAssembly ().GetName ().Name;

	public Version Version => Assembly.GetEntryAssembly ().GetName ().Version;

	public string UserAgent => this.DefaultUserAgent ();
}
