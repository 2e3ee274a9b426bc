/*
 * Shorthand logging methods on ILogger. Each one turns the message object into text, adds an
 * optional scope tag in front, and passes the text and the optional exception to the matching
 * Microsoft.Extensions.Logging level. A null logger makes the call do nothing.
 */
using System;
using Microsoft.Extensions.Logging;

namespace WelbeBex.Xplat
{
internal static class ILoggerExtensions
{
	public static void Trace(this ILogger logger, object message, Exception? exception = null, string? scope = null)
	{
		logger?.LogTrace(exception, EnsureMessage(message, scope));
	}

	public static void Debug(this ILogger logger, object message, Exception? exception = null, string? scope = null)
	{
		logger?.LogDebug(exception, EnsureMessage(message, scope));
	}

	public static void Info(this ILogger logger, object message, Exception? exception = null, string? scope = null)
	{
		logger?.LogInformation(exception, EnsureMessage(message, scope));
	}

	public static void Warning(this ILogger logger, object message, Exception? exception = null, string? scope = null)
	{
		logger?.LogWarning(exception, EnsureMessage(message, scope));
	}

	public static void Error(this ILogger logger, object message, Exception? exception = null, string? scope = null)
	{
		logger?.LogError(exception, EnsureMessage(message, scope));
	}

	private static string EnsureMessage(object message, string? scope)
	{
		// For example, scope "Net" with message 42 gives "[Net] 42". A null, empty or whitespace
		// scope adds no prefix, and a null message becomes "(no message)".
		var scopeString = (string.IsNullOrWhiteSpace(scope) ? "" : $"[{scope}] ");
		return scopeString + (message?.ToString() ?? "(no message)");
	}
}
}
