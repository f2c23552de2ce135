/*
 * Drives the activation wizard and background activation through ProgramContainer, using either
 * the container's default licence client, which refuses, or the nested Server. Wizard builds the
 * four steps in order and a TransitionController whose callbacks append each shown step index, so
 * a test checks the navigation path as one sequence. HandleActivation puts one key in the setting
 * and one in each registry hive, runs the activation handler and then removes what it wrote. The
 * order in which Server receives keys therefore shows the order in which they are tried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using LicenseServer;
using Lornetec.CompareTool.Activation;
using Lornetec.CompareTool.MvvmWizard.Classes;
using Lornetec.CompareTool.Notifications;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing;
using Lornetec.Licensing.v2;
using Microsoft.Win32;
using Xunit;

namespace Lornetec.CompareTool.Tests.Jobs
{
    public class ActivationTests
    {
        /// <summary>
        /// Already upper case, so it comes back unchanged in the summary's ActivationDetails.
        /// </summary>
        public const string Key = "ABCDE-ABCDE-ABCDE-ABCDE-ABCDE";
        /// <summary>
        /// Carries the "Warn: " prefix that FakeDialogService adds, so it compares directly with
        /// Dialogs.Messages.
        /// </summary>
        private const string Refused = "Warn: The licence server cannot be reached from this build, so the product key could not be activated.";
        /// <summary>
        /// Vendor is kept apart from Vendor + KeyPath so that cleanup can delete it only in hives
        /// where it did not exist before.
        /// </summary>
        private const string Vendor = @"SOFTWARE\Lornetec", KeyPath = @"\CompareTool";

        /// <summary>
        /// The program with the given licence server (else the refusing stand-in).
        /// </summary>
        public static ProgramContainer Program(Server server = null)
        {
            // One Server object serves both interfaces, so the keys it records and the licence
            // path it gives belong together; the replace action runs after the module's own
            // registrations, so these win.
            return server == null ? new ProgramContainer() : new ProgramContainer(builder =>
                builder.RegisterInstance(server).As<ILicenseServerClient, IPersistentLicensePathProvider>());
        }

        [Fact]
        public async Task WizardWarnsOfTheRefusalAndStaysThenMovesToTrialAndBack()
        {
            using (var program = Program())
            {
                var (wizard, steps, shown) = await Wizard(program);
                var initial = (InitialStepViewModel)steps[0];
                var trial = (TrialStepViewModel)steps[1];

                // Start and Next leave only step 0 recorded, and the refused activation adds
                // nothing, so the wizard stays on the initial step.
                await wizard.Next();
                initial.ProductKey = Key;
                initial.ActivateCmd.Execute(null);
                Assert.Equal(new[] { 0 }, shown);

                initial.StartTrialCmd.Execute(null);
                trial.ProductKey = Key;
                // The trial step's Next also activates the key; when refused, it warns and stays
                // on step 1, so Back returns to 0.
                trial.NextCmd.Execute(null);
                trial.BackCmd.Execute(null);
                Assert.Equal(new[] { 0, 1, 0 }, shown);
                Assert.NotNull(trial.ActivationDetails);
                // One warning per refused attempt, one from the initial step and one from the
                // trial step.
                Assert.Equal(new[] { Refused, Refused }, program.Dialogs.Messages);
                Assert.False(program.Get<Validator>().Activated);
            }
        }

        [Fact]
        public async Task WizardActivatesTheFailedKeyAndJumpsToTheSummaryWithItsDetails()
        {
            using (var program = Program(new Server()))
            {
                // Set before the wizard is built, the failed key is activated while the step shows
                // only the locked expired-key placeholder.
                program.Get<NotificationState>().FailedKey = Key;
                var (wizard, steps, shown) = await Wizard(program);
                var initial = (InitialStepViewModel)steps[0];
                var summary = (SummaryStepViewModel)steps[3];
                bool? silent = null;
                // Keeps IsSilent of the latest ActivateChanged, so the asserts below see
                // activation and finish separately.
                program.Get<Validator>().ActivateChanged += (sender, args) => silent = args.IsSilent;

                Assert.Equal((NotificationHelper.ExpiredKeyPlaceholder, false), (initial.ProductKey, initial.ProductKeyEnabled));
                initial.ActivateCmd.Execute(null);
                // A success skips trial and purchase, going from index 0 straight to the summary
                // at 3.
                Assert.Equal(new[] { 0, 3 }, shown);
                Assert.Equal((Key, "Ann", "Full", "No use limit"),
                    (summary.ActivationDetails.ProductKey, summary.LicensedTo, summary.LicensedType, summary.ExpiresAt));
                Assert.True(silent);

                summary.FinishCmd.Execute(null);
                Assert.False(silent);
                Assert.Equal(-1, shown[shown.Count - 1]);
                // Previous after finishing shows step 0 again, not the summary.
                await wizard.Previous();
                Assert.Equal(0, shown[shown.Count - 1]);
            }
        }

        [Fact]
        public void BackgroundActivationTriesTheSettingThenCurrentUserThenMachineKey()
        {
            var server = new Server { Refusal = ServerError.InvalidKey };
            using (var program = Program(server))
            {
                var balloons = HandleActivation(program, "ccccc", "aaaaa", "bbbbb");

                // Each refused key leads on to the next, in the order setting, current user, local
                // machine, and each is sent upper-cased: "ccccc" arrives as "CCCCC".
                Assert.Equal(new[] { "CCCCC", "AAAAA", "BBBBB" }, server.Keys);
                Assert.Equal(new[] { "ActivationError: Failed activation using track key", "ActivationError: Failed activation using track key" },
                    balloons);
                Assert.Equal(new[] { "Terms" }, program.Windows.Opened);
            }
        }

        [Fact]
        public void RevokedKeyStopsTheScanAndIsMarkedFailed()
        {
            var server = new Server { Refusal = ServerError.Revoked };
            using (var program = Program(server))
            {
                var balloons = HandleActivation(program, "aaaaa", "bbbbb", "ccccc");

                // A revoked key ends the scan at once, so the later keys are never sent; the
                // revoked key is reported through SetFailedKey.
                Assert.Equal(new[] { "AAAAA" }, server.Keys);
                Assert.Equal(new[] { "Failed key: AAAAA", "ActivationError: Revoked", "ActivationError: Revoked" }, balloons);
                Assert.Equal(new[] { "Terms" }, program.Windows.Opened);
            }
        }

        /// <summary>Runs background activation with keys in the setting, HKCU and HKLM (Mono emulates the registry).</summary>
        private static List<string> HandleActivation(ProgramContainer program, string setting, string user, string machine)
        {
            Settings.UserKey.Value = setting;
            var hives = new Dictionary<RegistryKey, string> { [Registry.CurrentUser] = user, [Registry.LocalMachine] = machine };
            // Hives that had no vendor key before the test are listed, so cleanup deletes that key
            // only there and leaves a pre-existing one alone.
            var created = hives.Keys.Where(hive => hive.OpenSubKey(Vendor) == null).ToList();
            try
            {
                foreach (var hive in hives)
                {
                    using (var key = hive.Key.CreateSubKey(Vendor + KeyPath))
                    {
                        key.SetValue("UserKey", hive.Value);
                    }
                }

                program.Get<IActivationHandler>().HandleActivation();
                return program.Notifications.Balloons;
            }
            finally
            {
                foreach (var hive in hives.Keys)
                {
                    // With false, a subkey that is already gone raises no exception.
                    hive.DeleteSubKey(Vendor + KeyPath, false);
                    if (created.Contains(hive))
                    {
                        hive.DeleteSubKey(Vendor, false);
                    }
                }
            }
        }

        /// <summary>The activation wizard's steps as ActivationWizardWindow.xaml lists them; shown records each step shown, -1 on finish.</summary>
        private static async Task<(TransitionController, StepViewModelBase[], List<int>)> Wizard(ProgramContainer program)
        {
            // The order must match the names below, because the controller reaches a step by its
            // index.
            var steps = new StepViewModelBase[]
            {
                program.Get<InitialStepViewModel>(), program.Get<TrialStepViewModel>(),
                program.Get<PurchaseStepViewModel>(), program.Get<SummaryStepViewModel>()
            };
            var shown = new List<int>();
            var wizard = new TransitionController(new[] { "InitialStep", "TrialStep", "PurchaseStep", "SummaryStep" },
                i => steps[i], shown.Add, () => shown.Add(-1));
            await wizard.Start();
            return (wizard, steps, shown);
        }

        /// <summary>
        /// A licence server that issues Ann a full licence unless Refusal is set, and confirms an
        /// activation only when Confirms; the licence is kept in a temp folder.
        /// </summary>
        public sealed class Server : ILicenseServerClient, IPersistentLicensePathProvider
        {
            public readonly List<string> Keys = new List<string>();
            /// <summary>
            /// A GUID folder per Server keeps each test's licence file apart.
            /// </summary>
            public readonly string Licence = Path.Combine(Path.GetTempPath(), "Lornetec.Tests", Guid.NewGuid().ToString("N"), "Producer.license");

            public Server()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Licence));
            }

            public ServerError Refusal { get; set; }

            public bool Confirms { get; set; }

            public Task<ServerResponse> Activate(string productId, string productKey, string[] fingerprint)
            {
                Keys.Add(productKey);
                // Any refusal's Message is the enum name, which is why a revoked key shows as
                // "ActivationError: Revoked" in the balloons.
                return Task.FromResult(Refusal == ServerError.None
                    ? new ServerResponse { IsSuccess = true, ValidatedName = "Ann", ActivationString = "signed" }
                    : new ServerResponse { Error = Refusal, Message = Refusal.ToString() });
            }

            public ServerResponse StartTrial(string productId, string email, string name) => null;

            /// <summary>
            /// Confirms stays false unless a test sets it, so stored licences fail verification by
            /// default.
            /// </summary>
            public bool Verify(string activationString, string validatedName, bool isTrial, long? expires, string identifiers) => Confirms;

            public string Get() => Licence;
        }
    }
}
