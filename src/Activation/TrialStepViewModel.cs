/*
 * Drives the trial-licence wizard step, letting the user copy the trial page address or open it in
 * a browser. On arrival it reads activation details from the wizard's shared context and clears
 * any earlier product key. On leaving forward it tries activation with the current key and defers
 * to the base leave logic only when that activation fails.
 */
using System.Threading.Tasks;
using System.Windows;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.MvvmWizard.Classes;
using Lornetec.Licensing;
using Lornetec.Utilities.Windows;
using Lornetec.WPF;

namespace Lornetec.CompareTool.Activation
{
    public class TrialStepViewModel : BaseActivationStep
    {
        private bool isMaskFull;
        private readonly SafeCommand copyCmd;
        private readonly SafeCommand goCmd;
        private ActivationDetails activationDetails;

        public TrialStepViewModel(
            Validator validator, IDispatcherWrapper dispatcherWrapper, IDialogService dialogService)
            : base(validator, dispatcherWrapper, dialogService)
        {
            // Both commands are built once and reused on every property read.
            copyCmd = new SafeCommand(Copy);
            goCmd = new SafeCommand(Go);
        }

        public SafeCommand CopyCmd => copyCmd;

        public SafeCommand GoCmd => goCmd;

        public string TrialWebAddress => "https://lornetec.com/compare/trial?tool=wpf";

        public bool IsMaskFull
        {
            get => isMaskFull;
            set
            {
                isMaskFull = value;
                // Raised on every set, even when the value does not change.
                RaisePropertyChanged(nameof(IsMaskFull));
            }
        }

        public ActivationDetails ActivationDetails
        {
            get => activationDetails;
            private set => activationDetails = value;
        }

        private void Copy()
        {
            Clipboard.SetText(TrialWebAddress);
        }

        private void Go()
        {
            ActivationHelper.OpenOrderWebpage(TrialWebAddress);
        }
        
        public override Task OnTransitedTo(TransitionContext transitionContext)
        {
            ActivationDetails =
                transitionContext.SharedContext[ActivationDialogHelper.ActivationDetailsKey] as
                    ActivationDetails;

            // Each visit starts without a key, so one typed on an earlier pass is not reused.
            ProductKey = null;

            return base.OnTransitedTo(transitionContext);
        }

        public override async Task OnTransitedFrom(TransitionContext transitionContext)
        {
            // An equal step index counts as forward. Short-circuiting means moving back skips both
            // activation and the base call. Moving forward calls Activate, and the base runs only
            // if it returns false.
            if (transitionContext.TransitToStep >= transitionContext.TransitedFromStep &&
                !await Activate(transitionContext, ProductKey))
                await base.OnTransitedFrom(transitionContext);
        }
    }
}
