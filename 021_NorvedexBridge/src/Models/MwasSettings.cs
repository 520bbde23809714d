/*
 * Holds MWAS tuning values as strings, so nothing checks whether they are numeric or boolean when
 * set.
 */
namespace Norvedex.Bridge.Models
{
	public class MwasSettings
	{
		public string CacheFileRootPath { get; set; }
		public string MaxNorvedexSessionCount { get; set; }
		public string OpenSessionTimeout { get; set; }
		public string StatMinPanelTime { get; set; }
		public string MultiThreadLimit { get; set; }
		public string MinConnectionDuration { get; set; }
		public string MaxConnectionRetry { get; set; }
		public string CacheSerialize { get; set; }
		public string CacheFileDiscard { get; set; }
		public string CheckState { get; set; }
		public string LazyLog { get; set; }
		public string DisableCache { get; set; }
		public string AllowAnonymousConnection { get; set; }
		public string LogRequest { get; set; }

		/// <summary>
		/// Only these four properties have defaults: NorvedexLicense 1, FrontEnd S, RUC 1 and KA 0.
		/// Every other property starts null.
		/// </summary>
		public string NorvedexLicense { get; set; } = "1";
		public string FrontEnd { get; set; } = "S";
		public string RUC { get; set; } = "1";
		public string KA { get; set; } = "0";
	}
}
