/*
 * Error flag plus one string that holds either the payload or the error text.
 */
namespace Norvedex.Bridge.Models
{
	public class JalririoResult
	{
		public bool IsError { get; set; }
		public string Result { get; set; }

		public JalririoResult()
		{
		}

		public JalririoResult(bool isError, string result)
		{
			IsError = isError;
			Result = result;
		}
	}
}
