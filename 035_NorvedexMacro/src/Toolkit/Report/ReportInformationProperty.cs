namespace Norvedex.Macro.Toolkit.Report
{
    /// <summary>
    /// A class containing a set of properties (key/value pairs) related to a ReportInformation event
    /// </summary>
    public class ReportInformationProperty
    {
        /// <summary>
        /// A class containing default property names 
        /// </summary>
        public class DefaultNames
        {
            /// <summary>
            /// Outputs look up properties by these exact keys, using ordinal case-sensitive
            /// matching.
            /// </summary>
            public const string Exception = "EXCEPTION";
            public const string Description = "DESCRIPTION";
        };

        private readonly string _name;

        /// <summary>
        /// Not readonly, because SetValue can replace the value after the event has been built.
        /// </summary>
        private object _value;

        /// <summary>
        /// Constructor for the ReportInformationProperty class
        /// </summary>
        /// <param name="name"> Existing property name </param>
        /// <param name="value">
        ///     Corresponding property value
        ///     Value may be null
        /// </param>
        public ReportInformationProperty(string name, object value)
        {
            // The name is used as a dictionary key in ReportInformation, so a null name makes
            // building the event throw.
            _name = name;
            _value = value;

        }

        /// <summary>
        /// Gets the existing property name
        /// </summary>
        /// <returns> Property name </returns>
        public virtual string GetName()
        {
            return _name;
        }

        /// <summary>
        /// Sets the existing property value
        /// </summary>
        /// <param name="newValue"> New property value </param>
        public virtual void SetValue(object newValue)
        {
            _value = newValue;
        }

        /// <summary>
        /// Gets the corresponding property value. May be null.
        /// </summary>
        /// <returns> Property value </returns>
        public virtual object GetValue()
        {
            return _value;
        }
    }
}
