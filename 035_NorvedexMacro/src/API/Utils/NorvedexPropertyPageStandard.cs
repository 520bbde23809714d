/*
 * Exposes a property page by forwarding each property and method to NativeObject and adding no
 * state of its own. Some results, such as controls, items and cookies, go through CastIfAny before
 * being returned as wrapper types. Callers register an IPageConnectionPoint through Connect.
 */
using System.Dynamic;
using Norvedex.Macro.API;
using Norvedex.Macro;

namespace Norvedex.Macro.API.Utils
{
	public class NorvedexPropertyPageStandard : NorvedexPropertyPageComponent
	{
	  /// <summary>
	  /// Handler contract: OnCommand receives the page itself plus the notification and command
	  /// integers.
	  /// </summary>
	  public interface IPageConnectionPoint
	  {
		void OnCommand(NorvedexPropertyPageStandard paramNorvedexPropertyPageStandard, int notification, int command);
	  }

		public bool IsTransactional
		{
			get { return NativeObject.Transactional; }
			set { NativeObject.Transactional = value; }
		}
		
		public void Refresh(bool param)
		{
			NativeObject.Refresh(param);
		}
		
		public NorvedexRoot Root
		{
			get { return NativeObject.GetRoot; }
		}
		
		public NorvedexObject CurrentControl()
		{
			return CastIfAny<NorvedexObject>(NativeObject.CurrentControl);
		}
		
		public string Id
		{
			get { return NativeObject.GetID; }
		}
		
		public string PageId
		{
			get { return NativeObject.GetPageID; }
		}
		
		public NorvedexItem CurrentSelectedItem
		{
			get { return CastIfAny<NorvedexItem>(NativeObject.currentSelectedItem); }
		}
		
		public void SetModify(bool parameter)
		{
			NativeObject.SetModify(parameter);
		}
		
		public void SetButton(string parameter1, string parameter2)
		{
			NativeObject.SetButton(parameter1, parameter2);
		}
		
		public string StatusMessage
		{
			get { return NativeObject.StatusMessage; }
			// The getter reads StatusMessage as a value, but the setter invokes it as a call
			// taking the new text.
			set { NativeObject.StatusMessage(value); }
		}
		
		public bool IsActiveValidation
		{
			// Only the getter casts ActiveValidation to bool; the setter assigns the bool
			// directly.
			get { return (bool)NativeObject.ActiveValidation; }
			set { NativeObject.ActiveValidation = value; }
		}
		
		public NorvedexWrapperObject GetCookie(object parameter)
		{
			return CastIfAny<NorvedexWrapperObject>(NativeObject.Cookie(parameter));
		}
		
		/// <summary>
		/// Unlike the one-argument form, this result is cast to NorvedexObject.
		/// </summary>
		public NorvedexObject GetCookie(object parameter1, object parameter2)
		{
			return CastIfAny<NorvedexObject>(NativeObject.Cookie(parameter1, parameter2));
		}
		
		public long Connect(IPageConnectionPoint pageConnectionPoint)
		{
			// The native Connect returns a long, which is passed back to the caller unchanged.
			return NativeObject.Connect(pageConnectionPoint);
		}
		
		public void Disconnect(long parameter)
		{
			NativeObject.Disconnect(parameter);
		}
		
		public NorvedexObject GetControl(string parameter)
		{
			// GetControl looks the string up through the native Search and passes the result
			// through CastIfAny as NorvedexObject.
			return CastIfAny<NorvedexObject>(NativeObject.Search(parameter));
		}
		
	}
}
