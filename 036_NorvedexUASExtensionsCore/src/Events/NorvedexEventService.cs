/*
 * Serializes each IdentityServer event to JSON and hands it to the event source under id 1, with
 * its name and category, on a thread-pool task.
 */
using System.Threading.Tasks;
using IdentityServer3.Core.Events;
using IdentityServer3.Core.Services;
using Newtonsoft.Json;

namespace Norvedex.UAS.Extensions.Core.Events
{
    public class NorvedexEventService : IEventService
    {
        public async Task RaiseAsync<T>(Event<T> evt)
        {
            // Any failure, serialization included, is swallowed, so raising an event never throws
            // to the caller.
            try
            {
                await Task.Run(() =>
                {
                    NorvedexAuthenticationEventSource.Log.Value.Information(1,
                        evt.Name,
                        evt.Category,
                        JsonConvert.SerializeObject(evt));
                });
            }
            catch { }
        }
    }
}
