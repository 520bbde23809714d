using System;
using System.Collections.Generic;
using System.IO;

namespace Norvedex.Macro.Toolkit.Report
{
    /// <summary>
    /// A ReportingOutput implementation that eases the opening, writing and closing of a .txt file
    /// </summary>
    public class ReportingOutputTextFile : IReportingOutput
    {
        private string _filePath;
        private StreamWriter _reportFile;

        /// <summary>
        /// Opens and create StreamWriter object corresponding to the given file path
        /// </summary>
        /// <param name="strFilePath">Path of the file</param>
        public virtual void Open(string strFilePath)
        {
            _filePath = strFilePath;
            // Opens in append mode, so earlier content is kept. Opening again without Close leaves
            // the previous writer open.
            _reportFile = new StreamWriter(_filePath, true);
        }

        /// <summary>
        /// Closes the StreamWriter object
        /// </summary>
        public virtual void Close()
        {
            // Throws NullReferenceException if Open was never called.
            _reportFile.Close();
        }

        /// <summary>
        /// Processes the information given in parameter. If information type is an message type then write in the file
        /// </summary>
        /// <param name="reporting">Reporting object calling the method</param>
        /// <param name="reportInformation">Information of the event</param>
        /// <param name="deactivatedOutputs">List of deactivated outputs</param>
        public virtual void ProcessInformation(Reporting reporting, ReportInformation reportInformation,
            IList<IReportingOutput> deactivatedOutputs)
        {
            // Writes only MESSAGE events that have a DESCRIPTION property.
            if (string.CompareOrdinal(reportInformation.GetNorvedexType(), ReportInformation.DefaultTypes.Message) == 0 && reportInformation.GetProperties()
                    .ContainsKey(ReportInformationProperty.DefaultNames.Description))
            {
                var description
                    = reportInformation.GetProperties()[ReportInformationProperty.DefaultNames.Description];
                try
                {
                    // A value that is not a string throws InvalidCastException, which the
                    // IOException handler below does not catch.
                    _reportFile.Write((string)description.GetValue());
                    // A CRLF line ending is written explicitly instead of relying on the platform
                    // newline.
                    _reportFile.Write("\r\n");
                    // Flushed after every message so lines reach the file even if Close is never
                    // called.
                    _reportFile.Flush();
                }
                catch (IOException ex)
                {
                    // This output disables itself before reporting its own failure, so the error
                    // goes to the other outputs and does not loop back here.
                    deactivatedOutputs.Add(this);
                    reporting.ReportNewInformation(deactivatedOutputs, ReportInformation.DefaultTypes.Error,
                        new ReportInformationProperty(ReportInformationProperty.DefaultNames.Exception, ex));
                }
            }
        }

        /// <summary>
        /// Gets the file path of the corresponding file
        /// </summary>
        /// <returns>File path</returns>
        public virtual string GetFilePath()
        {
            return _filePath;
        }
    }
}
