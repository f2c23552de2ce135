/*
 * Runs the purchase activation step. It offers commands to copy the purchase web address or open
 * it, and it also opens the address about two seconds after the step is shown. Moving back
 * redirects to the initial step by name. Moving forward tries to activate with the entered key and
 * skips the base handling when Activate reports true.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Lornetec.Licensing;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.MvvmWizard.Classes;
using Lornetec.WPF;
using log4net;
using Lornetec.Utilities.Windows;

namespace Lornetec.CompareTool.Activation
{
    public class PurchaseStepViewModel : BaseActivationStep
    {
        private readonly SafeCommand _copyCmd;
        private readonly SafeCommand _goCmd;
        private bool isMaskFull = false;
        private ActivationDetails _activationDetails;

        public PurchaseStepViewModel(Validator validator, IDispatcherWrapper dispatcherWrapper,
            IDialogService dialogService) : base(validator, dispatcherWrapper, dialogService)
        {
            _copyCmd = new SafeCommand(CopyAction);
            _goCmd = new SafeCommand(Go);
        }

        public SafeCommand CopyCmd => _copyCmd;

        public SafeCommand GoCmd => _goCmd;

        public string BuyWebAddress => "https://shop.example/buy";

        public bool IsMaskFull
        {
            get => isMaskFull;
            set
            {
                isMaskFull = value;
                RaisePropertyChanged(nameof(IsMaskFull));
            }
        }

        public ActivationDetails ActivationDetails { get => _activationDetails; private set => _activationDetails = value; }

        private void CopyAction()
        {
            Clipboard.SetText(BuyWebAddress);
        }

        private void Go()
        {
            ActivationHelper.OpenOrderWebpage(BuyWebAddress);
        }

        public override Task OnTransitedTo(TransitionContext transitionContext)
        {
            // The as cast leaves this null if the stored value is not an ActivationDetails.
            ActivationDetails =
                transitionContext.SharedContext["ActivationDetails"] as ActivationDetails;
            ProductKey = null;

            var result = base.OnTransitedTo(transitionContext);

            // This task is not awaited, so entering the step completes at once and the page opens
            // about two seconds later in a continuation.
            Task.Delay(2000).ContinueWith(a => Go());

            return result;
        }

        public override async Task OnTransitedFrom(TransitionContext transitionContext)
        {
            if (transitionContext.TransitToStep < transitionContext.TransitedFromStep)
            {
                // A backward move returns to the step named InitialStep in StepIndices, not to the
                // previous index.
                var key = transitionContext.StepIndices.First(x => x.Value == ActivationFlow.InitialStep.ToString()).Key;
                transitionContext.TransitToStep = key;
                await base.OnTransitedFrom(transitionContext);
            }
            else
            {
                // A true result ends the handler without the base transition-from logic; a false
                // result falls through to it.
                if (await Activate(transitionContext, ProductKey, null))
                {
                    return;
                }

                await base.OnTransitedFrom(transitionContext);
            }
        }
    }
}
