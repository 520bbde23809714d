/*
 * Collects the configuration sections named by the General/ConfigurationSection option and returns
 * them as one JSON object keyed by section name. Each section's flat list of dotted keys is
 * fetched from the manager, checked to be JSON, then rebuilt by BuildStructure into nested
 * dictionaries. Any section failure turns the whole result into an error whose text lists every
 * failure, one per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norvedex.Bridge.Core;
using Norvedex.Bridge.Models;


namespace Norvedex.Bridge
{
    using Newtonsoft.Json;
    using Interfaces;

    public class ConfigurationBridge : IConfigurationBridge
    {
        private readonly IJalririoManager _jalririoManager;

        public ConfigurationBridge()
            : this(new JalririoManager("", ""))
        {
        }

        internal ConfigurationBridge(IJalririoManager jalririoManager)
        {
            _jalririoManager = jalririoManager;
        }

        public JalririoResult GetConfiguration(string environment)
        {
            var result = new JalririoResult();

            var sections = new Dictionary<string, object>();
            var configurationSection = _jalririoManager.GetOption("General", "ConfigurationSection");
            if (!configurationSection.IsError)
            {
                OptionValue sectionNames = JsonConvert.DeserializeObject<OptionValue>(configurationSection.Result);
                var errors = new List<string>();

                // When the option is not found, no section is read and the result is "{}".
                if (sectionNames.Found)
                {
                    // The option value is a semicolon list with empty entries dropped and names
                    // trimmed, so "Web; Auth;" yields Web and Auth; a name listed twice makes the
                    // Add below throw.
                    foreach (string csection in sectionNames.Value.Split( new char[] {';'}, StringSplitOptions.RemoveEmptyEntries ))
                    {
                        var section = csection.Trim();
                        var sectionContent = _jalririoManager.GetSection(section);
                        var errorMsg = ValidateData(sectionContent);
                        if (errorMsg != null)
                        {
                            errors.Add(errorMsg);
                        }
                        else
                        {
                            sections.Add(section, BuildStructure(sectionContent));
                        }
                    }
                }

                if (errors.Any())
                {
                    result.IsError = true;
                    result.Result = string.Join(Environment.NewLine, errors);
                }
                else
                {
                    result.Result = JsonConvert.SerializeObject(sections);
                }
            }
            else
            {
                result.IsError = true;
                result.Result = configurationSection.Result;
            }

            return result;
        }
        /// <summary>
        /// Turns entries like Db.Host="\"x\"" and Db.Port="5432" into {Db:{Host:"x",Port:5432}}:
        /// every key part but the last walks or creates a nested dictionary, and the last part
        /// receives the value.
        /// </summary>
        private object BuildStructure(JalririoResult sectionContent)
        {
            var sectionCache = new Dictionary<string, object>();

            var parameterList = JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(sectionContent.Result);

            foreach (KeyValuePair<string, string> keyValuePair in parameterList)
            {
                string[] chain = keyValuePair.Key.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                var dictionary = sectionCache;
                for (int i = 0; i < chain.Length - 1; i++)
                {
                    object   tmp = null;
                    if (dictionary != null && !dictionary.TryGetValue(chain[i], out tmp))
                    {
                        tmp = new Dictionary<string, object>();
                    }

                    if (dictionary != null)
                    {
                        dictionary[chain[i]] = tmp;
                    }
                    // If an earlier entry stored a leaf under this name, the cast yields null and
                    // the rest of this key is dropped; a later leaf with the same name replaces a
                    // nested dictionary, so entry order matters.
                    dictionary = tmp as Dictionary<string, object>;
                }
                try
                {
                    // Values are parsed as JSON so numbers, booleans and objects keep their types;
                    // text that is not valid JSON, such as localhost, is stored as the raw string.
                    if (dictionary != null) dictionary[chain[chain.Length - 1]] = JsonConvert.DeserializeObject(keyValuePair.Value);
                }
                catch
                {
                    if (dictionary != null) dictionary[chain[chain.Length - 1]] = keyValuePair.Value;
                }

            }

            //BE SURE AllowedRedirectUri is not empty
            if (sectionCache.ContainsKey("Client.DTPX.AllowedRedirectUris"))
            {
                if (string.IsNullOrEmpty(sectionCache["Client.DTPX.AllowedRedirectUris"]?.ToString()))
                {
                    throw new Exception("AllowedRedirectUri is empty.");
                }
            }

            return sectionCache;
        }

        /// <summary>
        /// Returns null when the section can be used, otherwise the text to report: the manager's
        /// own error text, or the JSON parser's message when the content does not parse.
        /// </summary>
        private string ValidateData(JalririoResult property)
        {
            if (property == null) throw new ArgumentNullException("property");

            if (property.IsError)
            {
                return property.Result;
            }
            
            try
            {
                var json = JsonConvert.DeserializeObject(property.Result);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }

            return null;
        }
    }
}
