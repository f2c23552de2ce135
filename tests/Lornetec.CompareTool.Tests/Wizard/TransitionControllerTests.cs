/*
 * Tests TransitionController over three test steps whose OnTransitedFrom runs an action set by the
 * test. The controller records each shown index in _shown and is started in the constructor. The
 * tests check that an aborted transition stays put, and that a redirect set by a step jumps to its
 * target and is undone by Previous.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lornetec.CompareTool.MvvmWizard.Classes;
using Xunit;

namespace Lornetec.CompareTool.Tests.Wizard
{
    public class TransitionControllerTests
    {
        private readonly Step[] _steps = { new Step(), new Step(), new Step() };
        private readonly TransitionController _controller;
        private int _shown = -1;

        public TransitionControllerTests()
        {
            // The steps are looked up by index, and _shown records each step the controller shows.
            _controller = new TransitionController(new[] { "First", "Second", "Third" }, i => _steps[i], i => _shown = i, () => { });
            _controller.Start().Wait();
        }

        [Fact]
        public async Task AStepThatAbortsStays()
        {
            _steps[0].Leaving = context => context.AbortTransition = true;

            await _controller.Next();

            Assert.Equal(0, _shown);
        }

        [Fact]
        public async Task AStepThatSetsTransitToStepJumpsThereAndBackReturnsToIt()
        {
            int requestedFrom = -1, requested = -1, backFrom = -1, back = -1;
            _steps[0].Leaving = context =>
            {
                (requestedFrom, requested) = (context.TransitedFromStep, context.TransitToStep);
                // StepIndices maps each index to its name, so "Third" resolves to 2.
                context.TransitToStep = context.StepIndices.First(x => x.Value == "Third").Key;
            };
            _steps[2].Leaving = context => (backFrom, back) = (context.TransitedFromStep, context.TransitToStep);

            await _controller.Next();
            Assert.Equal(2, _shown);
            Assert.Same(_controller, _steps[2].TransitionController);
            // Before the redirect, Next from step 0 was heading for step 1.
            Assert.Equal((0, 1), (requestedFrom, requested));

            await _controller.Previous();
            Assert.Equal(0, _shown);
            // Previous from step 2 goes back to step 0, where the jump started, not to step 1.
            Assert.Equal((2, 0), (backFrom, back));
        }

        private class Step : StepViewModelBase
        {
            public Action<TransitionContext> Leaving { get; set; } = context => { };

            public override Task OnTransitedFrom(TransitionContext transitionContext)
            {
                Leaving(transitionContext);
                return Task.CompletedTask;
            }
        }
    }
}
