/*
 * Contract for a component that initializes from the loaded configuration element and a service
 * provider.
 */
using Norvedex.WebServiceFactory.Interfaces;
using Norvedex.WebServiceFactory.Models;

namespace Norvedex.Configuration
{
    public interface IConfigurationInitializer
    {
       void Initialize(ConfigurationElement configuration, IServiceProvider configurationService);
     
    }
}
