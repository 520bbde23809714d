/*
 * Logging contract for information and error messages, each optionally tagged with an integer id
 * such as InitMacroId returns.
 */
using System;

namespace Jalririo.ApplicationServer.WebServices
{
    public interface ILogger
    {
        void LogInformation(string msg);
        void LogInformation(string msg, int macroId);

        void LogError(Exception ex, string msg = null);
        void LogError(Exception ex, int macroId, string msg = null);

        int InitMacroId(string macroName);
    }
}
