/*
 * Checks host and app information, Shell and logging on the machine running the tests. The Linux
 * case reads lsb_release and /etc/machine-id, so it needs both. The logging test sets the static
 * Bootstrapper.Logger and restores null afterwards, so later tests log nowhere.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Microsoft.Extensions.Logging;
using WelbeBex.ImageLoader;
using WelbeBex.Xplat.Generic;
using WelbeBex.Xplat.HTTP;
using WelbeBex.Xplat.Linux;
using WelbeBex.Xplat.Windows;
using Xunit;

namespace WelbeBex.Xplat.Tests;

public class HostAndAppTests
{
	/// <summary>
	/// Records each level and formatted message; Entries is locked both when written and when read,
	/// as the request may log from another thread.
	/// </summary>
	class CapturingLogger : ILogger
	{
		public readonly List<(LogLevel Level, string Message)> Entries = new();

		public IDisposable BeginScope<TState>(TState state) => null;

		public bool IsEnabled(LogLevel logLevel) => true;

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
		{
			lock (Entries)
				Entries.Add((logLevel, formatter(state, exception)));
		}
	}

	[Fact]
	public void LinuxHostInfo_GivesThisMachinesValues()
	{
		var lsbRelease = Process.Start(new ProcessStartInfo("lsb_release", "-d") { RedirectStandardOutput = true });
		// lsb_release -d prints a "Description:" label before the distribution's name; the label
		// is stripped here to match OperatingSystemVersion.
		var description = lsbRelease.StandardOutput.ReadToEnd().Replace("Description:", "").Trim();

		var host = new LinuxHostInfo();
		Assert.Equal(HostOS.Linux, host.OperatingSystem);
		Assert.Equal(description, host.OperatingSystemVersion);
		Assert.Equal(File.ReadAllText("/etc/machine-id").Trim(), host.DeviceIdentifier);
	}

	[Fact]
	public void Shell_GivesNullForAMissingProgramAndOneThatOutlivesItsTimeout()
	{
		// A missing program fails to start, and Shell turns that into null.
		Assert.Null(Shell.Execute("no-such-program-here", ""));

		var watch = Stopwatch.StartNew();
		Assert.Null(Shell.Execute("sleep", "5", TimeSpan.FromSeconds(1)));
		// Finishing under 4 s shows that the 5 s sleep was killed at the 1 s timeout and not
		// awaited.
		Assert.True(watch.Elapsed < TimeSpan.FromSeconds(4));
	}

	[Fact]
	public void GenericAppInfo_UserAgentIsEntryAssemblyNameAndVersion()
	{
		var entry = Assembly.GetEntryAssembly().GetName();
		Assert.Equal($"{entry.Name}/{entry.Version}", new GenericAppInfo().UserAgent);
	}

	[Fact]
	public async Task Log_WarningReachesTheCallersLogger()
	{
		var logger = new CapturingLogger();
		// An unknown charset is expected to still give the body and to log a warning that names
		// that charset.
		using var server = new TestServer(request => (200, "text/plain; charset=x-no-such-charset", Encoding.UTF8.GetBytes("body")));
		Bootstrapper.Logger = logger;
		try {
			var result = await new HTTPRequest(HTTPMethod.GET, server.Url).ExecuteAsync<string>();
			Assert.Equal("body", result.Body);
		}
		finally {
			Bootstrapper.Logger = null;
		}
		lock (logger.Entries)
			Assert.Contains(logger.Entries, entry => entry.Level == LogLevel.Warning && entry.Message.Contains("x-no-such-charset"));
	}

	[Fact]
	public void WindowsSettingsStore_RefusesEveryCall()
	{
		ISettingsStore store = new WindowsSettingsStore();
		Assert.Throws<PlatformNotSupportedException>(() => store.GetString("key"));
		Assert.Throws<PlatformNotSupportedException>(() => store.SetInt("key", 1));
	}
}
