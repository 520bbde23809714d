/*
 * Extension that configures Web API's JSON formatter from the configuration element held in the
 * plugin container, setting output formatting, property naming and date time zone handling.
 */
namespace Norvedex.Configuration
{
    using System;
    using System.Net.Http.Formatting;
    using System.Web.Http;

    using Norvedex.WebServiceFactory.Extensions.Core;
    using Norvedex.WebServiceFactory.Models;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Json Serializer Service
    /// </summary>
    public static class JsonSerializerService
    {
        public static void SetJsonSerializer(this HttpConfiguration config)
        {
            var webServicesElement = PluginContainer.GetService<ConfigurationElement>().WebServicesElement;
            JsonMediaTypeFormatter json = config.Formatters.JsonFormatter;
            // Enum.Parse here is case-sensitive and throws on a name that is not a Formatting
            // member, so "Indented" works but "indent" fails.
            json.SerializerSettings.Formatting = (Formatting)Enum.Parse(typeof(Formatting), webServicesElement.SerializerSettings.Formatting);
            // Only "Camel" in any letter case selects camel-case property names, and any other
            // value falls back to the default resolver.
            json.SerializerSettings.ContractResolver = (webServicesElement.SerializerSettings.ContractResolver.Equals("Camel", StringComparison.OrdinalIgnoreCase))
                                                           ? new CamelCasePropertyNamesContractResolver()
                                                           : (IContractResolver)new DefaultContractResolver();
            // Parsed like Formatting, so the configured name must exactly match a
            // DateTimeZoneHandling member such as Utc.
            json.SerializerSettings.DateTimeZoneHandling = (DateTimeZoneHandling)Enum.Parse(typeof(DateTimeZoneHandling), webServicesElement.SerializerSettings.DateTimeZoneHandling);
        }
    }
}
