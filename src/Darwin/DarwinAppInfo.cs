using System;
using System.Runtime.InteropServices;

namespace WelbeBex.Xplat.Darwin
{
/// <summary>
/// App info of the Apple hosts, read from the main bundle's Info.plist through CoreFoundation.
/// A value that the bundle lacks is null.
/// </summary>
public abstract class DarwinAppInfo : IAppInfo
{
	// Reference to the framework
	const string CoreFoundationFramework = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
	const uint kCFStringEncodingUTF8 = 0x08000100;

	#region DllImports
	// CoreFoundation, from: /System/Library/Frameworks/CoreFoundation.framework/CoreFoundation

	[DllImport(CoreFoundationFramework)]
	extern static IntPtr CFBundleGetMainBundle();

	[DllImport(CoreFoundationFramework)]
	extern static IntPtr CFBundleGetValueForInfoDictionaryKey(IntPtr bundle, IntPtr key);

	[DllImport(CoreFoundationFramework)]
	extern static IntPtr CFStringCreateWithCString(IntPtr allocator, [MarshalAs(UnmanagedType.LPUTF8Str)] string cString, uint encoding);

	[DllImport(CoreFoundationFramework)]
	extern static nint CFStringGetLength(IntPtr theString);

	[DllImport(CoreFoundationFramework, CharSet = CharSet.Unicode)]
	extern static void CFStringGetCharacters(IntPtr theString, CFRange range, [Out] char[] buffer);

	[DllImport(CoreFoundationFramework)]
	extern static void CFRelease(IntPtr cf);
	#endregion

	[StructLayout(LayoutKind.Sequential)]
	struct CFRange
	{
		public nint Location;
		public nint Length;
	}

	public string Name => GetInfoString("CFBundleName");

	public string DisplayName => GetInfoString("CFBundleDisplayName") ?? Name;

	public Version Version => Version.TryParse(GetInfoString("CFBundleShortVersionString"), out var version) ? version : null;

	public string UserAgent => this.DefaultUserAgent();

	static string GetInfoString(string key)
	{
		IntPtr cfKey = CFStringCreateWithCString(IntPtr.Zero, key, kCFStringEncodingUTF8);
		// The value belongs to the bundle and is not released here.
		IntPtr value = CFBundleGetValueForInfoDictionaryKey(CFBundleGetMainBundle(), cfKey);
		CFRelease(cfKey);
		if (value == IntPtr.Zero)
			return null;

		var length = CFStringGetLength(value);
		var characters = new char[length];
		CFStringGetCharacters(value, new CFRange { Location = 0, Length = length }, characters);
		return new string(characters);
	}
}
}
