using System;

namespace Norvedex.WebServices.ImportExport.Controllers.Exceptions
{
    /// <summary>The refusal of a job step by the web access server or its job macro.</summary>
    public class JobException : Exception
    {
        public JobException(string message)
            : base(message)
        {
        }
    }
}
