/*
 * Declares per-column spreadsheet conversion. Export returns a string for one object column, and
 * import also receives the cell value and a values string.
 */
using System;
using Norvedex.Macro.API;
using Norvedex.Macro.API.Library;
using Norvedex.Macro.API.Utils;


namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues
    public interface IExcelImportExport
    {
        String ColumnExport(NorvedexObject mgObject, String columns, int columnindex);

        String ColumnImport(NorvedexObject mgObject, object cellValue, String columns, String values, int columnindex);
    }

    #endregion
}
