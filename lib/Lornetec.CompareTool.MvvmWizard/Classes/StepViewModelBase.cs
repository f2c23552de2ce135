using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Lornetec.CompareTool.MvvmWizard.Classes
{
    public class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A null name tells bindings that every property changed.</summary>
        public virtual void RaisePropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The view model of one wizard step; the wizard calls OnTransitedFrom before leaving it and
    /// OnTransitedTo on entering it.
    /// </summary>
    public abstract class StepViewModelBase : BindableBase
    {
        public TransitionController TransitionController { get; set; }

        public virtual Task OnTransitedTo(TransitionContext transitionContext)
        {
            return Task.CompletedTask;
        }

        public virtual Task OnTransitedFrom(TransitionContext transitionContext)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// One move between steps. TransitToStep starts as the requested step and may be changed by the
    /// step being left, which may also set AbortTransition to stay.
    /// </summary>
    public class TransitionContext
    {
        internal TransitionContext(Dictionary<int, string> stepIndices, Dictionary<string, object> sharedContext,
            int transitedFromStep, int transitToStep)
        {
            StepIndices = stepIndices;
            SharedContext = sharedContext;
            TransitedFromStep = transitedFromStep;
            TransitToStep = transitToStep;
        }

        /// <summary>Step index → the x:Name of its WizardStep.</summary>
        public Dictionary<int, string> StepIndices { get; }

        /// <summary>Values the steps hand on to each other, kept for the life of the wizard.</summary>
        public Dictionary<string, object> SharedContext { get; }

        public int TransitedFromStep { get; }

        public int TransitToStep { get; set; }

        public bool AbortTransition { get; set; }
    }

    public class WizardSettings
    {
        public static readonly WizardSettings Instance = new WizardSettings();

        /// <summary>Creates a step's view from WizardStep.ViewType.</summary>
        public Func<Type, object> ViewResolver { get; set; } = Activator.CreateInstance;
    }
}
