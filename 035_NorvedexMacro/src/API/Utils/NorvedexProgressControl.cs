namespace Norvedex.Macro.API.Utils
{
/// <summary>
/// C# wrapper for the backward compatibility ProgressControl object.
/// </summary>
public class NorvedexProgressControl : NorvedexWrapperObject
{
	/// <summary>
	/// Factory for the wrapper object.
	/// </summary>
	public static NorvedexProgressControl CreateNorvedexProgressControl(NorvedexRoot root)
	{
		// The window is looked up by the "#Window" key in the root's context; if it holds nothing,
		// the cast returns null and no control is created.
		return NorvedexProgressControl.CastIfAny<NorvedexProgressControl>(root.NativeObject.ContextObject["#Window"]);
	}

	/// <summary>
	/// C# wrapper for the native function Create
	/// </summary>
	public void Create()
	{
		InvokeMethod("Create");
	}

	/// <summary>
	/// Is the progress control cancelable.
	/// </summary>
	public bool IsCancelable
	{
		get
		{
			// The native getter answers with a number, and only 1 counts as cancelable.
			return NativeObject.IsCancelable() == 1;
		}
		set
		{
			// The same native member serves as getter without an argument and as setter with one.
			NativeObject.IsCancelable(value);
		}
	}

	/// <summary>
	/// C# wrapper for the native function Destroy
	/// </summary>
	public void Destroy()
	{
		InvokeMethod("Destroy");
	}

	/// <summary>
	/// C# wrapper for the native function Abort
	/// </summary>
	public void Abort()
	{
		InvokeMethod("Abort");
	}

	/// <summary>
	/// Get IsAborted property.
	/// </summary>
	public bool IsAborted
	{
		get
		{
			return InvokeFunction<bool>("IsAborted");
		}
	}

	/// <summary>
	/// Set the abort flag.
	/// </summary>
	public void SetAbortFlag(bool abortFlag)
	{
		// Calls the same native Abort as Abort(), but with a flag, so it can also clear the abort
		// state.
		InvokeMethod("Abort", abortFlag);
	}

	/// <summary>
	/// Update the text part of the progress control.
	/// </summary>
	public string Text
	{
		get
		{
			// Read through a function call but written through a property put, matching how the
			// native object exposes it.
			return InvokeFunction<string>("Text");
		}
		set
		{
			InvokePropertyPut("Text", value);
		}
	}

	/// <summary>
	/// Update the status part of the progress control.
	/// </summary>
	public string Status
	{
		get
		{
			return InvokeFunction<string>("Status");
		}
		set
		{
			InvokePropertyPut("Status", value);
		}
	}

	/// <summary>
	/// C# wrapper for the native function SetRange
	/// </summary>
	public void SetRange(int current, int max)
	{
		InvokeMethod("SetRange", current, max);
	}

	/// <summary>
	/// C# wrapper for the native function SetGauge
	/// </summary>
	public void SetGauge(int current)
	{
		InvokeMethod("SetGauge", current);
	}

	/// <summary>
	/// C# wrapper for the native function IncrementRange
	/// </summary>
	public void IncrementRange(int amount)
	{
		InvokeMethod("IncrementRange", amount);
	}

	/// <summary>
	/// Switch to the given part.
	/// </summary>
	public void EnterSubPart(int subPartLevel)
	{
		// Each call should be matched by a LeaveSubPart, which returns to the main part.
		InvokeMethod("SubPartEnter", subPartLevel);
	}

	/// <summary>
	/// Switch back to the main part.
	/// </summary>
	public void LeaveSubPart()
	{
		InvokeMethod("SubPartLeave");
	}

	/// <summary>
	/// Add an icon in the first row of the progression widget.
	/// </summary>
	public void AddIcon(NorvedexId pictureId, int iconNumber)
	{
		// A null id passes null to the native method instead of failing here.
		InvokeMethod("AddIcon", (pictureId != null) ? pictureId.Value : null, iconNumber);
	}
}
}
