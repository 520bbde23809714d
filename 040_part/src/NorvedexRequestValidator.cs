/*
 * Lets five named form fields skip ASP.NET's built-in request validation and leaves every other
 * value, including the same keys arriving through the query string or cookies, to the base
 * RequestValidator.
 */
using System.Web;
using System.Web.Util;

public class NorvedexRequestValidator : RequestValidator
{
	// See http://docs.microsoft.com/en-us/dotnet/api/system.web.util.requestvalidator?view=netframework-4.0

	protected override bool IsValidRequestString(HttpContext context, string value, RequestValidationSource requestValidationSource, string collectionKey, out int validationFailureIndex)
	{
		// Set first because the out parameter must be assigned before the early returns.
		validationFailureIndex = 0;

		if (requestValidationSource == RequestValidationSource.Form)
			switch (collectionKey)
			{
				case "propertieswizardjson": return true;
				case "completeRequest":      return true;
				case "NorvedexUser":             return true;
				case "passwd":               return true;
				case "userdata":             return true;
			}

		return base.IsValidRequestString(context, value, requestValidationSource, collectionKey, out validationFailureIndex);
	}
}
