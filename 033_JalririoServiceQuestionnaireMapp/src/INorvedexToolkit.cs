/*
 * Declares id helpers: comparing two ids, converting an id to a string, and generating one.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
	using Norvedex.Macro.API;

	public interface INorvedexToolkit
	{
		bool IsSameId(NorvedexId objectId1, NorvedexId objectId2);
		string GetString64FromId(NorvedexId objectId);
		NorvedexId GenerateId();
	}
}
