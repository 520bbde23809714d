// Stand-in for OWIN (Owin.dll) and Katana's app builder (Microsoft.Owin): the IAppBuilder a program's
// Startup.Configuration receives, its properties (AppProperties, host.OnAppDisposing) and stage markers.
// Middleware is a Func<AppFunc, AppFunc>; the built pipeline ends in the host's next step.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Owin;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        IAppBuilder Use(object middleware, params object[] args);
    }
}

namespace Microsoft.Owin.Builder
{
    public class AppBuilder : IAppBuilder
    {
        private readonly List<Func<AppFunc, AppFunc>> _middleware = new List<Func<AppFunc, AppFunc>>();

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>(StringComparer.Ordinal);

        public IAppBuilder Use(object middleware, params object[] args)
        {
            _middleware.Add((Func<AppFunc, AppFunc>)middleware);
            return this;
        }

        /// <summary>The pipeline: each middleware in the order used, the last one calling <paramref name="next"/>.</summary>
        public AppFunc Build(AppFunc next)
        {
            for (int i = _middleware.Count - 1; i >= 0; i--)
                next = _middleware[i](next);
            return next;
        }
    }
}

namespace Microsoft.Owin.BuilderProperties
{
    public class AppProperties
    {
        private readonly IDictionary<string, object> _properties;

        public AppProperties(IDictionary<string, object> properties)
        {
            _properties = properties;
        }

        /// <summary>Cancelled when the host shuts the application down; None when the host gives none.</summary>
        public CancellationToken OnAppDisposing =>
            _properties.TryGetValue("host.OnAppDisposing", out var token) ? (CancellationToken)token : CancellationToken.None;
    }
}

namespace Microsoft.Owin.Extensions
{
    public enum PipelineStage
    {
        Authenticate,
    }

    public static class IntegratedPipelineExtensions
    {
        /// <summary>Stages matter only to IIS's integrated pipeline; the web host runs the whole pipeline at one stage.</summary>
        public static IAppBuilder UseStageMarker(this IAppBuilder app, PipelineStage stage) => app;
    }
}
