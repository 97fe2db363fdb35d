/*
 * Disposable logging contract with plain, error, exception and debug entries. Caller attributes
 * let the compiler fill in the calling file path and member name, so callers usually pass only the
 * message.
 */
using System;
using System.Runtime.CompilerServices;
using VideoOS.Platform;

namespace Common.Logging
{
    public interface ILogger : IDisposable
    {
        void Log(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null);

        void LogError(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null);

        void LogException(Exception exception, string message = null, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null);

        void LogDebug(string message, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null);
    }
}
