/*
 * Supplies the bridge options from the application's configuration file. All but two getters
 * return the appSettings value whose key matches their own name, wrapped in a JalririoResult with
 * IsError false. A missing key yields a null Result that is still flagged as no error, and no
 * value is parsed or range-checked here. GetGenerationContext instead returns a fixed XML
 * document, and GetJalririoSecureKey prefers the secureAppSettings section over appSettings.
 */
namespace Norvedex.Bridge.Standalone
{
	using System.Configuration;
	using Norvedex.Bridge.Interfaces;
	using Norvedex.Bridge.Models;

	public class OptionBridgeStandalone : IOptionBridge
	{
		/// <summary>
		/// The NameValueCollection lookup returns null for an absent key, and that null is passed
		/// through as Result.
		/// </summary>
		public JalririoResult GetAccessMode()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["AccessMode"],
			};
		}

		/// <summary>
		/// The value stays the configured text, so "true" is returned as a string; no boolean
		/// conversion happens here.
		/// </summary>
		public JalririoResult GetAllowAnonymousConnection()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["AllowAnonymousConnection"],
			};
		}

		public JalririoResult GetAuthenticationServiceUrl()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["AuthenticationServiceUrl"],
			};
		}

		public JalririoResult GetCacheFileDiscard()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["CacheFileDiscard"],
			};
		}

		public JalririoResult GetCacheFileRootPath()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["CacheFileRootPath"],
			};
		}

		public JalririoResult GetCacheSerialize()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["CacheSerialize"],
			};
		}

		public JalririoResult GetCheckState()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["CheckState"],
			};
		}

		/// <summary>
		/// The language, session mode and access mode getters are plain reads as well, each
		/// returning exactly the configured text.
		/// </summary>
		public JalririoResult GetDataLanguage()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["DataLanguage"],
			};
		}

		public JalririoResult GetDisableCache()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["DisableCache"],
			};
		}

		public JalririoResult GetForgetPasswordUrl()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["ForgetPasswordUrl"],
			};
		}

		/// <summary>
		/// Not read from configuration. The XML is a literal with the same element names CallMacro
		/// builds, using anywhere, complete, standard, hexa and no, plus an empty pages element
		/// whose whitespace is kept.
		/// </summary>
		public JalririoResult GetGenerationContext()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = "<GenerationContext>\n" +
                         "\t\t\t\t\t\t<generationMode>anywhere</generationMode>\n" +
                         "\t\t\t\t\t\t<generatorFormat>complete</generatorFormat>\n" +
                         "\t\t\t\t\t\t<layout>standard</layout>\n" +
                         "\t\t\t\t\t\t<binaryResultType>hexa</binaryResultType>\n" +
                         "\t\t\t\t\t\t<takeuserdataFolderDefaultMode>no</takeuserdataFolderDefaultMode>\n" +
                         "\t\t\t\t\t\t<pages>\n" +
                         "\t\t\t\t\t\t</pages>\n" +
                         "\t\t\t\t\t</GenerationContext>",
			};
		}

		public JalririoResult GetGuiLanguage()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["GuiLanguage"],
			};
		}

		/// <summary>
		/// If neither place has the key, Result ends up null rather than empty, because the
		/// appSettings lookup overwrites the empty default.
		/// </summary>
		public JalririoResult GetJalririoSecureKey()
		{
			var result = string.Empty;
			// The pattern match fails when the section is absent or is not a NameValueCollection,
			// leaving result empty.
			if(ConfigurationManager.GetSection("secureAppSettings") is System.Collections.Specialized.NameValueCollection secureCollection)
			{
				result = secureCollection["SecurityKey"];
			}

			// A null or empty secure value, including one from a missing section, falls back to
			// the plain appSettings key of the same name.
			if(string.IsNullOrEmpty(result))
			{
				result = ConfigurationManager.AppSettings["SecurityKey"];
			}

			return new JalririoResult
			{
				IsError = false,
				Result = result,
			};
		}

		public JalririoResult GetJalririoSspUrl()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["JalririoSspUrl"],
			};
		}

		public JalririoResult GetJalririoWebSiteUrl()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["JalririoWebSiteUrl"],
			};
		}

		public JalririoResult GetKeepAlive()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["KeepAlive"],
			};
		}

		public JalririoResult GetLazyLog()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["LazyLog"],
			};
		}

		public JalririoResult GetLogRequest()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["LogRequest"],
			};
		}

		/// <summary>
		/// No conversion to a number happens here, so a non-numeric value is returned without
		/// error.
		/// </summary>
		public JalririoResult GetMaxConnectionRetry()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["MaxConnectionRetry"],
			};
		}

		public JalririoResult GetMaxNorvedexSessionCount()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["MaxNorvedexSessionCount"],
			};
		}

		public JalririoResult GetMaxPasswordRetry()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["MaxPasswordRetry"],
			};
		}

		public JalririoResult GetMinConnectionDuration()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["MinConnectionDuration"],
			};
		}

		public JalririoResult GetMultiThreadLimit()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["MultiThreadLimit"],
			};
		}

		/// <summary>
		/// Also a raw string, with no unit or numeric check applied.
		/// </summary>
		public JalririoResult GetOpenSessionTimeout()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["OpenSessionTimeout"],
			};
		}

		public JalririoResult GetSessionMode()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["SessionMode"],
			};
		}

		public JalririoResult GetStatMinPanelTime()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["StatMinPanelTime"],
			};
		}

		public JalririoResult GetWindowsAuthenticationServerUrl()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["WindowsAuthenticationServerUrl"],
			};
		}

		public JalririoResult GetLogVerbose()
		{
			return new JalririoResult
			{
				IsError = false,
				Result = ConfigurationManager.AppSettings["LogVerbose"],
			};
		}
	}
}
