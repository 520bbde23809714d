/*
 * Connection settings for an MWAS session, all plain strings. The two language setters replace
 * null with a string of twelve zeros.
 */
namespace Norvedex.Bridge.Models
{
	public class MwasSessionConnectionParameters
	{
		public string Environment { get; set; }
		public string Database { get; set; }
		private string _dataLanguage;

		public string DataLanguage
		{
			get { return _dataLanguage; }
			set
			{
				// Only null is replaced, so an empty string is stored as given. The getter returns
				// null until the setter has run once.
				if(value==null)
				{
					value = "000000000000";
				}
				_dataLanguage = value;
			}
		}
		
		private string _guiLanguage;

		public string GuiLanguage
		{
			get { return _guiLanguage; }
			set
			{
				if(value==null)
				{
					value = "000000000000";
				}
				_guiLanguage = value;
			}
		}

		public string Repository { get; set; }
		public string Desktop { get; set; }
		public string Person { get; set; }
		public string Login { get; set; }
		public string Profile { get; set; }
		public string AuthenticationToken { get; set; }
		public string SessionMode { get; set; }
		public string AccessMode { get; set; }
		public string Application { get; set; }
		public string Baselines { get; set; }
		public string Workspace { get; set; }
		public string Group { get; set; }
		public string Wet { get; set; }
	}
}
