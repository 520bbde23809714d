/*
 * Routes IdentityServer log calls to the service provider's logger. Errors go to Error, other
 * levels go to Info, and an attached exception is logged separately. A failure while logging is
 * itself logged and returns false.
 */
using System;
using IdentityServer3.Core.Logging;
using Norvedex.WebServiceFactory.Extensions.Core;
namespace Norvedex.UAS.Extensions.Core.Logging
{
    public class NorvedexLogger : ILog
    {

        private readonly Norvedex.WebServiceFactory.Interfaces.IServiceProvider _serviceProvider;
        public NorvedexLogger(Norvedex.WebServiceFactory.Interfaces.IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }


        public bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null,
            params object[] formatParameters)
        {
            try
            {
                var type = System.Reflection.Assembly.GetExecutingAssembly().GetType();
                if (logLevel == LogLevel.Error)
                {
                    if (messageFunc != null)
                    {
                        // Placeholders are filled from formatParameters, so "Client {0} rejected"
                        // with [42] becomes "Client 42 rejected"; with no parameters the text is
                        // used as is.
                        var message = formatParameters.Length > 0
                            ? string.Format(messageFunc(), formatParameters)
                            : messageFunc();
                        // An empty error message is skipped, but the exception below is still
                        // logged.
                        if (!string.IsNullOrEmpty(message))
                        {
                            _serviceProvider.Logger.Error(type, message, "UAS Error");
                        }
                    }
                }
                else
                {
                    // A null message function at a non-error level returns true at once, so an
                    // exception passed with it is not logged.
                    if (messageFunc == null) return true;
                    var info = formatParameters.Length > 0
                            ? string.Format(messageFunc(), formatParameters)
                            : messageFunc();
                    _serviceProvider.Logger.Info(type, info);
                }

              
                if (exception != null)
                {
                    _serviceProvider.Logger.Error(type, exception, "UAS Exception");
                }
                
return true;
            }
            catch (Exception ex)
            {
                // Format errors, such as a placeholder with no matching parameter, end up here.
                _serviceProvider.Logger.Error(GetType(), ex, "UAS Exception");
                return false;
            }
        }
    }
}
