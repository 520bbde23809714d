/*
 * Gives the partial library class a public constructor that takes no arguments and does nothing.
 */
using Norvedex.Macro.API;

namespace Norvedex.Macro.API.Library
{
	public partial class MetaAssociationEndLibrary
	{
		#region Constructor

		public MetaAssociationEndLibrary()
		{
		}

		#endregion // Constructor
	} // class MetaAssociationEndLibrary
} // namespace Norvedex.Macro.API.Library
