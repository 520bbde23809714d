/*
 * Wraps the in-process NorvedexWebAccessServerClass COM object behind the NorvedexWebAccess
 * interface. Each call first runs Init, which recreates the object if an earlier failure set the
 * field to null. A COMException with the single error code checked below is treated as a lost
 * server. Calls that return data then use Reset to build a fresh object, replay MwasManager's
 * stored settings and retry once. CloseSession and Discard only drop the object, so the next call
 * recreates it. Any other COMException is rethrown.
 */
using System;
using NORVEDEXWebAccessLib;

namespace norvedex.tools.common
{
    /// <summary>
    /// This class proxies the direct calls on NORVEDEXWebAccessLib.NorvedexWebAccessServerClass
    /// </summary>
    public class MwasSecureProxy : NorvedexWebAccess
    {
        // NorvedexWebAccess component
        NorvedexWebAccess _NorvedexWebAccessServerInterop;

        /// <summary>
        /// The object is created eagerly here, so Init only has work to do after an error handler
        /// has cleared the field.
        /// </summary>
        public MwasSecureProxy()
        {
            _NorvedexWebAccessServerInterop = new NorvedexWebAccessServerClass();
        }

        private bool Init()
        {
            if(_NorvedexWebAccessServerInterop == null)
            {
                _NorvedexWebAccessServerInterop = new NorvedexWebAccessServerClass();
            }

            return _NorvedexWebAccessServerInterop != null;
        }

        /// <summary>
        /// Drops the current object, builds a new one through Init and reapplies the configuration;
        /// the result tells whether a new object is available.
        /// </summary>
        private bool Reset()
        {
            bool bRet = false;

            _NorvedexWebAccessServerInterop = null;

            if (Init())
            {
                // Passing null makes MwasManager apply its settings to the instance it holds. When
                // that instance is this proxy, the settings reach the new COM object through
                // SetConfiguration below.
                MwasManager.SetMwaConfiguration(null);

                bRet = true;
            }
            return bRet;
        }

        public string CallService(string Token, string Context, string Data, string User, ref object ResultType)
        {
            String retValue = null;
            if (Init())
            {
                try
                {
                    retValue = _NorvedexWebAccessServerInterop.CallService(Token, Context, Data, User, ref ResultType);
                }
                catch (System.Runtime.InteropServices.COMException cex)
                {
                    // Only this error code starts recovery. If the retried call after Reset fails
                    // again, that exception leaves the method uncaught.
                    if (cex.ErrorCode.Equals(-2147023174))
                    {
                        // If Reset reports no object, the call is not repeated and the default
                        // result is returned.
                        if(Reset())
                        {
                            retValue = _NorvedexWebAccessServerInterop.CallService(Token, Context, Data, User, ref ResultType);
                        }
                    }
                    else
                    {
                        throw cex;
                    }
                }
            }
            return retValue;
        }

        public void CloseSession(string token)
        {
            if (Init())
            {
                try
                {
                    _NorvedexWebAccessServerInterop.CloseSession(token);
                }
                catch (System.Runtime.InteropServices.COMException cex)
                {
                    if (cex.ErrorCode.Equals(-2147023174))
                    {
                        // No retry here: this session close is not repeated, and clearing the
                        // field makes the next call on this proxy start with a new object.
                        _NorvedexWebAccessServerInterop = null;
                    }
                    else
                    {
                        throw cex;
                    }
                }
            }
        }

        public string CloseUpdateSession(string token, string options)
        {
            String strResult = "";
            if (Init())
            {
                try
                {
                    strResult = _NorvedexWebAccessServerInterop.CloseUpdateSession(token, options);
                }
                catch (System.Runtime.InteropServices.COMException cex)
                {
                    if (cex.ErrorCode.Equals(-2147023174))
                    {
                        if(Reset())
                        {
                            strResult = _NorvedexWebAccessServerInterop.CloseUpdateSession(token, options);
                        }
                    }
                    else
                    {
                        throw cex;
                    }
                }
            }
            return strResult;
        }

        public void Discard(int discardScope, string scopeName)
        {
            if (Init())
            {
                try
                {
                    _NorvedexWebAccessServerInterop.Discard(discardScope, scopeName);
                }
                catch (System.Runtime.InteropServices.COMException cex)
                {
                    if (cex.ErrorCode.Equals(-2147023174))
                    {
                        // As in CloseSession, the discard is not repeated; only the object is
                        // dropped.
                        _NorvedexWebAccessServerInterop = null;
                    }
                    else
                    {
                        throw cex;
                    }
                }
            }
        }

        public string FindSession(string person, string environment, out object infos)
        {
            String retValue = null;
            infos = null;
            if (Init())
            {
                try
                {
                    retValue = _NorvedexWebAccessServerInterop.FindSession(person, environment, out infos);
                }
                catch (System.Runtime.InteropServices.COMException cex)
                {
                    if (cex.ErrorCode.Equals(-2147023174))
                    {
                        if(Reset())
                        {
                            retValue = _NorvedexWebAccessServerInterop.FindSession(person, environment, out infos);
                        }
                    }
                    else
                    {
                        throw cex;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// SetConfiguration has no COM error handling, so any failure propagates to the caller,
        /// including a failure during Reset's replay.
        /// </summary>
        public void SetConfiguration(string configuration)
        {
            if (Init())
            {
                _NorvedexWebAccessServerInterop.SetConfiguration(configuration);
            }
        }

        public void SetExecutionMode(int executionMode)
        {
            if (Init())
            {
                _NorvedexWebAccessServerInterop.SetExecutionMode(executionMode);
            }
        }

        public string get_SessionToken(string securityKey, object parameters, out object error)
        {
            String token = null;
            error = null;
            if (Init())
            {
                try
                {
                    // securityKey and the parameter array go straight to the component, while the
                    // HTTP proxy reads the key from configuration and unpacks the array itself.
                    token = _NorvedexWebAccessServerInterop.get_SessionToken(securityKey, parameters, out error);
                }
                catch (System.Runtime.InteropServices.COMException cex)
                {
                    if (cex.ErrorCode.Equals(-2147023174))
                    {
                        if(Reset())
                        {
                            token = _NorvedexWebAccessServerInterop.get_SessionToken(securityKey, parameters, out error);
                        }
                    }
                    else
                    {
                        throw cex;
                    }
                }
            }
            else
            {
                // This error text is set only when Init reports no object; COM errors are handled
                // as in the other calls.
                error = "mwas proxy object not initialized";
            }
            return token;
        }
    }
}
