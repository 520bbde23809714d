using System;
using System.Collections.Generic;
using System.Linq;
namespace Norvedex.Macro.API.Utils
{
/// <summary>
/// C# wrapper for the Norvedex Error Manager.
/// </summary>
public class NorvedexErrorManager : NorvedexWrapperObject
{
	/// <summary>
	/// Set the underlying native object from the site's debug object.
	/// </summary>
	protected override void SetNativeObject(object value)
	{
		// Only a site can supply the Debug object, so any other source is rejected rather than
		// wrapped.
		NorvedexSite site = value as NorvedexSite;
		if (site != null)
		{
			base.SetNativeObject(site.InvokePropertyGet<NorvedexWrapperObject>("Debug"));
			return;
		}
		throw new ArgumentException("NorvedexErrorManager accepts only NorvedexSite underlying object.");
	}

	/// <summary>
	/// Create a wrapper.
	/// </summary>
	public static NorvedexErrorManager Create(NorvedexSite site)
	{
		// A null site yields a null manager, which lets the other overloads pass null straight
		// through.
		if (site == null)
		{
			return null;
		}
		NorvedexErrorManager norvedexErrorManager = new NorvedexErrorManager();
		norvedexErrorManager.SetNativeObject(site);
		return norvedexErrorManager;
	}

	/// <summary>
	/// Create a wrapper.
	/// </summary>
	public static NorvedexErrorManager Create(NorvedexCurrentEnvironment currentEnvironment)
	{
		return NorvedexErrorManager.Create(currentEnvironment?.Site);
	}

	/// <summary>
	/// Create a wrapper.
	/// </summary>
	public static NorvedexErrorManager Create(NorvedexRoot root)
	{
		// The environment is disposed when this returns; the manager keeps only the Debug object
		// fetched from its site.
		using (NorvedexCurrentEnvironment env = root?.CurrentEnvironment)
		{
			return NorvedexErrorManager.Create(env?.Site);
		}
	}

	/// <summary>
	/// Create a wrapper.
	/// </summary>
	public static NorvedexErrorManager Create(NorvedexObject obj)
	{
		// The root is disposed after the manager is built, so the manager must not depend on it
		// afterwards.
		using (NorvedexRoot root = obj?.Root)
		{
			return NorvedexErrorManager.Create(root);
		}
	}

	/// <summary>
	/// C# wrapper for the native function LogWrite
	/// </summary>
	public void LogWrite(string toWrite)
	{
		InvokeMethod("LogWrite", toWrite);
	}

	/// <summary>
	/// C# wrapper for the native function ErrWrite
	/// </summary>
	public void ErrorWrite(string toWrite)
	{
		InvokeMethod("ErrWrite", toWrite);
	}

	/// <summary>
	/// C# exception reporting.
	/// </summary>
	public void ExceptionReport(Exception exception)
	{
		// The stack trace is appended between begin and end markers even though ToString already
		// includes it, so it can be told apart in the log.
		string text = exception.ToString() + "\r\n<<<C# Stack Trace Begin\r\n" + exception.StackTrace + "\r\n>>>C# Stack Trace End";
		// The numeric argument is passed as is to the native ExceptionReport.
		InvokeMethod("ExceptionReport", text, 1666);
	}

	/// <summary>
	/// Number of error logged in the context.
	/// </summary>
	public int ErrorCount
	{
		get
		{
			// Counts only the errors of this context; GlobalErrorCount covers every context.
			return InvokePropertyGet<int>("ErrorCount");
		}
	}

	/// <summary>
	/// Global number of error logged.
	/// </summary>
	public int GlobalErrorCount
	{
		get
		{
			return InvokePropertyGet<int>("GlobalErrorCount");
		}
	}

	/// <summary>
	/// Last logged error message.
	/// </summary>
	public string LastErrorMessage
	{
		get
		{
			return InvokePropertyGet<string>("LastErrorMessage");
		}
	}

	/// <summary>
	/// Last logged error status (usually empty.)
	/// </summary>
	public string LastErrorStatus
	{
		get
		{
			return InvokePropertyGet<string>("LastErrorStatus");
		}
	}

	/// <summary>
	/// Last logged error code (internal CSP code.)
	/// </summary>
	public string LastErrorCode
	{
		get
		{
			return InvokePropertyGet<string>("LastErrorCode");
		}
	}

	/// <summary>
	/// Last logged error line (usually number plus block name.)
	/// </summary>
	public string LastErrorLine
	{
		get
		{
			return InvokePropertyGet<string>("LastErrorLine");
		}
	}

	/// <summary>
	/// Last logged source file
	/// </summary>
	public string LastErrorSourceFile
	{
		get
		{
			return InvokePropertyGet<string>("LastErrorSourceFile");
		}
	}

	/// <summary>
	/// Get the path of the error log file
	/// </summary>
	public string ErrorLogPath
	{
		get
		{
			return InvokePropertyGet<string>("ErrorLogPath");
		}
	}

	/// <summary>
	/// Get the file name of the error log file
	/// </summary>
	public string ErrorLogFile
	{
		get
		{
			return InvokePropertyGet<string>("ErrorLogFile");
		}
	}
}
}
