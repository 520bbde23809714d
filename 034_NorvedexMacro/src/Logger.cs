using System.Diagnostics;

namespace Norvedex.Macro {
	/// <summary>
	/// The loader's log: each line goes to the process's trace listeners under the category
	/// "Norvedex.Macro", where the host collects it.
	/// </summary>
	internal class Logger {

		public void WriteLine(string message) {
			Trace.WriteLine(message, "Norvedex.Macro");
		}
	}
}
