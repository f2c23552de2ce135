using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Lornetec.WPF;

namespace Lornetec.CompareTool.MvvmWizard.Classes
{
    /// <summary>
    /// Moves a wizard between its steps: Next asks the current step (OnTransitedFrom), then enters
    /// the next step or the one the step chose; Previous returns to the step the wizard came from.
    /// </summary>
    public class TransitionController
    {
        private readonly Dictionary<int, string> _stepIndices;
        private readonly Dictionary<string, object> _sharedContext = new Dictionary<string, object>();
        private readonly Stack<int> _history = new Stack<int>();
        private readonly Func<int, StepViewModelBase> _stepAt;
        private readonly Action<int> _show;
        private StepViewModelBase _current;
        private int _index = -1;

        /// <param name="stepNames">The steps' names in order.</param>
        /// <param name="stepAt">Gives the view model of the step at an index.</param>
        /// <param name="show">Shows the step at an index, once it has been entered.</param>
        /// <param name="finish">Ends the wizard.</param>
        public TransitionController(IList<string> stepNames, Func<int, StepViewModelBase> stepAt, Action<int> show,
            Action finish)
        {
            _stepIndices = Enumerable.Range(0, stepNames.Count).ToDictionary(i => i, i => stepNames[i]);
            _stepAt = stepAt;
            _show = show;
            NextStepCommand = new SafeCommand(async () => await Next());
            PreviousStepCommand = new SafeCommand(async () => await Previous());
            FinishCommand = new SafeCommand(finish);
        }

        public ICommand NextStepCommand { get; }

        public ICommand PreviousStepCommand { get; }

        public ICommand FinishCommand { get; }

        public Task Start()
        {
            return Enter(new TransitionContext(_stepIndices, _sharedContext, -1, 0));
        }

        public Task Next()
        {
            return Move(_index + 1, true);
        }

        public Task Previous()
        {
            return _history.Count == 0 ? Task.CompletedTask : Move(_history.Peek(), false);
        }

        private async Task Move(int target, bool forward)
        {
            var context = new TransitionContext(_stepIndices, _sharedContext, _index, target);
            await _current.OnTransitedFrom(context);
            if (context.AbortTransition || context.TransitToStep == _index || !_stepIndices.ContainsKey(context.TransitToStep))
            {
                return;
            }

            if (forward)
            {
                _history.Push(_index);
            }
            else
            {
                _history.Pop();
            }

            await Enter(context);
        }

        private async Task Enter(TransitionContext context)
        {
            _index = context.TransitToStep;
            _current = _stepAt(_index);
            _current.TransitionController = this;
            await _current.OnTransitedTo(context);
            // Views bound before the step was entered read its new state.
            _current.RaisePropertyChanged();
            _show(_index);
        }
    }
}
