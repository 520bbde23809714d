using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types publics

    #endregion

    #region Types Delegues

    /// <summary>
    /// Title and picture are asked for separately with the same root and tool id, so both must
    /// resolve that id the same way.
    /// </summary>
    public interface INorvedexTool
    {
        //O type (outil) [in] : outil NORVEDEX pour leqguel la classe
        //Outil doit délivrer une image ou un titre en fonction du contexte
        //(le nom de la colonne de la liste des outils)
        string GetTitle(NorvedexRoot mgRoot, object objParameterizedToolId);

        //O type (outil) [in] : outil NORVEDEX pour leqguel la classe
        //Outil doit délivrer une image ou un titre en fonction du contexte
        //(le nom de la colonne de la liste des outils)
        object
            GetPicture(NorvedexRoot mgRoot, object objParameterizedToolId);
    }

    #endregion
}
