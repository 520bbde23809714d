/*
 * Wraps two native objects. The progress control forwards every member straight to the native bar.
 * The wizard context forwards Mode and calls Create by name. RealNorvedexProgressControl passes
 * the bar to its base constructor and also keeps it in its own settable property, which all of its
 * members use.
 */
using Norvedex.Macro.API;
using Norvedex.Macro.API.Utils;

namespace Jalririo.Service.Questionnaire.Mapping
{
    internal class RealNorvedexProgressControl : RealNorvedexWrapperObject, INorvedexProgressControl
    {
        /// <summary>
        /// The constructor sets this to the same object it passes to the base. Assigning a
        /// different bar later redirects every member below, but the object held by the base stays
        /// the same.
        /// </summary>
        public NorvedexProgressControl RealProgressBar { get; set; }
        public bool IsAborted
        {
            get { return this.RealProgressBar.IsAborted; }
        }

        public bool IsCancelable
        {
            get { return this.RealProgressBar.IsCancelable; }
            set { this.RealProgressBar.IsCancelable = value; }
        }

        public string Status
        {
            get { return this.RealProgressBar.Status; }
            set { this.RealProgressBar.Status = value; }
        }

        public string Text
        {
            get { return this.RealProgressBar.Text; }
            set { this.RealProgressBar.Text = value; }
        }

        public RealNorvedexProgressControl(NorvedexProgressControl progressbar) : base(progressbar)
        {
            this.RealProgressBar = progressbar;
        }

        public void Abort()
        {
            this.RealProgressBar.Abort();
        }

        public void AddIcon(NorvedexId pictureId, int iconNumber)
        {
            this.RealProgressBar.AddIcon(pictureId, iconNumber);
        }

        public void Create()
        {
            this.RealProgressBar.Create();
        }

        public void Destroy()
        {
            this.RealProgressBar.Destroy();
        }

        public void EnterSubPart(int subPartLevel)
        {
            // EnterSubPart and LeaveSubPart are forwarded separately and the wrapper keeps no
            // depth count, so the caller must pair them.
            this.RealProgressBar.EnterSubPart(subPartLevel);
        }

        public void IncrementRange(int amount)
        {
            this.RealProgressBar.IncrementRange(amount);
        }

        public void LeaveSubPart()
        {
            this.RealProgressBar.LeaveSubPart();
        }

        public void SetAbortFlag(bool abortFlag)
        {
            this.RealProgressBar.SetAbortFlag(abortFlag);
        }

        public void SetGauge(int current)
        {
            this.RealProgressBar.SetGauge(current);
        }

        public void SetRange(int current, int max)
        {
            this.RealProgressBar.SetRange(current, max);
        }
    }

    internal class RealWizardContext : RealNorvedexWrapperObject, INorvedexWizardContext
    {
        /// <summary>
        /// Unlike the progress control, this casts the base wrapper's object on each access instead
        /// of keeping a typed field.
        /// </summary>
        private NorvedexWizardContext RealWizard { get { return (NorvedexWizardContext)this.RealWrapperObject; } }

        public RealWizardContext(NorvedexWizardContext realWizard) : base(realWizard)
        {
        }

        public Norvedex.Macro.API.Enums.WizardCreateMode Mode
        {
            get { return RealWizard.Mode; }
            set { RealWizard.Mode = value; }
        }

        public object Create()
        {
            // Create is invoked by name through InvokeFunction with a double result type, and the
            // double is returned boxed as object.
            return this.InvokeFunction<double>("Create");
        }
    }
}
