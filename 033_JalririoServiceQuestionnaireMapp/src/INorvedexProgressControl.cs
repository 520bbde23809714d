/*
 * Declares a disposable progress window contract: a gauge with current and maximum values, range
 * increments, nested sub-parts, status and text lines, icons, and an abort state.
 */
namespace Jalririo.Service.Questionnaire.Mapping
{
    using System;
    using Norvedex.Macro.Wrapper;
    using Norvedex.Macro.API;

    public interface INorvedexProgressControl : INorvedexWrapperObject, IDisposable
    {
        /// <summary>
        /// IsAborted is read-only, so the aborted state changes only through Abort or SetAbortFlag.
        /// </summary>
        bool IsAborted { get; }
        bool IsCancelable { get; set; }
        string Status { get; set; }
        string Text { get; set; }
        void Abort();
        void AddIcon(NorvedexId pictureId, int iconNumber);
        void Create();
        /// <summary>
        /// Ferme la fenêtre de contrôle.
        /// </summary>
        void Destroy();
        void EnterSubPart(int subPartLevel);
        void IncrementRange(int amount);
        void LeaveSubPart();
        void SetAbortFlag(bool abortFlag);
        void SetGauge(int current);
        void SetRange(int current, int max);
    }

}
