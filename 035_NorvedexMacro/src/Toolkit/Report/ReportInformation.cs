using System.Collections.Generic;

namespace Norvedex.Macro.Toolkit.Report
{
    /// <summary>
    /// A metadata class that contains information on an event to report
    /// </summary>
    public class ReportInformation
    {
        /// <summary>
        /// A class containing default event type names  
        /// </summary>
        public class DefaultTypes
        {
            /// <summary>
            /// These are mutable static fields, not constants, so assigning to one changes how
            /// every output matches event types.
            /// </summary>
            public static string Error = "ERROR";
            public static string Warning = "WARNING";
            public static string Message = "MESSAGE";
        };

        private readonly string _type;

        private readonly Dictionary<string, ReportInformationProperty> _properties;

        /// <summary>
        /// Constructor for the ReportInformation class
        /// </summary>
        /// <param name="type"> Event type </param>
        /// <param name="properties"> Associated event properties </param>
        public ReportInformation(string type, params ReportInformationProperty[] properties)
        {
            // Keyed by property name; two properties with the same name make Add throw an
            // ArgumentException.
            _properties = new Dictionary<string, ReportInformationProperty>();

            _type = type;

            foreach (var property in properties)
            {
                // A null properties array throws here; an empty array gives an event with no
                // properties, which the outputs then ignore.
                _properties.Add(property.GetName(), property);
            }
        }

        /// <summary>
        /// Gets the current event type
        /// </summary>
        /// <returns> Event type as a string </returns>
        public string GetNorvedexType()
        {
            return _type;
        }

        /// <summary>
        /// Gets the current event properties
        /// </summary>
        /// <returns> An IDictionary object containing a set of key/value pairs </returns>
        public virtual IDictionary<string, ReportInformationProperty> GetProperties()
        {
            // Returns the live dictionary, so callers that change it change this event.
            return _properties;
        }
    }
}
