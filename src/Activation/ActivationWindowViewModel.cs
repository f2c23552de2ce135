/*
 * View model for an activation window with three choices: start a trial, open the order page, or
 * enter a product key. The constructor picks the first selected choice from trial expiry and from
 * whether the notification state holds a failed key. The next button runs whichever path is
 * checked. Trial start and key activation run as background tasks, and a lock flag keeps the next
 * button disabled until they finish. Validation results from the view arrive through
 * OnValidationResult and feed IsNextButtonEnabled, and closing clears the failed key before
 * raising CloseWindowEventHandler.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using Autofac;

using Lornetec.CompareTool.CustomControls;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.CompareTool.Notifications;
using Lornetec.CompareTool.Updater;
using Lornetec.Licensing;
using Lornetec.Utilities.Core;
using Lornetec.Utilities.Windows;
using Lornetec.WPF;
using System.Windows.Controls;
using Lornetec.ExceptionHandling;

namespace Lornetec.CompareTool.Activation
{
    /// <summary>
    /// Exposes bindable flags, labels and commands for the window; most setters also raise
    /// IsNextButtonEnabled so the button state follows every input change.
    /// </summary>
    public class ActivationWindowViewModel : LornetecViewModelBase, IValidationRuleRecipient
    {
        /// <summary>
        /// Autofac can supply this delegate so callers create instances with the constructor
        /// dependencies resolved.
        /// </summary>
        public delegate ActivationWindowViewModel Factory();

        /// <summary>
        /// Must have a subscriber before Close runs, since Close invokes it without a null check.
        /// </summary>
        public EventHandler CloseWindowEventHandler;

        /// <summary>
        /// Used for the trial-expiry check, for starting a trial and for activating a key.
        /// </summary>
        private readonly Validator GBEl07Qyrp;
        private readonly IDialogService _dialogService;
        private readonly IDispatcherWrapper dispatcherWrapper;
        private readonly NotificationState _notificationState;
        private readonly INotificationManager _notificationManager;

        private string email;
        private bool isEmailValid;
        private string name;
        private bool isNameValid;
        private bool isTrialEnabled;
        // This is used to decide if we want to change "continue" to other button string
        private string nextButtonContent = "Continue";        
        private bool isTrialChecked;        
        private bool buyLicenseChecked;
        private bool iHaveKeyChecked;
        private bool productKeyEnabled;
        private string productKey;
        private bool isMaskFull;

        // Make sure, that the data passed to license manager can not be changed. For example due to
        // multiple clicks on the license button
        private bool _licenseFlagLock;
        private string _subTitleLabel = "ElraVan";
        private string _startTrialGroupHeaderLabel = "30-Day Trial";
        private string _startTrialGroupSubtitleLabel = "Load PDF files and compare them. No tether, watermark or limitations to feature.";
        private string _buyLicenseGroupHeaderLabel = "I want to buy licenses";
        private readonly string _buyLicenseGroupSubtitleLabel = "";
        private readonly string _haveLicenseGroupHeaderLabel = "I already have a license";
        private readonly string _haveLicenseGroupSubtitleLabel = "";

        /// <summary>
        /// Selection and button state are set here through properties, so their change
        /// notifications fire during construction.
        /// </summary>
        public ActivationWindowViewModel(
            Validator validator,
            IDialogService dialogService,
            IDispatcherWrapper dispatcherWrapper,
            NotificationState notificationState,
            INotificationManager notificationManager)
        {
            this.GBEl07Qyrp = validator;
            _dialogService = dialogService;
            this.dispatcherWrapper = dispatcherWrapper;
            _notificationState = notificationState;
            _notificationManager = notificationManager;

            // Decide which page should be active after opening window
            IsTrialEnabled = !IsTrialExpired();
            if (IsTrialEnabled)
            {
                IsTrialChecked = true;
            }
            else
            {
                // With the trial over, the trial subtitle is replaced and the buy option is
                // selected first.
                StartTrialGroupSubtitleLabel = "Thirty (30) days of the ElraVan Professional Edition have passed.";
                BuyLicenseChecked = true;
            }

            NextButtonCommand = new SafeCommand(OnNextButtonClicked);
            CloseButtonCommand = new SafeCommand(Close);
            TrialSectionSelectedCommand = new SafeCommand(OnTrialSectionClicked);
            BuySectionSelectedCommand = new SafeCommand(OnBuySectionClicked);
            EnterLicenseSectionSelectedCommand = new SafeCommand(OnEnterLicenseClicked);

            // A failed key from an earlier attempt opens the key section with a masked
            // placeholder, a read-only key box and an "Edit Key" button. The real key stays in the
            // notification state and OnNextButtonClicked reads it from there.
            if (!string.IsNullOrWhiteSpace(_notificationState.FailedKey)) // invalid key
            {
                var key = "*****-*****-*****-*****-*****";
                OnEnterLicenseClicked();
                ProductKey = key;
                ProductKeyEnabled = false;
                NextButtonContent = "Edit Key";
            }
            else
            {
                ProductKeyEnabled = true;
                NextButtonContent = "Continue";
            }
        }

        /// <summary>
        /// Writing through this property, not the field, keeps the bound next button in step; the
        /// background continuation in Activate sets it from a task thread.
        /// </summary>
        private bool LicenseFlagLock
        {
            get
            {
                return _licenseFlagLock;
            }
            set
            {
                _licenseFlagLock = value;
                RaisePropertyChanged("IsNextButtonEnabled");
            }
        }

        public SafeCommand NextButtonCommand { get; }
        public SafeCommand TrialSectionSelectedCommand { get; }
        public SafeCommand BuySectionSelectedCommand { get; }
        public SafeCommand EnterLicenseSectionSelectedCommand { get; }
        public SafeCommand CloseButtonCommand { get; }

        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                RaisePropertyChanged("Email");
            }
        }

        public bool IsEmailValid
        {
            get
            {
                return isEmailValid;
            }
            set
            {
                isEmailValid = value;
                RaisePropertyChanged("IsEmailValid");
                RaisePropertyChanged("IsNextButtonEnabled");
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool IsNameValid
        {
            get
            {
                return isNameValid;
            }
            set
            {
                isNameValid = value;
                RaisePropertyChanged("IsNameValid");
                RaisePropertyChanged("IsNextButtonEnabled");
            }
        }

        public bool IsTrialEnabled
        {
            get
            {
                return isTrialEnabled;
            }
            set
            {
                isTrialEnabled = value;
                RaisePropertyChanged("IsTrialEnabled");
                RaisePropertyChanged("AreTrialTextBoxesEnabled");
            }
        }

        public string NextButtonContent
        {
            get { return nextButtonContent; }
            set
            {
                nextButtonContent = value;
                RaisePropertyChanged("NextButtonContent");
            }
        }

        public bool IsTrialChecked
        {
            get
            {
                return isTrialChecked;
            }
            set
            {
                isTrialChecked = value;                
                RaisePropertyChanged("IsTrialChecked");
                RaisePropertyChanged("AreTrialTextBoxesEnabled");
                RaisePropertyChanged("IsNextButtonEnabled");
            }
        }

        /// <summary>
        /// Recomputed on read; the IsTrialEnabled and IsTrialChecked setters raise its change so
        /// the view re-reads it.
        /// </summary>
        public bool AreTrialTextBoxesEnabled
        {
            get
            {
                return IsTrialEnabled && IsTrialChecked;
            }
        }

        public bool BuyLicenseChecked
        {
            get
            {
                return buyLicenseChecked;
            }
            set
            {
                buyLicenseChecked = value;
                RaisePropertyChanged("BuyLicenseChecked");
                RaisePropertyChanged("IsNextButtonEnabled");
            }
        }

        public bool IHaveKeyChecked
        {
            get
            {
                return iHaveKeyChecked;
            }
            set
            {
                iHaveKeyChecked = value;
                RaisePropertyChanged("IHaveKeyChecked");
                RaisePropertyChanged("IsNextButtonEnabled");
                RaisePropertyChanged("ProductKeyEnabled");
            }
        }

        /// <summary>
        /// Combines the stored flag with IHaveKeyChecked, so the IHaveKeyChecked setter also raises
        /// this property. In the failed-key case the stored flag is false, so this stays false
        /// whatever else is checked.
        /// </summary>
        public bool ProductKeyEnabled
        {
            get
            {
                return productKeyEnabled && IHaveKeyChecked;
            }
            set
            {
                productKeyEnabled = value;
                RaisePropertyChanged("ProductKeyEnabled");
            }
        }

        public string ProductKey
        {
            get
            {
                return productKey;
            }
            set
            {
                productKey = value;
                RaisePropertyChanged("ProductKey");
            }
        }

        public bool IsMaskFull
        {
            get
            {
                return isMaskFull;
            }

            set
            {
                isMaskFull = value;
                RaisePropertyChanged("IsMaskFull");
                RaisePropertyChanged("IsNextButtonEnabled");
            }
        }

        /// <summary>
        /// The checks run in a fixed order: lock, buy, trial, key. A set BuyLicenseChecked wins
        /// over IsTrialChecked, and the trial path needs both name and email to be valid.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get
            {
                if (_licenseFlagLock)
                {
                    return false;
                }

                if (BuyLicenseChecked)
                {
                    return true;
                }

                if (IsTrialChecked)
                {
                    return IsEmailValid && IsNameValid;
                }

                // The key path needs the key option checked, the input mask reported full and a
                // non-null key.
                return IHaveKeyChecked && IsMaskFull && (ProductKey != null);
            }
        }

        public string SubTitleLabel
        {
            get
            {
                return _subTitleLabel;
            }
        }

        public string StartTrialGroupHeaderLabel
        {
            get
            {
                return _startTrialGroupHeaderLabel;
            }
        }

        public string StartTrialGroupSubtitleLabel
        {
            get
            {
                return _startTrialGroupSubtitleLabel;
            }
            set
            {
                _startTrialGroupSubtitleLabel = value;
                RaisePropertyChanged(() => StartTrialGroupSubtitleLabel);
            }
        }

        public string BuyLicenseGroupHeaderLabel
        {
            get
            {
                return _buyLicenseGroupHeaderLabel;
            }
        }
        public string BuyLicenseGroupSubtitleLabel
        {
            get
            {
                return _buyLicenseGroupSubtitleLabel;
            }
        }
        public string HaveLicenseGroupHeaderLabel
        {
            get
            {
                return _haveLicenseGroupHeaderLabel;
            }
        }
        public string HaveLicenseGroupSubtitleLabel
        {
            get
            {
                return _haveLicenseGroupSubtitleLabel;
            }
        }

        /// <summary>
        /// Read on every access from the shared product info.
        /// </summary>
        public string OrderPageAddress
        {
            get
            {
                return ProductInfoProvider.ProductInfo.ObtainUrl;
            }
        }

        private bool IsTrialExpired()
        {
            // The trial counts as expired if the validator says so or if
            // WindowsUtils.GetTrialSubKey returns anything other than null.
            return GBEl07Qyrp.IsTrialExpired() || WindowsUtils.GetTrialSubKey() != null;
        }

        private void OnTrialSectionClicked()
        {
            IsTrialChecked = true;
        }

        private void OnBuySectionClicked()
        {
            BuyLicenseChecked = true;
        }

        private void OnEnterLicenseClicked()
        {
            IHaveKeyChecked = true;
        }

        private void Close()
        {
            // The failed key is cleared before the window closes, so the next window starts
            // without the failed-key path.
            _notificationManager.SetFailedKey(null);
            CloseWindowEventHandler(this, EventArgs.Empty);
        }
        
        private void OnNextButtonClicked()
        {
            // The lock is set first, so a second click cannot start another request while this one
            // runs.
            LicenseFlagLock = true;
            if (IsTrialChecked)
            {
                string trialKey = null;
                // StartTrial runs on a background task. The continuation runs after that task ends
                // and passes whatever trialKey holds at that point to Activate.
                TaskUtilities.Run(() => { trialKey = GBEl07Qyrp.StartTrial(ProductInfoProvider.ProductInfo.ProductId, Email, Name); })
                    .ContinueWith(a => Activate(trialKey));

                // The lock stays set here; Activate's continuation releases it.
                return;
            }

            if (BuyLicenseChecked)
            {
                OpenOrderWebpage();
                // Opening the order page is synchronous, so the lock is released at once.
                LicenseFlagLock = false;
                return;
            }

            if (IHaveKeyChecked)
            {
                // In the failed-key case ProductKey holds only the masked placeholder, so the
                // stored failed key is activated instead.
                if(!string.IsNullOrWhiteSpace(_notificationState.FailedKey))
                {
                    Activate(_notificationState.FailedKey);
                }
                else
                {
                    Activate(ProductKey);
                }
            }
        }

        public void OpenOrderWebpage()
        {
            OpenExternalHttp(GetOrderPageUrl());
        }

        private void Activate(string key)
        {
            // The lock is released after DoActivate ends, whether it returned normally or threw.
            TaskUtilities.Run(() => DoActivate(key))
                .ContinueWith(_ => LicenseFlagLock = false);
        }

        private void DoActivate(string key)
        {
            try
            {
                // CleanupState runs only when Activate returns true, but Close runs for both true
                // and false. Close is called from the task thread here.
                if(GBEl07Qyrp.Activate(ProductInfoProvider.ProductInfo.ProductId, key))
                {
                    _notificationManager.CleanupState();
                }

                Close();
            }
            catch(LicenseValidationException ex)
            {
                // A LicenseValidationException skips Close, so the window stays open. The warning
                // is marshalled through dispatcherWrapper because this code runs on a background
                // task.
                dispatcherWrapper.Run(() => _dialogService.Warn(ex.Message, GetType()));
            }
        }

        private void OpenExternalHttp(string address)
        {
            try
            {
                // If starting the address directly throws Win32Exception, it is retried as an
                // argument to rundll32.exe.
                Process.Start(address);
            }
            catch (Win32Exception) 
            {
                Process.Start("rundll32.exe", address);
            }
        }

        private string GetOrderPageUrl()
        {
            var url = OrderPageAddress;
            const string http = "http://";

            if (url.StartsWith(http))
                return url;

            return http + url;
        }

        /// <summary>
        /// Routes a view validation result by property name, and any other name is ignored. Both
        /// setters raise IsNextButtonEnabled.
        /// </summary>
        public void OnValidationResult(System.Windows.Controls.ValidationResult res, string propertyName)
        {
            if (propertyName == "Name")
                IsNameValid = res.IsValid;
            else if (propertyName == "Email")
                IsEmailValid = res.IsValid;
        }
    }
}
