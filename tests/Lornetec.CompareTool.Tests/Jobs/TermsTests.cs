/*
 * Tests the terms dialog's accept and decline paths, with Program from ActivationTests and the
 * fake dialog service. The Terms helper builds the view model and counts how often it asks for its
 * window to close. Acceptance must close once, store the acceptance and lead on to activation.
 * Declining must ask first and close only when the user answers yes.
 */
using System;
using Lornetec.CompareTool.TermsAndConditions;
using Lornetec.Licensing;
using Xunit;
using static Lornetec.CompareTool.Tests.Jobs.ActivationTests;

namespace Lornetec.CompareTool.Tests.Jobs
{
    /// <summary>
    /// TermsAndConditionsDialogService holds its window (and builds the HTML inside Launch), so the
    /// view model is made as it makes it, and FakeWindows raises the acceptance as it does on close.
    /// </summary>
    public class TermsTests
    {
        [Fact]
        public void AcceptStoresTheTermsAndContinuesToActivation()
        {
            using (var program = Program())
            {
                // Launch opens the Terms window, so the acceptance below continues from it to
                // Activation.
                program.Get<MainUiLauncher>().Launch();
                var (terms, closed) = Terms(program);

                terms.AcceptCommand.Execute(null);
                // The fake raises acceptance as the closing window would, which opens Activation
                // next.
                program.Windows.AcceptTerms();

                Assert.True(terms.IsAccepted);
                Assert.Equal(1, closed());
                Assert.True(program.Get<ISettingsFacade>().WasTcAccepted);
                Assert.Equal(new[] { "Terms", "Activation" }, program.Windows.Opened);
                Assert.False(program.Get<Validator>().Activated);
            }
        }

        [Fact]
        public void DeclineAsksFirstAndClosesOnlyOnYes()
        {
            using (var program = Program())
            {
                var (terms, closed) = Terms(program);

                // The first decline gets the fake's default answer, which is not yes, so the
                // dialog asks but stays open.
                terms.DeclineCommand.Execute(null);
                Assert.Equal(0, closed());
                program.Dialogs.Answer = true;
                terms.DeclineCommand.Execute(null);

                Assert.Equal(1, closed());
                // Both declines asked first, once each.
                Assert.Equal(2, program.Dialogs.Messages.FindAll(m => m.StartsWith("Ask: ")).Count);
                Assert.False(terms.IsAccepted);
                Assert.False(program.Get<ISettingsFacade>().WasTcAccepted);
            }
        }

        private static (TermsAndConditionsViewModel, Func<int>) Terms(ProgramContainer program)
        {
            int closed = 0;
            var terms = new TermsAndConditionsViewModel(program.Dialogs);
            terms.CloseWindowEventHandler += (sender, args) => closed++;
            // The returned function reads the captured counter, so it gives the live number of
            // close requests each time it is called.
            return (terms, () => closed);
        }
    }
}
