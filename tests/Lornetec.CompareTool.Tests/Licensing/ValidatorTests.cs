/*
 * Tests Validator activation in two ways. The first test resolves it from IocContainer with the
 * real LicensingModule and activates a key when no licence server can be reached. The second test
 * uses IssuingServer to activate and write a licence file, may edit that file or change the
 * fingerprint, and then checks what a new Validator concludes on startup. Machine supplies the
 * licence path, the fingerprint and the interval signals to both tests.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Autofac;
using LicenseServer;
using Lornetec.ExceptionHandling;
using Lornetec.Licensing;
using Lornetec.Licensing.v2;
using Lornetec.Utilities.Core.Ioc;
using Xunit;

namespace Lornetec.CompareTool.Tests.Licensing
{
    [Collection("IocContainer")]
    public class ValidatorTests
    {
        /// <summary>
        /// A new Machine for each test means each test gets its own GUID folder for the licence
        /// file.
        /// </summary>
        private readonly Machine _machine = new Machine();

        public ValidatorTests()
        {
            ProductInfoProvider.Setup(() => new ProductInfo { ProductId = "ElraVan.Tests" });
        }

        [Fact]
        public async Task RefusedActivationThroughTheRegisteredServerLeavesValidatorInactiveAndSaysWhy()
        {
            // The container is a shared singleton; the "IocContainer" collection keeps tests that
            // use it from running at the same time.
            IocContainer.Instance.LoadAndStart(new LicensingModule(), new MachineModule(_machine));
            var validator = IocContainer.Instance.Get<Validator>();
            bool changed = false;
            validator.ActivateChanged += (sender, args) => changed = true;

            var response = await validator.Activate("ABCDE-ABCDE-ABCDE-ABCDE-ABCDE", true);

            Assert.False(response.IsSuccess);
            Assert.Equal(ActivationErrorType.ServerUnavailable, response.ErrorType);
            Assert.Contains("licence server cannot be reached", response.FriendlyErrorMessage);
            Assert.False(validator.Activated);
            // A failed activation must not raise ActivateChanged and must not write a licence
            // file.
            Assert.False(changed);
            Assert.False(File.Exists(_machine.LicensePath));
            // The older two-argument Activate reports the same failure by throwing, with the same
            // friendly message.
            var legacy = Assert.Throws<LicenseValidationException>(() => validator.Activate("ElraVan.Tests", "KEY"));
            Assert.Equal(response.FriendlyErrorMessage, legacy.Message);
        }

        /// <summary>
        /// Cases: the licence is left as issued on the same machine, so it is active. The name in
        /// the file is edited, so it is inactive. The fingerprint is changed, so it is inactive.
        /// </summary>
        [Theory]
        [InlineData(false, false, true)]
        [InlineData(true, false, false)]
        [InlineData(false, true, false)]
        public async Task PersistedLicenceActivatesOnStartupOnlyAsIssuedAndForThisMachine(bool editByHand,
            bool otherMachine, bool activated)
        {
            var server = new IssuingServer();
            // Activating with IssuingServer writes the licence file to LicensePath, which the edit
            // below reads.
            Assert.True((await new Validator(server, server, _machine, _machine, _machine).Activate("KEY", true)).IsSuccess);
            if (editByHand)
            {
                // Changing "Ann" to "Bob" changes the validated name in the file, and
                // IssuingServer.VerifyActivation accepts only "Ann".
                File.WriteAllText(_machine.LicensePath, File.ReadAllText(_machine.LicensePath).Replace("Ann", "Bob"));
            }

            if (otherMachine)
            {
                _machine.Fingerprint = new[] { "other-machine", "other-user" };
            }

            var validator = new Validator(server, server, _machine, _machine, _machine);
            ActivationDetailsArgs reported = null;
            validator.ActivateChanged += (sender, args) => reported = args;
            // The test expects OnStartup to raise ActivateChanged before it returns, and always as
            // a silent report.
            validator.OnStartup();

            Assert.Equal(activated, validator.Activated);
            Assert.Equal(activated, reported.IsActive);
            Assert.True(reported.IsSilent);
        }

        /// <summary>The licence file, fingerprint and timer of a test machine.</summary>
        private class Machine : IPersistentLicensePathProvider, ISystemFingerprintProvider, IIntervalsEmitter
        {
            public string LicensePath { get; } =
                Path.Combine(Path.GetTempPath(), "Lornetec.Tests", Guid.NewGuid().ToString("N"), "Producer.license");

            public string[] Fingerprint { get; set; } = { "machine-guid", "user-sid" };

            public Machine()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LicensePath));
            }

            string IPersistentLicensePathProvider.Get() => LicensePath;

            string[] ISystemFingerprintProvider.Get() => Fingerprint;

            /// <summary>
            /// The signal stream never emits, so no periodic check fires during a test.
            /// </summary>
            public IObservable<Unit> Signals(DateTimeOffset start, TimeSpan interval) => Observable.Never<Unit>();
        }

        private class MachineModule : BaseIocModule
        {
            private readonly Machine _machine;

            public MachineModule(Machine machine)
            {
                _machine = machine;
            }

            public override void Register()
            {
                // One instance is registered as all three interfaces, so the licence path and
                // fingerprint stay the same however they are resolved.
                _container.Builder.RegisterInstance(_machine)
                    .As<IPersistentLicensePathProvider, ISystemFingerprintProvider, IIntervalsEmitter>();
            }
        }

        /// <summary>A licence server that issues a licence to Ann and confirms only that one.</summary>
        private class IssuingServer : ILicenseServerClient, IActivationVerifier
        {
            /// <summary>
            /// Every activation succeeds for "Ann" with activation string "signed-1".
            /// </summary>
            public Task<ServerResponse> Activate(string productId, string productKey, string[] fingerprint) =>
                Task.FromResult(new ServerResponse { IsSuccess = true, ValidatedName = "Ann", ActivationString = "signed-1" });

            public ServerResponse StartTrial(string productId, string email, string name) => null;

            /// <summary>
            /// Verify refuses everything. VerifyActivation accepts only the non-trial licence that
            /// Activate issues.
            /// </summary>
            public bool Verify(string activationString, string validatedName, bool isTrial, long? expires, string identifiers) => false;

            public bool VerifyActivation(LegacyActivation activation, string identifiers) =>
                activation.ValidatedName == "Ann" && activation.ActivationString == "signed-1" && !activation.IsTrial;
        }
    }
}
