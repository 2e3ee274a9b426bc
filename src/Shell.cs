using System;
using System.ComponentModel;
using System.Diagnostics;

namespace WelbeBex.Xplat
{
/// <summary>
/// Runs a program directly, without a shell, and returns its standard output. Its error output is
/// read and dropped.
/// </summary>
public static class Shell
{
	/// <summary>
	/// Returns null when the program can't be started, or when it has not ended within the
	/// timeout, after ending it. Without a timeout it waits for the program to end.
	/// </summary>
	public static string Execute(string command, string arguments, TimeSpan? timeout = null)
	{
		var startInfo = new ProcessStartInfo(command, arguments) {
			UseShellExecute = false,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};

		Process process;
		try {
			process = Process.Start(startInfo);
		}
		catch (Win32Exception) {
			return null;
		}

		using (process) {
			var output = process.StandardOutput.ReadToEndAsync();
			process.StandardError.ReadToEndAsync();
			if (timeout.HasValue && !process.WaitForExit(timeout.Value)) {
				process.Kill(true);
				return null;
			}
			process.WaitForExit();
			return output.Result;
		}
	}
}
}
