/*
 * Exposes a native automation context through typed wrappers, converting its object and root via
 * CastIfAny and forwarding ResultType unchanged.
 */
namespace Norvedex.Macro.API.Utils
{
public class NorvedexWebSiteAutomationContext : NorvedexWrapperObject
{
	public NorvedexObject NorvedexObject
	{
		get
		{
			return CastIfAny<NorvedexObject>(NativeObject.NorvedexObject);
		}
	}

	public NorvedexRoot Root
	{
		get
		{
			// GetRoot is read as a member, not called.
			return CastIfAny<NorvedexRoot>(NativeObject.GetRoot);
		}
	}

	public string ResultType
	{
		get
		{
			return NativeObject.ResultType;
		}
		set
		{
			NativeObject.ResultType = value;
		}
	}
}
}
