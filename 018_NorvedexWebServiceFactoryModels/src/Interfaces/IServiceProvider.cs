namespace Norvedex.WebServiceFactory.Interfaces
{
    /// <summary>
    /// The loaded configuration and the providers it named.
    /// </summary>
    public interface IServiceProvider
    {
        ILogger Logger { get; }

        IEventListenerProvider Telemetry { get; }

        ICacheProvider CacheProvider { get; }

        T GetConfiguration<T>() where T : new();
    }
}
