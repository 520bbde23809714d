// Stand-in for Katana's Microsoft.Owin.Host.SystemWeb: in a System.Web application whose Web.config names
// its startup class in the appSetting owin:AppStartup ("Namespace.Class" or "Namespace.Class, Assembly"),
// a module runs that class's Configuration(IAppBuilder) once, then the pipeline for each request over the
// System.Web request and response (after authorization); requests the pipeline passes on go on through
// System.Web. HttpContext.GetOwinContext() gives the request's OWIN context.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using System.Web.Configuration;
using Microsoft.Owin;
using Microsoft.Owin.Builder;
using Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

[assembly: PreApplicationStartMethod(typeof(Microsoft.Owin.Host.SystemWeb.PreApplicationStart), "Initialize")]

namespace Microsoft.Owin.Host.SystemWeb
{
    public static class PreApplicationStart
    {
        public static void Initialize()
        {
            if (WebConfigurationManager.AppSettings["owin:AppStartup"] != null)
                HttpApplication.RegisterModule(typeof(OwinHttpModule));
        }
    }

    /// <summary>Counts the async void work started under it; its continuations run on the thread pool.</summary>
    internal sealed class DisposalContext : SynchronizationContext
    {
        private int _pending;
        public bool Idle => Volatile.Read(ref _pending) == 0;
        public override void OperationStarted() => Interlocked.Increment(ref _pending);
        public override void OperationCompleted() => Interlocked.Decrement(ref _pending);

        public override void Post(SendOrPostCallback callback, object state) => ThreadPool.QueueUserWorkItem(_ =>
        {
            SetSynchronizationContext(this);
            callback(state);
        });
    }

    public sealed class OwinHttpModule : IHttpModule
    {
        internal const string EnvironmentKey = "owin.Environment";
        private const string PassedOnKey = "Microsoft.Owin.Host.SystemWeb.PassedOn";

        private static readonly CancellationTokenSource AppDisposing = new CancellationTokenSource();
        private static readonly Lazy<AppFunc> Pipeline = new Lazy<AppFunc>(Build);

        public void Init(HttpApplication application)
        {
            var run = new EventHandlerTaskAsyncHelper(RunAsync);
            // The whole pipeline runs at PostAuthorizeRequest here, unlike Katana, which by
            // default runs middleware at PreHandlerExecute unless stage markers move it to an
            // earlier event.
            application.AddOnPostAuthorizeRequestAsync((sender, e, callback, state) =>
            {
                // Mono's HttpContext.Current reads the call-context slot "c". Set as logical data, it follows the
                // request through the pipeline's awaits and on to the thread System.Web goes on with, as ASP.NET's
                // synchronization context makes it do.
                var context = HttpContext.Current;
                CallContext.LogicalSetData("c", context);
                try
                {
                    return run.BeginEventHandler(sender, e, callback, state);
                }
                finally
                {
                    CallContext.FreeNamedDataSlot("c");
                    HttpContext.Current = context;
                }
            }, run.EndEventHandler);
        }

        public void Dispose()
        {
        }

        private static AppFunc Build()
        {
            string name = WebConfigurationManager.AppSettings["owin:AppStartup"];
            Type startup = Type.GetType(name) ?? BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                .Select(assembly => assembly.GetType(name)).FirstOrDefault(type => type != null)
                ?? throw new EntryPointNotFoundException("The owin:AppStartup class " + name + " was not found.");
            var builder = new AppBuilder();
            builder.Properties["host.OnAppDisposing"] = AppDisposing.Token;
            // As IIS lets a stopping application finish its disposal work, the domain waits (10 s at most)
            // for the async work the OnAppDisposing callbacks start.
            AppDomain.CurrentDomain.DomainUnload += (s, e) =>
            {
                var disposal = new DisposalContext();
                SynchronizationContext.SetSynchronizationContext(disposal);
                AppDisposing.Cancel();
                SpinWait.SpinUntil(() => disposal.Idle, 10000);
            };
            // Only an instance method named Configuration is bound, as CreateDelegate is given an
            // instance; Katana's loader also accepts a static Configuration method.
            var configuration = (Action<IAppBuilder>)Delegate.CreateDelegate(typeof(Action<IAppBuilder>), Activator.CreateInstance(startup), "Configuration");
            configuration(builder);
            return builder.Build(environment =>
            {
                environment[PassedOnKey] = true;
                return Task.FromResult(0);
            });
        }

        private static async Task RunAsync(object sender, EventArgs e)
        {
            var application = (HttpApplication)sender;
            var context = application.Context;
            var request = context.Request;
            string pathBase = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
            // Unlike Katana, owin.CallCancelled never cancels here, where Katana ties it to the
            // client disconnecting, and owin.RequestProtocol is fixed at HTTP/1.1 rather than
            // taken from the request.
            var environment = new Dictionary<string, object>(StringComparer.Ordinal)
            {
                ["owin.Version"] = "1.0",
                ["owin.CallCancelled"] = CancellationToken.None,
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestScheme"] = request.Url.Scheme,
                ["owin.RequestProtocol"] = "HTTP/1.1",
                ["owin.RequestPathBase"] = pathBase,
                ["owin.RequestPath"] = request.AppRelativeCurrentExecutionFilePath.Substring(1) + request.PathInfo,
                ["owin.RequestQueryString"] = request.ServerVariables["QUERY_STRING"] ?? "",
                ["owin.RequestHeaders"] = request.Headers.AllKeys.ToDictionary(k => k, k => request.Headers.GetValues(k), StringComparer.OrdinalIgnoreCase),
                ["owin.RequestBody"] = request.InputStream,
                ["owin.ResponseStatusCode"] = 200,
                ["owin.ResponseHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase),
                ["owin.ResponseBody"] = context.Response.OutputStream,
                ["server.User"] = context.User,
                ["server.IsLocal"] = request.IsLocal,
            };
            context.Items[EnvironmentKey] = environment;

            await Pipeline.Value(environment);

            var response = context.Response;
            // Response headers and status reach the System.Web response only after the pipeline
            // has finished, unlike Katana, whose environment writes them through to the response
            // as middleware sets them.
            foreach (var header in (IDictionary<string, string[]>)environment["owin.ResponseHeaders"])
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    response.ContentType = header.Value[0];
                else if (!header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                    && !header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                    foreach (var value in header.Value)
                        response.AppendHeader(header.Key, value);
            }
            if (environment.ContainsKey(PassedOnKey))
                return;
            response.StatusCode = (int)environment["owin.ResponseStatusCode"];
            if (environment.TryGetValue("owin.ResponseReasonPhrase", out var reason) && reason != null)
                response.StatusDescription = (string)reason;
            application.CompleteRequest();
        }
    }
}

namespace System.Web
{
    using Microsoft.Owin.Host.SystemWeb;

    public static class HttpContextExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            var environment = context.Items[OwinHttpModule.EnvironmentKey] as IDictionary<string, object>
                ?? throw new InvalidOperationException("No owin.Environment item was found in the context.");
            return new OwinContext(environment);
        }
    }
}
