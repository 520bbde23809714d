/*
 * Defines severity modes with fixed numeric ids and stores one as an int, which can be read raw or
 * as the enum.
 */
namespace Norvedex.Macro.API
{
	public class NorvedexException
	{
		public enum Mode
		{
			SYSTEM = 1666,
			APPLICATIF = 1667,
			MESSAGE = 1668,
			WARNING = 1669,
			DEBUG = 1670
		}

		private int modeId;

		/// <summary>
		/// This accepts any int, not only the defined ids. getMode then returns an unnamed Mode
		/// value without any error.
		/// </summary>
		private void setMode(int mode)
		{
			modeId = mode;
		}

		private void setMode(Mode mode)
		{
			modeId = (int) mode;
		}

		public int getModeId()
		{
			return modeId;
		}

		public Mode getMode()
		{
			return (Mode) modeId;
		}
	}
}
