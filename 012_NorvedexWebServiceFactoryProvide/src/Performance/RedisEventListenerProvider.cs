/*
 * Makes the Redis-backed listener the provider's instance listener by creating it from Parameters
 * during initialization.
 */
using Norvedex.WebServiceFactory.Providers.Performance;

namespace Norvedex.WebServiceFactory.Providers.Redis.Performance
{
    public class RedisEventListenerProvider : EventListenerProvider
    {
        public override void Initialize()
        {
            InstanceListener = new RedisEventListener(Parameters);
        }
    }
}
