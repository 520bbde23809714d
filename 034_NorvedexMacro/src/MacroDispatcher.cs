using System;

namespace Norvedex.Macro {
	/// <summary>
	/// The entry the core product calls to run a C# macro: it loads the macro's class from its
	/// assembly (assemblies_usr, then assemblies, in the dotnet folder beside the host's folder)
	/// and calls the class's public methods as an automation object's, by id.
	/// </summary>
	public class MacroDispatcher : IDisposable {

		private readonly MacroLoader loader;

		/// <summary>
		/// Throws TypeLoadException when the assembly or the class cannot be loaded. Without a
		/// signKey the assembly is loaded without signature checks.
		/// </summary>
		public MacroDispatcher(string assemblyName, string className, string signKey = null) {
			loader = new MacroLoader(assemblyName, signKey);
			loader.InitializeMacroInstance(className);
		}

		/// <summary>
		/// The id of the public method with this name, or -1.
		/// </summary>
		public int GetIDOfName(string name) {
			return loader.FindIDOfName(name);
		}

		/// <summary>
		/// Calls the method with this id (a put calls the setter of a getter's property) and returns
		/// its result; arguments declared as Norvedex.Macro.API types are wrapped first, and by-ref
		/// arguments come back in args. Throws InvalidOperationException for an unknown id.
		/// </summary>
		public object Invoke(int dispId, bool putValue, object[] args) {
			MethodInfos mi = loader.GetMethodInfos(dispId, putValue);
			mi.WrapNorvedexObjectParameters(args);
			return loader.InvokeMethod(mi, args);
		}

		public void Dispose() {
			loader.Dispose();
		}
	}
}
