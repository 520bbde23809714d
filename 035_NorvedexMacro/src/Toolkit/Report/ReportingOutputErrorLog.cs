using Norvedex.Macro.Toolkit.Errmngt;
using System.Collections.Generic;
using System;

namespace Norvedex.Macro.Toolkit.Report
{
    /// <summary>
    /// A ReportingOutput implementation that usages NORVEDEX LOG Toolkit to report errors
    /// </summary>
    public class ReportingOutputErrorLog : IReportingOutput
    {
        private readonly ErrorLogFormater _errorLog;

        /// <summary>
        /// Constructor of the ReportingOutputErrorLog class, which its instance encapsulates an ErrorLogFormater object
        /// </summary>
        /// <param name="errorLog">Instance of ErrorLogFormater class</param>
        public ReportingOutputErrorLog(ErrorLogFormater errorLog)
        {
            _errorLog = errorLog;
        }

        /// <summary>
        /// Processes the information given in parameter. If information type is an error type then log the error
        /// </summary>
        /// <param name="reporting">Reporting object calling the method</param>
        /// <param name="reportInformation">Information of the event</param>
        /// <param name="deactivatedOutputs">List of deactivated outputs</param>
        public virtual void ProcessInformation(Reporting reporting, ReportInformation reportInformation,
            IList<IReportingOutput> deactivatedOutputs)
        {
            // Reacts only to ERROR events that carry an EXCEPTION property; all other events are
            // ignored.
            if (string.CompareOrdinal(reportInformation.GetNorvedexType(), ReportInformation.DefaultTypes.Error) == 0 && reportInformation.GetProperties()
                    .ContainsKey(ReportInformationProperty.DefaultNames.Exception))
            {
                var exception
                    = reportInformation.GetProperties()[ReportInformationProperty.DefaultNames.Exception];
                // A value that is not an Exception makes this cast throw InvalidCastException; a
                // null value reaches LogError as null.
                _errorLog.LogError((Exception)exception.GetValue());
            }
        }
    }
}
