/*
 * Drives the first activation wizard step: the trial, purchase and activate commands and the
 * product key text each record an ActivationFlow choice, and OnTransitedFrom acts on that choice
 * when the wizard moves forward. Trial and purchase redirect the transition to the step whose
 * StepIndices name matches the flow, a product key choice runs Activate, and no choice aborts the
 * move. An ActivationDetails object is read from the shared context, or created if none is there,
 * and written back under the ActivationDetails key so later steps can see it. A key that failed
 * earlier, held in the notification state, replaces the typed key and locks the field.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Lornetec.Licensing;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.MvvmWizard.Classes;
using Lornetec.CompareTool.Notifications;
using Lornetec.WPF;
using log4net;
using Lornetec.Utilities.Windows;

namespace Lornetec.CompareTool.Activation
{
    public class InitialStepViewModel : BaseActivationStep
    {
        private bool isMaskFull;
        private bool _productKeyEnabled;
        private string _productKey;
        private readonly NotificationState _notificationState;
        private readonly SafeCommand _startTrialCmd;
        private readonly SafeCommand _purchaseCmd;
        private readonly SafeCommand _activateCmd;
        private ActivationFlow _activationFlow;

        public InitialStepViewModel(Validator validator, IDispatcherWrapper dispatcherWrapper, IDialogService dialogService,
             NotificationState notificationState) : base(validator, dispatcherWrapper, dialogService)
        {
            _notificationState = notificationState;
            _startTrialCmd = new SafeCommand(StartTrialCall);
            _purchaseCmd = new SafeCommand(PurchaseCall);
            // Activate is enabled only while the base validity check accepts the current
            // ProductKey text.
            _activateCmd = new SafeCommand(ActivateCall, () => IsProductKeyValid(ProductKey));
        }

        public SafeCommand StartTrialCmd => _startTrialCmd;

        public SafeCommand ActivateCmd => _activateCmd;

        public SafeCommand PurchaseCmd => _purchaseCmd;

        public bool ProductKeyEnabled
        {
            get => _productKeyEnabled;
            set
            {
                _productKeyEnabled = value;
                RaisePropertyChanged(nameof(ProductKeyEnabled));
            }
        }

        public string ProductKey
        {
            get => _productKey;
            set
            {
                // Any non-blank text switches the flow to ProductKey and blank text returns it to
                // InitialStep, so the text box alone decides whether leaving the step activates.
                if (!String.IsNullOrWhiteSpace(value))
                {
                    ActivationFlow = ActivationFlow.ProductKey;
                }
                else
                {
                    ActivationFlow = ActivationFlow.InitialStep;
                }

                _productKey = value;
                RaisePropertyChanged(nameof(ProductKey));
                // ActivateCmd is announced as well because its enabled state depends on the key
                // just stored.
                RaisePropertyChanged(nameof(ActivateCmd));
            }
        }

        public bool IsMaskFull
        {
            get => isMaskFull;
            set
            {
                isMaskFull = value;
                RaisePropertyChanged(nameof(IsMaskFull));
            }
        }

        private void ActivateCall()
        {
            // Each command records its flow before asking the transition controller to advance,
            // because OnTransitedFrom reads ActivationFlow to pick where to go.
            ActivationFlow = ActivationFlow.ProductKey;
            TransitionController.NextStepCommand.Execute(this);
        }

        public ActivationFlow ActivationFlow { get => _activationFlow; private set => _activationFlow = value; }

        private void PurchaseCall()
        {
            ActivationFlow = ActivationFlow.PurchaseStep;
            TransitionController.NextStepCommand.Execute(this);
        }

        private void StartTrialCall()
        {
            ActivationFlow = ActivationFlow.TrialStep;
            TransitionController.NextStepCommand.Execute(this);
        }

        public override Task OnTransitedTo(TransitionContext transitionContext)
        {
            // This starts from no choice, but the ProductKey assignments below run the setter,
            // which sets the flow again from whether the assigned text is blank, so null leaves it
            // at InitialStep.
            ActivationFlow = ActivationFlow.InitialStep;

            // With a failed key on record, the field shows a placeholder and is disabled, and
            // GetProductKey later submits the failed key instead of the placeholder text.
            if (!String.IsNullOrWhiteSpace(_notificationState.FailedKey))
            {
                ProductKey = NotificationHelper.ExpiredKeyPlaceholder;
                ProductKeyEnabled = false;
            }
            else
            {
                ProductKey = null;
                ProductKeyEnabled = true;
            }
            
            return base.OnTransitedTo(transitionContext);
        }

        public override async Task OnTransitedFrom(TransitionContext transitionContext)
        {
            // Only forward moves, including a move to the same index, are handled; a backward move
            // does nothing here, not even the base call.
            if (transitionContext.TransitToStep >= transitionContext.TransitedFromStep)
            {
                const string key = "ActivationDetails";

                transitionContext.SharedContext.TryGetValue("ActivationDetails", out var activationDetails);
                if (!(activationDetails is ActivationDetails details))
                {
                    details = new ActivationDetails();
                }

                switch (ActivationFlow)
                {
                    case ActivationFlow.TrialStep:
                        // The target index is found by matching the step name to the enum's text;
                        // First throws if no step has that name.
                        var trialKeyValue =
                            transitionContext.StepIndices.First(x => x.Value == ActivationFlow.TrialStep.ToString());
                        var trialKey = trialKeyValue.Key;
                        transitionContext.TransitToStep = trialKey;
                        break;
                    case ActivationFlow.PurchaseStep:
                        var order = transitionContext.StepIndices.First(x => x.Value == ActivationFlow.PurchaseStep.ToString());
                        var orderKey = order.Key;
                        transitionContext.TransitToStep = orderKey;
                        break;
                    case ActivationFlow.ProductKey:
                        await Activate(transitionContext, GetProductKey(), details);
                        break;
                    default:
                        // InitialStep means nothing was chosen, so the wizard stays on this step.
                        transitionContext.AbortTransition = true;
                        break;
                }

                // This stores under the same key the lookup used, so a new object created above
                // becomes visible to later steps.
                transitionContext.SharedContext[key] = details;

                await base.OnTransitedFrom(transitionContext);
            }
        }

        private string GetProductKey()
        {
            return !string.IsNullOrWhiteSpace(_notificationState.FailedKey) ? _notificationState.FailedKey : ProductKey;
        }
    }
}
