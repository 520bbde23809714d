/*
 * Declares the mscoree.dll call that checks a file's strong-name signature, forcing verification
 * and reporting through a flag whether verification took place.
 */
using System;
using System.Runtime.InteropServices;

namespace Norvedex.Macro {
	internal static class NativeMethods {

		[DllImport("mscoree.dll", EntryPoint = "StrongNameSignatureVerificationEx", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool StrongNameSignatureVerificationEx(
			[MarshalAs(UnmanagedType.LPWStr)]String wszFilePath,
			[MarshalAs(UnmanagedType.U1)]Boolean fForceVerification,
			[MarshalAs(UnmanagedType.U1)] ref bool pfWasVerified);

	}
}
