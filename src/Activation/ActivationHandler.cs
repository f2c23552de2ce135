/*
 * Finds stored license keys, tries to activate with them at startup, and decides whether to open
 * the main window. GetLicenseKeysFromStorage collects up to three keys: the settings value, then
 * the current-user registry, then the local-machine registry. Each read is guarded on its own, so
 * one failing source does not stop the others. HandleActivation passes the list to
 * AttemptAnyActivations, which calls the validator once per distinct key and stops at the first
 * success or revoked license. Failures are reported through the notification manager.
 */
using Lornetec.ExceptionHandling;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Lornetec.CompareTool.Notifications;
using Lornetec.Licensing;

namespace Lornetec.CompareTool.Activation
{
    public class ActivationHandler : IActivationHandler
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        private readonly Validator validator;
        private readonly INotificationManager notificationManager;
        private readonly MainUiLauncher mainUi;

        public ActivationHandler(
            Validator validator,
            INotificationManager notificationManager, 
            MainUiLauncher mainUiLauncher)
        {
            this.validator = validator;
            this.notificationManager = notificationManager;
            this.mainUi = mainUiLauncher;
        }
        
        /// <summary>
        /// The main UI is launched when no key is found or when no attempt succeeds. The Activated
        /// check at the end runs in every case, apart from those branches.
        /// </summary>
        public void HandleActivation()
        {
            List<ProductKeyPair> productKeyPairs = GetLicenseKeysFromStorage().ToList();

            if (productKeyPairs.Any())
            {
                // GetAwaiter().GetResult() blocks until the attempts finish and rethrows an
                // exception unwrapped rather than as an AggregateException. Exceptions for single
                // keys are already caught inside the loop.
                var result = AttemptAnyActivations(productKeyPairs).GetAwaiter().GetResult();

                if (!result)
                {
                    mainUi.Launch();
                }
            }
            else
            {
                mainUi.Launch();
            }
            
            if (validator.Activated)
            {
                notificationManager.ShowBalloonMessage("You are using a trial version", "Trial", NotificationType.Info);
                mainUi.Launch();
            }
        }

        /// <summary>
        /// Tries keys in list order and returns true only on the first successful activation. A
        /// revoked license ends the loop at once, marks the key as failed and shows its own
        /// message. Other error results are only logged, and the next key is tried.
        /// </summary>
        private async Task<bool> AttemptAnyActivations(List<ProductKeyPair> productKeyPairs)
        {
            // The scanners upper-case every key. So the same key stored in two places with
            // different case, such as "ab-12" and "AB-12", is validated only once.
            var keysAlreadyValidated = new List<string>();

            foreach (var productKeyPair in productKeyPairs) {
                var policyType = productKeyPair.PolicyType;
                var productKey = productKeyPair.ProductKey;

                try
                {
                    if (keysAlreadyValidated.Contains(productKey)) {
                        Log.Debug($"Skipping already validated key for {policyType}");
                    } else {
                        // The key is recorded before the call, so a key whose activation throws is
                        // not retried later in the list.
                        keysAlreadyValidated.Add(productKey);
                        Log.Debug($"Attempting License Key track activation");
                        var activationResult = await validator.Activate(productKey, false);

                        if (activationResult.IsSuccess)
                        {
                            CleanupAfterSuccessfulActivation();
                            return true;
                        }
                        else if (activationResult.ErrorType == ActivationErrorType.RevokedLicense)
                        {
                            notificationManager.SetFailedKey(productKey);
                            HandleErrorInActivation(activationResult.FriendlyErrorMessage);
                            return false;
                        }
                        
                        Log.Warn($"Activation tracked ended with error: {activationResult.FriendlyErrorMessage}");
                    }
                }
                catch (Exception ex)
                {
                    // An exception for one key is logged and published, then the loop moves on to
                    // the next key instead of stopping.
                    Log.Error($"Error in background activation with product key", ex);
                    ExceptionsPubSub.Instance.RequestHandling(ex);
                }
            }
            // Reached only when no key succeeded and none was revoked, so the generic message
            // replaces any per-key error text.
            HandleErrorInActivation("Failed activation using track key");
            return false;
        }
        

        private void CleanupAfterSuccessfulActivation()
        {
            notificationManager.CleanupState();
        }

        /// <summary>
        /// Shows the message as a balloon and also pushes it as an activation notification change,
        /// both with the same fixed caption.
        /// </summary>
        private void HandleErrorInActivation(string errorMessage)
        {          
            string message = "ActivationError";

            notificationManager.ShowBalloonMessage(errorMessage, message, NotificationType.Error);
            notificationManager.TriggerActivationNotificationChange(errorMessage, message, NotificationType.Error);
        }

        /// <summary>
        /// The order of results sets the order of activation attempts. Blank or whitespace values
        /// are skipped, so the list holds zero to three pairs.
        /// </summary>
        private IEnumerable<ProductKeyPair> GetLicenseKeysFromStorage()
        {
            var results = new List<ProductKeyPair>();

            // First we scan registries to find a license key

            // Try manual registry (for manual installation)
            try
            {
                string manualRegistryKeyStr = ScanManualRegistryForKey();

                if (!String.IsNullOrWhiteSpace(manualRegistryKeyStr))
                {
                    var pair = new ProductKeyPair(manualRegistryKeyStr, PolicyType.Manual);
                    results.Add(pair);
                }
            }
            catch (UnauthorizedAccessException eoa)
            {
                Log.Error("Unauthorized access - cannot check for manual registry license key", eoa);
                ExceptionsPubSub.Instance.RequestHandling(eoa);
            }
            catch (Exception ex)
            {
                Log.Error("Failure when scanning manual registy location for license key", ex);
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }

            // Try current user registry.
            try
            {
                string currentUserRegistryKeyStr = ScanCurrentUserRegistryForKey();

                if (!String.IsNullOrWhiteSpace(currentUserRegistryKeyStr))
                {
                    var pair = new ProductKeyPair(currentUserRegistryKeyStr, PolicyType.CurrentUser);
                    results.Add(pair);
                }
            }
            catch (UnauthorizedAccessException eoa)
            {
                Log.Error("Unauthorized access - cannot check for current user registry license key", eoa);
                ExceptionsPubSub.Instance.RequestHandling(eoa);
            }
            catch (Exception ex)
            {
                Log.Error("Failure when scanning current user registy location for license key", ex);
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }

            // Try local machine registry.
            try
            {
                string localMachineRegistryKeyStr = ScanLocalMachineRegistryForKey();

                if (!String.IsNullOrWhiteSpace(localMachineRegistryKeyStr))
                {
                    var pair = new ProductKeyPair(localMachineRegistryKeyStr, PolicyType.LocalMachine);
                    results.Add(pair);
                }
            }
            catch (UnauthorizedAccessException eoa)
            {
                Log.Error("Unauthorized access - cannot check for local machine registery license key", eoa);
                ExceptionsPubSub.Instance.RequestHandling(eoa);
            }
            catch (Exception ex)
            {
                Log.Error("Failure when scanning local macine registy location for license key", ex);
                ExceptionsPubSub.Instance.RequestHandling(ex);
            }

            return results;
        }

        /// <summary>
        /// Reads the UserKey value under the CompareTool subkey of HKEY_CURRENT_USER. A missing
        /// subkey or value gives null through the null-conditional chain, and a blank string also
        /// returns null.
        /// </summary>
        private string ScanCurrentUserRegistryForKey()
        {
            var key = Registry.CurrentUser?.OpenSubKey("SOFTWARE\\Lornetec\\CompareTool");
            var regKeyValue = key?.GetValue("UserKey");

            if (regKeyValue != null && !string.IsNullOrWhiteSpace(regKeyValue.ToString()))
            {
                // Upper-casing puts keys from every source into one form, which makes the
                // duplicate check in AttemptAnyActivations case-insensitive.
                return regKeyValue.ToString().ToUpper();
            }

            return null;
        }

        private string ScanLocalMachineRegistryForKey()
        {
            RegistryKey key = Registry.LocalMachine?.OpenSubKey("SOFTWARE\\Lornetec\\CompareTool");
            var regKeyValue = key?.GetValue("UserKey");

            if (regKeyValue != null && !string.IsNullOrWhiteSpace(regKeyValue.ToString()))
            {
                return regKeyValue.ToString().ToUpper();
            }

            return null;
        }
        
        /// <summary>
        /// Unlike the registry scans, a whitespace value is returned here upper-cased, and the
        /// caller's IsNullOrWhiteSpace check drops it.
        /// </summary>
        private string ScanManualRegistryForKey()
        {
            return Settings.UserKey.Value.ToUpper();
        }
    }
}
