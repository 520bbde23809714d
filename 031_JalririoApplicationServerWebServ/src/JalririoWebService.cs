using System;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Jalririo.ApplicationServer.WebServices
{
    /// <summary>
    /// The host supplies root, request and logger before Execute runs.
    /// </summary>
    public interface IJalririoWebService
    {
        void SetJalririoContext(object root, IJalririoRequest request, ILogger logger);
    }

    /// <summary>
    /// TParam is the argument type; NoArgs can be used when a service takes none.
    /// </summary>
    public abstract class JalririoWebService<TParam> : IJalririoWebService where TParam : class
    {
        public abstract Task<JalririoResponse> Execute(TParam arg);

        public ILogger Logger { get; private set; }
        public IJalririoContext JalririoContext { get; private set; }

        /// <summary>
        /// Starts a debugger only if none is attached, then runs Execute as usual.
        /// </summary>
        public Task<JalririoResponse> ExecuteDebug(TParam arg)
        {
            if (!Debugger.IsAttached) Debugger.Launch();
            return Execute(arg);
        }

        #region IJalririoWebService

        /// <summary>
        /// Implemented explicitly, so it is reachable only through IJalririoWebService. Logger and
        /// JalririoContext stay null until it runs.
        /// </summary>
        void IJalririoWebService.SetJalririoContext(object root, IJalririoRequest request, ILogger logger)
        {
            if (root == null) throw new ArgumentNullException(nameof(root));
            if (request == null) throw new ArgumentNullException(nameof(request));
            // The null checks come first, so Logger and JalririoContext are never set from a call
            // that fails.
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            JalririoContext = new JalririoContextImpl(root, request);
        }

        #endregion


        private class JalririoContextImpl : IJalririoContext
        {
            private readonly object _root;

            public JalririoContextImpl(object root, IJalririoRequest request)
            {
                _root = root;

                Request = request;
            }

            public object NativeRoot => _root;

            public IJalririoRequest Request { get; }

        }


    }


}
