/*
 * Tests the tray icon view model. Before activation, its click and menu commands go through the
 * launcher, which opens Terms, Activation or Settings as the terms and activation state allow.
 * After activation, it raises property changes for its tooltip and visible states, and a click
 * opens the selector.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lornetec.Licensing;
using Xunit;
using static Lornetec.CompareTool.Tests.Jobs.ActivationTests;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class TrayTests
    {
        [Fact]
        public void TrayOffersActivationAndItsCommandsGoThroughTheLauncher()
        {
            using (var program = Program())
            {
                var tray = program.Get<NotifyIconViewModel>();

                // The click comes before the terms are accepted and opens Terms; each command
                // after opens Activation, because no key is active, except Settings.
                tray.ClickCommand.Execute(null);
                Settings.TcHasBeenAccepted.Value = true;
                tray.LaunchActivatorCommand.Execute(null);
                tray.LaunchSelectorCommand.Execute(null);
                tray.LaunchSettingsCommand.Execute(null);

                Assert.Equal(new[] { "Terms", "Activation", "Activation", "Settings" }, program.Windows.Opened);
                Assert.Equal((Localization.TrayIconNotActivatedTooltipMsg, true, false),
                    (tray.ToolTip, tray.ActivateStateVisible, tray.CompareStateVisible));
                Assert.False(program.Get<Validator>().Activated);
            }
        }

        [Fact]
        public async Task ActivationTurnsTheTrayToComparing()
        {
            using (var program = Program(new Server()))
            {
                Settings.TcHasBeenAccepted.Value = true;
                var tray = program.Get<NotifyIconViewModel>();
                var changed = new List<string>();
                tray.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);

                // Activation raises the three tray property changes in this exact order and stores
                // the key as the old input license.
                await program.Get<Validator>().Activate(Key, true);
                tray.ClickCommand.Execute(null);

                Assert.Equal(new[] { nameof(tray.ToolTip), nameof(tray.CompareStateVisible), nameof(tray.ActivateStateVisible) }, changed);
                Assert.Equal((Localization.TrayIconTooltipMsg, false, true),
                    (tray.ToolTip, tray.ActivateStateVisible, tray.CompareStateVisible));
                Assert.Equal(Key, Settings.OldInputLicense.Value);
                Assert.Equal(new[] { "Selector" }, program.Windows.Opened);
            }
        }
    }
}
