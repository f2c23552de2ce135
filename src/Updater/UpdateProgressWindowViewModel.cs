namespace Lornetec.CompareTool.Updater
{
	using System;
	using System.ComponentModel;
	using System.Configuration;
	using System.IO;
	using System.Reflection;
	using System.Threading.Tasks;
	using System.Windows.Input;

	using Base.Model;

	using CompareTool.CustomControls;
	using Lornetec.ExceptionHandling;
	using Lornetec.Utilities.Core.Extensions;

	using log4net;

	using Microsoft.Win32;

	using WPF;

	/// <summary>View model of the progress window.</summary>
	public class UpdateProgressWindowViewModel : LornetecViewModelBase, IDisposable
	{
		/// <summary>The logger.</summary>
		private static readonly ILog Logger =
			LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		/// <summary>
		/// Set on the first OnDispose call so that a later Dispose or the finalizer does nothing.
		/// </summary>
		private bool _isDisposed;

		/// <summary>The updater.</summary>
		private readonly IUpdater updater;

		/// <summary>The close window event handler.</summary>
		public EventHandler CloseWindowEventHandler;

		/// <summary>
		/// Guards the check-and-set of Finished so that the close handler is raised only once.
		/// </summary>
		private readonly object lockObj;

		private bool failed;
		private bool finished;
		private readonly double minimum = 0.0d;
		private string message;

		/// <summary>Initializes a new instance of the <see cref="UpdateProgressWindowViewModel" /> class.</summary>
		/// <param name="updater">The updater.</param>
		public UpdateProgressWindowViewModel(IUpdater updater)
		{
			lockObj = new object();
			this.message = @"App is updated and is preparing to restart.";
			this.updater = updater;
			this.updater.UpdateProgressChanged += this.ReceivedUpdateProgressChanged;
			this.updater.UpdateCompleted += this.ReceivedUpdateCompleted;
			this.updater.UpdateFailed += this.ReceivedUpdateFailed;

			// ProgressBarValue always returns the maximum, so the setter returns early here and
			// the bar is shown full from the start.
			this.Progress = this.ProgressBarMaximum;
			// Raised through the base class, which the setters below also raise besides this
			// class's own PropertyChanged event.
			this.RaisePropertyChanged(nameof(this.ProgressBarMaximum));
			this.RaisePropertyChanged(nameof(this.ProgressBarValue));
		}

		/// <summary>Finalizes an instance of the <see cref="UpdateProgressWindowViewModel" /> class.</summary>
		~UpdateProgressWindowViewModel()
		{
			this.OnDispose(false);
		}

		/// <summary>Occurs when a property value changes.</summary>
		public new event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Gets or sets the progress.</summary>
		public double Progress
		{
			get => this.ProgressBarValue;

			private set
			{
				// ProgressBarValue is fixed at 150, so only a value other than 150 gets past this
				// check, and nothing is stored.
				if (this.ProgressBarValue == value)
				{
					return;
				}

				this.NotifyPropertyChanged(nameof(this.Progress));
				this.NotifyPropertyChanged(nameof(this.ProgressBarValue));
			}
		}

		private void CloseWindowSafely()
		{
			// The handler is raised outside the lock, so a handler that re-enters this view model
			// cannot deadlock on lockObj.
			var needsInvoking = false;

			lock (this.lockObj)
			{
				// Completed and failed can both arrive; only the first one closes the window.
				if (!this.Finished)
				{
					this.Finished = true;
					needsInvoking = true;
				}
			}

			if (needsInvoking)
			{
				// Throws if no handler was attached; the caller must subscribe before the updater
				// raises completed or failed.
				this.CloseWindowEventHandler(this, EventArgs.Empty);
			}
		}

		/// <summary>Gets or sets a value indicating whether update failed.</summary>
		public bool Failed
		{
			get => this.failed;

			private set
			{
				if (this.failed == value)
				{
					return;
				}

				this.failed = value;
				this.NotifyPropertyChanged(nameof(this.Failed));
				this.NotifyPropertyChanged(nameof(this.Succeeded));
			}
		}

		/// <summary>Gets a value indicating whether this instance has succeeded.</summary>
		public bool Succeeded => this.Finished && !this.Failed;

		/// <summary>Gets or sets a value indicating whether was already finished.</summary>
		public bool Finished
		{
			get => this.finished;

			private set
			{
				if (this.finished == value)
				{
					return;
				}

				this.finished = value;
				this.NotifyPropertyChanged(nameof(this.Finished));
				this.NotifyPropertyChanged(nameof(this.Succeeded));
			}
		}

		/// <summary>Gets progress bar minimum.</summary>
		public double ProgressBarMinimum => this.minimum;

		/// <summary>Gets progress bar maximum.</summary>
		public double ProgressBarMaximum => 150.0d;

		/// <summary>Gets the message.</summary>
		public string Message
		{
			get => this.message;

			// Raises the notification on every set, even when the value is unchanged.
			set
			{
				this.message = value;
				this.NotifyPropertyChanged(nameof(this.Message));
			}
		}

		/// <summary>Gets progress bar value.</summary>
		public double ProgressBarValue => this.ProgressBarMaximum;

		/// <summary>Gets the do nothing command.</summary>
		public ICommand DoNothingCommand => new SafeCommand(delegate
		{
			Logger.Debug("** Command BLOCKED **");
		});

		/// <summary>Raises the property changed event of this view model.</summary>
		/// <param name="propertyName">Name of the changed property.</param>
		private void NotifyPropertyChanged(string propertyName)
		{
			// An exception thrown by a subscriber is passed to the shared exception handler
			// instead of reaching the updater event that caused it.
			try
			{
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
				this.RaisePropertyChanged(propertyName);
			}
			catch (Exception ex)
			{
				ExceptionsPubSub.Instance.RequestHandling(ex);
			}
		}

		/// <summary>Releases the subscriptions to the updater events.</summary>
		/// <param name="disposing">true if called from Dispose()</param>
		private void OnDispose(bool disposing)
		{
			if (this._isDisposed)
			{
				return;
			}

			this._isDisposed = true;
			// Unsubscribing is skipped on the finalizer path, where the updater may already have
			// been collected.
			if (disposing
				&& this.updater != null)
			{
				this.updater.UpdateProgressChanged -= this.ReceivedUpdateProgressChanged;
				this.updater.UpdateCompleted -= this.ReceivedUpdateCompleted;
				this.updater.UpdateFailed -= this.ReceivedUpdateFailed;
			}
		}

		/// <summary>Disposes all undisposed objects.</summary>
		public void Dispose()
		{
			this.OnDispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>Updates and start application.</summary>
		public async Task UpdateInit()
		{
			Logger.Info("SeQ: UpdateInit()");

			// The caller shows the window only once this returns; yielding first lets it be shown
			// before anything below can close it.
			await Task.Yield();
			try
			{
				// If the setting is missing or does not parse, updateStrategy keeps its default (the
				// first enum member) and the result in parsed is not checked.
				var parsed = Enum.TryParse(
					ConfigurationManager.AppSettings["UpdateStrategy"],
					out UpdateStrategy updateStrategy);

				var extractedPath = await this.updater.TriggerUpdate(updateStrategy);
				if (!string.IsNullOrWhiteSpace(extractedPath)
					&& Directory.Exists(extractedPath))
				{
					Logger.Info($@"Restarting application in {extractedPath}...");
					// The new executable must have the same file name as the current AppDomain, for
					// example "<extracted>\App.exe".
					var newAppExePath = Path.Combine(extractedPath, AppDomain.CurrentDomain.FriendlyName);
					this.updater.RestartApp(newAppExePath);
				}
				else
				{
					Logger.Info(@"Restart App wasn't called because of false path");
					// Nothing was updated, so nothing else closes the window.
					this.CloseWindowSafely();
				}
			}
			catch (Exception ex)
			{
				// Nobody awaits this task: a failure is reported here and closes the window.
				ExceptionsPubSub.Instance.RequestHandling(ex);
				this.ReceivedUpdateFailed(this, EventArgs.Empty);
			}
		}

		/// <summary>Receives the update completed.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="finalDirectoryPath">The new directory path.</param>
		private void ReceivedUpdateCompleted(object sender, string finalDirectoryPath)
		{
			// Progress is fixed at the maximum, so this does not change the bar.
			this.Progress = this.ProgressBarMaximum;

			Logger.Info("Update is complete! WindowsUpdater.");

			this.CloseWindowSafely();
		}

		/// <summary>Receives the update failed.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event handler.</param>
		private void ReceivedUpdateFailed(object sender, EventArgs e)
		{
			this.Message = @"Update failed. Please contact the support.";
			this.Progress = this.ProgressBarMaximum;

			// Failed is set before Finished so that Succeeded never briefly reads true.
			this.Failed = true;

			this.CloseWindowSafely();
		}

		/// <summary>Receives the progress changed.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The updater.</param>
		private void ReceivedUpdateProgressChanged(object sender, UpdateProgressEventArgs e)
		{
			// A null argument is ignored instead of resetting the progress.
			if (e != null)
			{
				this.Progress = e.UpdateProgress;
			}
		}
	}

	/// <summary>Utils for events in Windows OS</summary>
	public static class WindowsUtils
	{
		/// <summary>The logger.</summary>
		private static readonly ILog Logger =
			LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

		/// <summary>Registers app to run on startup.</summary>
		/// <param name="isChecked">
		/// if set to <c>true</c> [is checked].
		/// </param>
		/// <param name="exePath">Path to executable file.</param>
		public static void RegisterInStartup(bool isChecked, string exePath = null)
		{
			try
			{
				const string startupSubKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
				const string appKey = AppConsts.FriendlyAppName;

				// Opened writable; the result is null if the Run key does not exist, in which case
				// every branch below writes nothing.
				using RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(startupSubKey, true);

				if (string.IsNullOrWhiteSpace(exePath))
				{
					// Falls back to the executing assembly, which may be a library and not the
					// started executable.
					exePath = Assembly.GetExecutingAssembly().Location;
				}

				var valueFound = registryKey?.GetValue(appKey);
				if (valueFound != null)
				{
					if (isChecked)
					{
						// Rewrites the entry only when the stored path differs, for example after
						// an update moved the executable.
						if (valueFound as string != exePath)
						{
							SetStartupKey(exePath, registryKey);
						}
					}
					else
					{
						// valueFound is non-null here, so registryKey is known to be non-null.
						registryKey.DeleteValue(appKey);
						Logger.Debug(@"Value in Registry for startup has been removed");
					}
				}
				else
				{
					if (isChecked)
					{
						SetStartupKey(exePath, registryKey);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				ExceptionsPubSub.Instance.RequestHandling(ex);
			}
		}

		/// <summary>Sets the value of key in Windows Registry.</summary>
		/// <param name="startAppPath">The start application path.</param>
		/// <param name="registryKey">The registry key.</param>
		private static void SetStartupKey(string startAppPath, RegistryKey registryKey)
		{
			if (registryKey == null)
			{
				return;
			}

			registryKey.SetValue(AppConsts.FriendlyAppName, startAppPath);
			Logger.Debug($@"Value in Registry for startup has been added. Path: {startAppPath}");
		}

		/// <summary>Gets the installation type.</summary>
		/// <returns>Returns the type of installation for current application.</returns>
		public static InstallerType GetInstallationType()
		{
			try
			{
				// Any non-blank "squirrel" app setting takes priority over the registry check.
				var appSettings = ConfigurationManager.AppSettings["squirrel"] ?? string.Empty;
				if (!string.IsNullOrWhiteSpace(appSettings))
				{
					return InstallerType.Squirrel;
				}

				var subkey = string.Empty;
				// The WOW6432Node path is read on 64-bit Windows even though the hive is HKCU.
				if (Environment.Is64BitOperatingSystem)
				{
#pragma warning disable SA1117 // Parameters should be on same line or separate lines
					const string subkey64 = @"software\wow6432node\"
						+ AppConsts.CompanyName + "\\" + AppConsts.AppDataName;
#pragma warning restore SA1117 // Parameters should be on same line or separate lines

					subkey = subkey64;
				}
				else
				{
					const string subKey32 = @"software\" + AppConsts.CompanyName + "\\" + AppConsts.AppDataName;

					subkey = subKey32;
				}

				using var mySubkey = Registry.CurrentUser.OpenSubKey(subkey, true);

				var value = mySubkey?.GetValue(@"InstallDirectory");
				if (value != null)
				{
					var curAppDir = Assembly.GetEntryAssembly()?.Location;
					var dir = value as string;

					// The entry assembly location is the full path of the executable, so this
					// matches only if InstallDirectory holds that same path after normalisation.
					if (curAppDir.NormalizePath() == dir.NormalizePath())
					{
						return InstallerType.Msi;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				ExceptionsPubSub.Instance.RequestHandling(ex);
			}

			// Reached when no rule matched or when a lookup threw.
			return InstallerType.Unknown;
		}

		/// <summary>Gets the trial sub key.</summary>
		/// <returns>Returns the trial subkey for Windows Registry.</returns>
		public static RegistryKey GetTrialSubKey()
		{
			// Opened read-only; returns null if the key is absent, and the caller owns and
			// disposes the key.
			const string trialSubKey = @"Software\Lornetec\" + AppConsts.CompanyName + "\\" + AppConsts.AppDataName;

			var registryKey = Registry.CurrentUser.OpenSubKey(trialSubKey);

			return registryKey;
		}
	}
}
