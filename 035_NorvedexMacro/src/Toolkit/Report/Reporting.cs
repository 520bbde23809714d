using System;
using System.Collections.Generic;

namespace Norvedex.Macro.Toolkit.Report
{
    /// <summary>
    /// An Norvedex Reporting toolkit class which manages a list of IReportingOutput
    /// </summary>
    public class Reporting
    {
        #region FIELDS
        
        /// <summary>
        /// Outputs are called in the order they were registered.
        /// </summary>
        private readonly IList<IReportingOutput> _reportingOutputs;

        #endregion

        /// <summary>
        /// The constructor of the Reporting Class, including the creation of the IReportingOutput list
        /// </summary>
        public Reporting()
        {

            _reportingOutputs = new List<IReportingOutput>();
        }

        /// <summary>
        /// Register a IReportingOutput implementation.
        /// It "leave" on the C# world
        /// </summary>
        /// <param name="reportingOutput">IReportingOutput implementation to register</param>
        public virtual void RegisterReportingOutput(IReportingOutput reportingOutput)
        {
            // Nothing stops duplicates, so registering the same output twice makes it process each
            // event twice.
            _reportingOutputs.Add(reportingOutput);
        }

        /// <summary>
        /// Reports a new type of event to all outputs
        /// </summary>
        /// <param name="reportInformation">Information of the event</param>
        public virtual void ReportInformation(ReportInformation reportInformation)
        {
            // A fresh list per event, so an output disabled while handling one event still
            // receives the next one.
            var deactivatedOutputs = new List<IReportingOutput>();
            ReportInformation(deactivatedOutputs, reportInformation);
        }

        /// <summary>
        /// Given a list of deactivated outputs, reports a new type of event
        /// </summary>
        /// <param name="deactivatedOutputs">List of deactivated outputs</param>
        /// <param name="reportInformation">Information of the event</param>
        public virtual void ReportInformation(IList<IReportingOutput> deactivatedOutputs,
            ReportInformation reportInformation)
        {
            // The count is read on each pass, so outputs registered during dispatch are also
            // reached.
            for (var i = 0; i < _reportingOutputs.Count; i++)
            {
                var output = _reportingOutputs[i];
                // Skips outputs that failed earlier in this dispatch; outputs may add themselves
                // to the list and report again, and this check stops that from recursing forever.
                if (!deactivatedOutputs.Contains(output))
                {
                    // The same list is passed down so that nested reports share the deactivation
                    // state.
                    output.ProcessInformation(this, reportInformation, deactivatedOutputs);
                }
            }
        }

        /// <summary>
        /// Reports a new type of event to all outputs by calling the ReportInformation method
        /// </summary>
        /// <param name="informationType">The type of inforamtion : MESSAGE ERROR</param>
        /// <param name="properties">Properties associated to the type of inforamtion</param>
        public virtual void ReportNewInformation(string informationType, params ReportInformationProperty[] properties)
        {
            var reportInformation = new ReportInformation(informationType, properties);
            ReportInformation(reportInformation);

        }

        /// <summary>
        /// Given a list of deactivated outputs, reports a new type of event 
        /// </summary>
        /// <param name="deactivatedOutputs">List of deactivated outputs</param>
        /// <param name="informationType">The type of inforamtion : MESSAGE ERROR</param>
        /// <param name="properties">Properties associated to the type of inforamtion</param>
        public virtual void ReportNewInformation(IList<IReportingOutput> deactivatedOutputs, string informationType,
            params ReportInformationProperty[] properties)
        {
            var reportInformation = new ReportInformation(informationType, properties);
            ReportInformation(deactivatedOutputs, reportInformation);
        }
    }
}
