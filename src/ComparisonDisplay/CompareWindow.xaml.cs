/*
 * Hosts a CefSharp browser inside a WPF window through a Windows Forms host and keeps the page in
 * step with a shared browser-state object. The state object is exposed to page script as
 * "browserState", and each change it publishes is pushed back into the page by running a matching
 * window.InternalBehaviors script. Callers set an address with NavigateTo or NavigateAndRun, and
 * NavigateAndRun queues a script that runs once the browser has loaded and is initialized, then
 * raises NavigationActionRan. Closing the window, directly or through the view model's menu
 * request, releases the subscription, browser, host and temp files.
 */
using System;
using System.Windows;
using CefSharp;
using log4net;
using Lornetec.CompareTool.TermsAndConditions;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Threading;
using Lornetec.CompareTool.SimpleCefsWindow;
using Lornetec.CompareTool.Updater;
using GalaSoft.MvvmLight.Messaging;
using Control = System.Windows.Controls.Control;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace Lornetec.CompareTool.ComparisonDisplay
{
	/// <summary>
	/// Interaction logic for CompareWindow.xaml
	/// </summary>
	public partial class CompareWindow
	{
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Last script run by the NavigateAndRun callback; the retry button runs it again, and it
		/// stays null until that callback has run.
		/// </summary>
		private string updateAttempt;
		private Action OnceBrowserLoaded;
		/// <summary>
		/// Guard that lets the queued script run only once per navigation; NavigateTo sets it back
		/// to false.
		/// </summary>
		private bool HasNavigated;
		private readonly CompareViewBrowserState compareViewBrowserState;
		private readonly ITermsAndConditionsDialogService termsAndConditionsDialogService;
		private readonly ICefDialogService cefDialogService;
		private readonly IUpdateProgressDialogService updateProgressDialogService;
		private readonly ComparisonWindowContext comparisonWindowContext;
		private readonly IDisposable stateChangesSubscription;
		private readonly CompareWindowViewModel vm;
		private BrowserForm browserForm;
		/// <summary>
		/// Backing delegate for the explicit event accessors, invoked directly by the
		/// NavigateAndRun callback.
		/// </summary>
		private EventHandler<EventArgs> _NavigationActionRan;

		public event EventHandler<EventArgs> NavigationActionRan
		{
			add { _NavigationActionRan += value; }
			remove { _NavigationActionRan -= value; }
		}

		public CompareWindow(CompareWindowViewModel viewModel, CompareViewBrowserState browserState,
			ITermsAndConditionsDialogService termsAndConditionsDialogService, ICefDialogService cefDialogService, ComparisonWindowContext comparisonWindowContext,
			IUpdateProgressDialogService updateProgressDialogService)
		{
			InitializeComponent();

			compareViewBrowserState = browserState;
			this.termsAndConditionsDialogService = termsAndConditionsDialogService;
			this.cefDialogService = cefDialogService;
			this.comparisonWindowContext = comparisonWindowContext;
			this.updateProgressDialogService = updateProgressDialogService;

			DataContext = vm = viewModel;

			// The subscription is kept so Cleanup can dispose it. Booleans are lowered so True
			// becomes the JavaScript literal true; for example, NeatOverride set to True sends
			// "window.InternalBehaviors.setLineDiffAlgorithm(true)".
			stateChangesSubscription = compareViewBrowserState.StateChanges.Subscribe(stateChange =>
			{
				switch (stateChange.PropertyName)
				{
					case CompareViewBrowserState.NeatOverrideProperty:
					{
						var setNeatScript = "window.InternalBehaviors.setLineDiffAlgorithm(" + stateChange.NewValue.ToString().ToLower() + ")";
						browserForm.Browser.ExecuteScriptAsync(setNeatScript);
						break;
					}
					case CompareViewBrowserState.IgnorePairedLinesProperty:
					{
						var doSideBySideScript = "window.InternalBehaviors.setIgnorePairedLines(" + stateChange.NewValue.ToString().ToLower() + ")";
						browserForm.Browser.ExecuteScriptAsync(doSideBySideScript);
						break;
					}

					// Both zoom properties run the page's parameterless zoomIn behavior.
					case CompareViewBrowserState.DpiZoomProperty:
					{
						int makeBigger = (int) stateChange.NewValue;

						var zoomInScript = "window.InternalBehaviors.zoomIn()";
						browserForm.Browser.ExecuteScriptAsync(zoomInScript);
						break;
					}

					case CompareViewBrowserState.UserZoomProperty:
					{
						int makeBigger = (int) stateChange.NewValue;

						var zoomInScript =
							"window.InternalBehaviors.zoomIn()";
						browserForm.Browser.ExecuteScriptAsync(zoomInScript);
						break;
					}
				}
			});

			SetupBrowserFormAndInitialComparison();
			vm.CloseFromMenuRequested += Window_OnCloseFromMenuRequested;
			Closed += OnClosed;
		}

		private void SetupBrowserFormAndInitialComparison()
		{
			// The form is a borderless, non-top-level child so the WindowsFormsHost can embed it,
			// and KeyPreview lets the form see key events before the browser control does.
			browserForm = new BrowserForm
			{
				KeyPreview = true,
				TopLevel = false,
				FormBorderStyle = FormBorderStyle.None
			};

			winFormsHost.Child = browserForm;

			browserForm.Browser.FrameLoadEnd += Browser_FrameLoadEnd;
			browserForm.Browser.JavascriptObjectRepository.Register("browserState", compareViewBrowserState, isAsync: false, options: null);
			browserForm.Browser.LifeSpanHandler = new CustomLifeSpanHandler();
		}

		private void OnClosed(object a, EventArgs e)
		{
			Cleanup();
		}

		private void Window_OnCloseFromMenuRequested(object a, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The subscription is disposed before the browser form, so no further scripts are sent
		/// after the browser is gone; temp files are released last.
		/// </summary>
		private void Cleanup()
		{
			vm.Close();

			vm.CloseFromMenuRequested -= Window_OnCloseFromMenuRequested;
			stateChangesSubscription.Dispose();
			browserForm.Dispose();
			winFormsHost.Dispose();
			comparisonWindowContext.TempFilesSet.Dispose();
		}

		public void NavigateTo(string address)
		{
			browserForm.Address = address;
			// Because this only resets the flag, a callback queued by an earlier NavigateAndRun
			// runs again after a plain NavigateTo.
			HasNavigated = false;
		}

		public void NavigateAndRun(string address, string script)
		{
			NavigateTo(address);
			// Replaces any earlier callback; once it has run, HasNavigated keeps later frame
			// loads, such as reloads or sub-frames, from repeating the script.
			OnceBrowserLoaded = () =>
			{
				if (HasNavigated)
				{
					return;
				}

				HasNavigated = true;

				browserForm.Browser.ExecuteScriptAsync(script);

				updateAttempt = script;

				_NavigationActionRan?.Invoke(this, EventArgs.Empty);
			};
		}

		private void ReloadButton_OnClick(object sender, RoutedEventArgs e)
		{
			browserForm.Browser.Reload();
		}

		private void DevToolsButton_OnClick(object sender, RoutedEventArgs e)
		{
			browserForm.Browser.ShowDevTools();
		}

		private void RetryComparison_OnClick(object sender, RoutedEventArgs e)
		{
			browserForm.Browser.ExecuteScriptAsync(updateAttempt);
		}

		private void FirstRunToggle_OnClick(object sender, RoutedEventArgs e)
		{
			Settings.IsFirstRun.Value = !Settings.IsFirstRun.Value;
		}

		private void ResetInitialState_OnClick(object sender, RoutedEventArgs e)
		{
			termsAndConditionsDialogService.Launch();
		}

		private void CheckForUpdates_OnClick(object sender, RoutedEventArgs e)
		{
			updateProgressDialogService.UpdateAndRestart(this);
		}

		private void OpenCefSharpTestWindow_OnClick(object sender, RoutedEventArgs e)
		{
			var pathForCef = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot", "cefSimple.html");
			cefDialogService.LaunchUrl(pathForCef);
		}

		private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
		{
			// A frame can finish loading before the browser reports itself initialized; the
			// callback is then deferred to IsBrowserInitializedChanged, and a new handler is
			// attached on each such load.
			if (browserForm.Browser.IsBrowserInitialized)
			{
				OnceBrowserLoaded?.Invoke();
			}
			else
			{
				Log.Warn("Attach Initialized-callback because initialization is not complete.");
				browserForm.Browser.IsBrowserInitializedChanged += new EventHandler(BrowserLoaded);
			}

			// Dispatcher.Invoke runs the focus call on the window's thread, since the load event
			// may arrive on another thread.
			Dispatcher.Invoke(() =>
			{
				Keyboard.Focus(this);
			});
		}

		private void BrowserLoaded(object sender, EventArgs e)
		{
			// With non-null args the callback runs, and its own HasNavigated check keeps the
			// script from running twice.
			if (e == null)
			{
				return;
			}

			OnceBrowserLoaded?.Invoke();
		}
	}
}
