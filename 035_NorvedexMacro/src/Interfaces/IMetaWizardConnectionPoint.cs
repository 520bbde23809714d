/*
 * Declares the same wizard callback set as IMetaWizard, with matching signatures, plus OnCommand.
 * Out flags, the string validation result and the string target page ids keep the same shape.
 */
using System;
using Norvedex.Macro.API.Utils;

namespace Norvedex.Macro.Interfaces
{
    #region Types publics

    #endregion Types publics

    #region Types Delegues

    public interface IMetaWizardConnectionPoint
    {
        /// <summary>
        /// The only member not found in IMetaWizard. It passes a standard property page rather than
        /// a NorvedexPropertyPage, together with two integer codes.
        /// </summary>
        void OnCommand(NorvedexPropertyPageStandard paramNorvedexPropertyPageStandard, int notification, int command);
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
        /// Obsolete as in IMetaWizard, yet still required of every implementer.
        /// </summary>
        [Obsolete]
        void WizPagePreviousChange(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppSourcePage,
            string strTargetPageId);

        string WizPageValidate(NorvedexWizardContext mwctxManager, NorvedexPropertyPage mppSourcePage);
    }

    #endregion Types Delegues
}
