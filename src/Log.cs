/*
 * Static logging entry points that pass each message and optional exception to
 * Bootstrapper.Logger. Because the logger is read again on every call, any logger assigned later
 * is used, and callers don't need to hold a logger of their own.
 */
using System;
using Microsoft.Extensions.Logging;
using WelbeBex.ImageLoader;

namespace WelbeBex.Xplat
{
internal static class Log
{
    // Trace messages are those that usually aren't interesting, but they might be useful.
    public static void Trace(object message, Exception? exception = null) => Bootstrapper.Logger.Trace(message, exception);
    public static void Debug(object message, Exception? exception = null) => Bootstrapper.Logger.Debug(message, exception);
    public static void Info(object message, Exception? exception = null) => Bootstrapper.Logger.Info(message, exception);
    public static void Warning(object message, Exception? exception = null) => Bootstrapper.Logger.Warning(message, exception);
    public static void Error(object message, Exception? exception = null) => Bootstrapper.Logger.Error(message, exception);
}
}
