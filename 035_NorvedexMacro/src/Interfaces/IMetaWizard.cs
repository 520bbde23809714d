/*
 * Declares wizard callbacks that get the wizard context for initialize, realize and terminate.
 * Page initialize, check, next, previous and validate callbacks also receive property pages.
 * BeforeTerminate and WizPageCheck return integer flags through out parameters, WizPageValidate
 * returns a string, and page changes name the target page by a string id.
 */
using System;


using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types Delegues

    public interface IMetaWizard
    {
        void OnWizInitialize(NorvedexWizardContext mwctxManager);
        void OnWizRealize(NorvedexWizardContext mwctxManager);
        void OnWizBeforeTerminate(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppPage, out int intFlags);
        void OnWizTerminate(NorvedexWizardContext mwctxManager);
        void OnWizPageInitialize(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppPage);
        void WizPageCheck(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppPage, out int intFlags);
        void OnWizNext(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppSourcePage, NorvedexPropertyPage mppTargetPage);
        void OnWizPrevious(NorvedexWizardContext mwctxManager, NorvedexPropertyPage objSourcePropertyPage,
            NorvedexPropertyPage mppTargetPage);
        void WizPageNextChange(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppSourcePage, string strTargetPageId);

        /// <summary>
        /// Marked Obsolete but still part of the contract, so implementers must still provide it.
        /// </summary>
        [Obsolete]
        void WizPagePreviousChange(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppSourcePage,
            string strTargetPageId);

        string WizPageValidate(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppSourcePage);
    }

    #endregion
}
