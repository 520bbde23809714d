/*
 * Provider variant whose Initialize installs a Log4NetEventListener in place of the Jalririo
 * listener.
 */
namespace Norvedex.WebServiceFactory.Providers.Performance
{
    public class Log4NetEventListenerProvider : EventListenerProvider
    {
        public override void Initialize()
        {
            this.InstanceListener = new Log4NetEventListener();
        }
    }
}
