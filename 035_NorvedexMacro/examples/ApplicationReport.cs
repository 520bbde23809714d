// Example of a C# macro over the macro API. The core product loads it through its C# macro loader
// (034) and calls ExecuteMacro with the root of the open repository and the caller's parameter
// "<application id>;<comment>": it writes the application's comment, reads its properties back, walks
// the application's business processes and a selection of all applications, and commits.
using System.Text;
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;

namespace Norvedex.Macro.Example
{
    public class ApplicationReport
    {
        static readonly NorvedexId Name = "~210000000900[Name]";
        static readonly NorvedexId Comment = "~f10000000b20[Comment]";
        static readonly NorvedexId BusinessProcesses = "~Lm2r8TfNa1K0[Business Process]";

        public string ExecuteMacro(NorvedexRoot root, string parameter)
        {
            var parts = parameter.Split(new[] { ';' }, 2);
            var report = new StringBuilder();

            var application = root.GetObjectFromId<NorvedexObject>(parts[0]);
            if (!application.Exists)
                return "No object " + parts[0];
            application.SetPropertyValue(Comment, parts[1]);
            report.AppendLine(application.GetPropertyValue(Name) + ": " + application.GetPropertyValue(Comment));

            foreach (NorvedexObject process in application.GetCollection(BusinessProcesses))
                report.AppendLine("process " + process.GetPropertyValue(Name));

            var applications = root.GetSelection("Select " + MetaClassLibrary.Application, 1, Name.ToString());
            report.AppendLine(applications.Count + " applications");
            foreach (NorvedexObject other in applications)
                report.AppendLine("application " + other.GetPropertyValue(Name));

            root.NorvedexCommit();
            return report.ToString();
        }
    }
}
