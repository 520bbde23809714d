/*
 * Reads and writes a site's error log through late-bound calls on the wrapped object. The
 * getErrorManager overloads walk from an object, root or environment down to its site and wrap
 * that site. They return null when any link in the chain is null. Each successful call makes a new
 * wrapper, and nothing is cached between calls.
 */
using System;

namespace Norvedex.Macro.API
{
	internal class NorvedexErrorManager : NorvedexBaseWrapper
	{
		public NorvedexErrorManager(object obj) : base(obj)
		{
		}

		/// <summary>
		/// The site itself is the wrapped object, so every later InvokeMethod or InvokePropertyGet
		/// call goes straight to the site.
		/// </summary>
		public static NorvedexErrorManager getErrorManager(NorvedexSite site)
		{
			if (site != null)
			{
				return new NorvedexErrorManager(site);
			}
			return null;
		}

		public static NorvedexErrorManager getErrorManager(NorvedexCurrentEnvironment currentEnvironment)
		{
			var site = currentEnvironment?.Site;
			if (site != null)
			{
				return new NorvedexErrorManager(site);
			}
			return null;
		}

		/// <summary>
		/// The null-conditional chain returns null if root, CurrentEnvironment or Site is null,
		/// without throwing.
		/// </summary>
		public static NorvedexErrorManager getErrorManager(NorvedexRoot root)
		{
			var site = root?.CurrentEnvironment?.Site;
			if (site != null)
			{
				return getErrorManager(site);
			}
			return null;
		}

		/// <summary>
		/// This follows the same chain one step earlier, starting from the object's Root.
		/// </summary>
		public static NorvedexErrorManager getErrorManager(NorvedexObject obj)
		{
			var site = obj?.Root?.CurrentEnvironment?.Site;
			if (site != null)
			{
				return getErrorManager(site);
			}
			return null;
		}

		/// <summary>
		/// Permet d'ecrire dans le log d'erreur pour le debug.
		/// </summary>
		/// <param name="toWrite"> Chaine de caractere a ecrire. </param>
		public void LogWrite(string toWrite)
		{
			nativeObject.InvokeMethod("LogWrite", toWrite);
		}

		/// <summary>
		/// Only the stack trace is sent, framed by begin and end markers. The exception's message
		/// and type are not included. The report is tagged with the SYSTEM mode id.
		/// </summary>
		public void ExceptionReport(Exception exception)
		{
			exception.ToString();
			var message =
				"<<<C# Stack Trace Begin\r\n" +
				exception.StackTrace +
				"\r\n>>>C# Stack Trace End";
			nativeObject.InvokeMethod("ExceptionReport", message, NorvedexException.Mode.SYSTEM);
		}

		/// <summary>
		/// Each getter reads the named property of the site on every call, so the value shows the
		/// site's state at that moment.
		/// </summary>
		public int errorCount()
		{
			return (int) nativeObject.InvokePropertyGet("ErrorCount");
		}

		public int globalErrorCount()
		{
			return (int) nativeObject.InvokePropertyGet("GlobalErrorCount");
		}

		public string LastErrorMessage()
		{
			return (string) nativeObject.InvokePropertyGet("LastErrorMessage");
		}

		public string LastErrorStatus()
		{
			return (string) nativeObject.InvokePropertyGet("LastErrorStatus");
		}

		public string LastErrorCode()
		{
			return (string) nativeObject.InvokePropertyGet("LastErrorCode");
		}

		public string LastErrorLine()
		{
			return (string) nativeObject.InvokePropertyGet("LastErrorLine");
		}

		public string LastErrorSourceFile()
		{
			return (string) nativeObject.InvokePropertyGet("LastErrorSourceFile");
		}

		public string ErrorLogPath()
		{
			return (string) nativeObject.InvokePropertyGet("ErrorLogPath");
		}

		public string ErrorLogFile()
		{
			return (string) nativeObject.InvokePropertyGet("ErrorLogFile");
		}
	}
}
