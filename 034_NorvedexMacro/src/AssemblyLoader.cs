/*
 * Finds macro assemblies by file name under a base folder, first in assemblies_usr and then in
 * assemblies, and loads them from an in-memory copy with any matching .pdb file. When a public key
 * token is given, the file's strong-name signature is checked before reading and the loaded
 * assembly's token afterwards; either failure throws VerificationException. One shared instance
 * also answers runtime resolve requests for dependencies through the same search.
 */
using System;
using System.IO;
using System.Security;
using System.Reflection;

namespace Norvedex.Macro {
	internal class AssemblyLoader : IDisposable {

		string baseDirectory;
		static AssemblyLoader instance;
		
		/// <summary>
		/// Only the first call creates the instance, so a baseDirectory passed later is ignored.
		/// </summary>
		public static AssemblyLoader GetInstance(string baseDirectory = null) {
			if (instance == null)
				instance = new AssemblyLoader(baseDirectory);

			return instance;
		}

		Logger log = new Logger();

		private AssemblyLoader(string baseDirectory = null) {
			// Without a directory, the root is a dotnet folder next to the application's base
			// folder.
			this.baseDirectory = baseDirectory ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "dotnet");
			// The handler resolves dependencies of loaded macros by name from the same folders,
			// checking the key token when the request carries one.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		public Assembly TryLoadAssembly(String assemblyName, String signKey = null) {
			string name = assemblyName;
			// The check ignores case, so "Foo" becomes "Foo.dll" while "Foo.DLL" stays as is.
			if (!name.ToLower().EndsWith(".dll")) {
				name = name + ".dll";
			}

			// The user folder is tried first, so a copy there takes precedence over one in
			// assemblies.
			string fileName = Path.Combine(baseDirectory, "assemblies_usr", name);

			var assembly = TryLoadFromName(fileName, assemblyName, signKey);

			if (assembly == null) {
				fileName = Path.Combine(baseDirectory, "assemblies", name);
				assembly = TryLoadFromName(fileName, assemblyName, signKey);
			}

			// The token comes from the loaded assembly's name, so this check runs after loading,
			// and a mismatch throws instead of returning null.
			if (assembly != null && signKey != null) {
				if (false == CheckToken(assembly, signKey)) {
					log.WriteLine(String.Format("ERROR: Invalid signature for C# macro assembly {0}.", assemblyName));
					throw new VerificationException(String.Format("Invalid signature for C# macro assembly {0}.", assemblyName));
				}
			}
			if (assembly == null) {
				log.WriteLine(String.Format("ERROR: Assembly {0} not found.", assemblyName));
			}
			
			return assembly;
		}

		public static bool CheckToken(Assembly assembly, string expectedToken) {
			byte[] expected = new byte[8];
			for (int i = 0; i < expected.Length; i++) {
				// Each pair of hex digits becomes one byte, so "0123456789ABCDEF" yields 0x01,
				// 0x23 through 0xEF; only the first 16 characters are read.
				expected[i] = Convert.ToByte(expectedToken.Substring(i * 2, 2), 16);
			}

			try {
				byte[] b = assembly.GetName().GetPublicKeyToken();
				if (b.Length != expected.Length)
					return false;

				for (int i = 0; i < b.Length; i++) {
					if (b[i] != expected[i])
						return false;
				}
				return true;
			} catch (FileNotFoundException) {
				return false;
			} catch(BadImageFormatException) {
				return false;
			}
		}

		private Assembly TryLoadFromName(String fileName) {
			return TryLoadFromName(fileName, fileName, null);
		}

		private Assembly TryLoadFromName(String fileName, String assemblyName, String signKey) {
			if (File.Exists(fileName)) {
				log.WriteLine(String.Format("Assembly loaded from {0}.", fileName));
				byte[] assembly = null;
				bool signed = true;
				try {
					// The file stays open without write or delete sharing, so the verified image is the one read.
					using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
						if (signKey != null) {
							bool verified = false;
							signed = NativeMethods.StrongNameSignatureVerificationEx(fileName, true, ref verified) && verified;
						}
						if (signed) {
							using (var buffer = new MemoryStream()) {
								stream.CopyTo(buffer);
								assembly = buffer.ToArray();
							}
						}
					}
				} catch {
					assembly = null;
				}

				if (!signed) {
					log.WriteLine(String.Format("ERROR: C# macro assembly {0} is not signed.", assemblyName));
					throw new VerificationException(String.Format("C# macro assembly {0} is not signed.", assemblyName));
				}

				if (assembly == null)
					return null;

				try {
					byte[] symbols = null;
					var symfile = Path.ChangeExtension(fileName, ".pdb");
					if (File.Exists(symfile)) {
						symbols = File.ReadAllBytes(symfile);
					}

					// Loading from bytes leaves the file itself unlocked; a load failure falls
					// through to return null.
					return Assembly.Load(assembly, symbols);
				} catch {
					;
				}
			}

			return null;
		}

		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
			AssemblyName assemblyName = new AssemblyName(args.Name);

			byte[] token = assemblyName.GetPublicKeyToken();
			// Token bytes become hex text, e.g. B7 7A gives "B7-7A" and then "B77A", the form
			// CheckToken parses.
			string signKey = (token != null && token.Length > 0) ? BitConverter.ToString(token).Replace("-", "") : null;
			return TryLoadAssembly(assemblyName.Name, signKey);
		}

		public void Dispose() {
			AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
		}
	}
}
