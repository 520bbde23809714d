using System.Collections.Generic;

namespace Norvedex.Macro.Toolkit.Report
{
    /// <summary>
    /// Interface for outputting a report in standard format.
    /// </summary>
    /// <since>1.0.0</since>
    public interface IReportingOutput
    {
        /// <summary>
        /// Process a report information.
        /// </summary>
        /// <param name="reporting">The process executing <c>processInformation</c>, you can mute it by muting its emitter.</param>
        /// <param name="reportInformation">The information to process.</param>
        /// <param name="deactivatedOutputs">The deactivated other outputs, you can access them to reactivate them.</param>
        /// <since>1.0.0</since>
        void ProcessInformation(Norvedex.Macro.Toolkit.Report.Reporting reporting, Norvedex.Macro.Toolkit.Report.ReportInformation reportInformation, IList<IReportingOutput> deactivatedOutputs);
    }
}
