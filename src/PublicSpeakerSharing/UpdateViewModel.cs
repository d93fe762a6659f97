/*
 * Runs the in-app update flow. The DownloadNow command calls StartUpdate, which asks for
 * confirmation of a major update, then installs or waits for a minor update from the
 * UpdateChecker, or downloads the beta or regular installer. Progress text, percent, failure state
 * and the CanUpdateNow gate are bindable properties. A finished file is handed to the main view
 * model's RequestRestart.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Timers;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;

namespace PublicSpeakerSharing
{
	internal sealed class UpdateViewModel : ObservableObject
	{
		private readonly CongregationDataViewModel context;

		private readonly Stopwatch downloadStopwatch = new Stopwatch();

		/// <summary>
		/// Ticks once a second until the first progress report arrives; DownloadCountdown handles
		/// its ticks.
		/// </summary>
		private readonly Timer countdownTimer = new Timer();

		private UpdateChecker updateChecker;

		private WebClient webClient;

		/// <summary>
		/// Set when a minor update was requested before the checker had it ready; checker
		/// notifications then finish the install.
		/// </summary>
		private bool waitingForMinorUpdate;

		private string downloadFilePath = string.Empty;

		private string updateProgressText = string.Empty;

		private int updateProgressPercent;

		/// <summary>
		/// False while an update runs; every success, failure and cancel path sets it back to true.
		/// </summary>
		private bool canUpdateNow = true;

		private bool downloadFailed;

		public UpdateViewModel(CongregationDataViewModel programContext)
		{
			context = programContext;
		}

		public UpdateChecker UpdateConnector
		{
			get
			{
				return updateChecker;
			}
			// Moves the PropertyChanged subscription to the new checker, so only the current
			// checker can trigger a pending minor install.
			set
			{
				if (updateChecker != null)
				{
					updateChecker.PropertyChanged -= OnUpdateConnectorPropertyChanged;
				}
				updateChecker = value;
				if (updateChecker != null)
				{
					updateChecker.PropertyChanged += OnUpdateConnectorPropertyChanged;
				}
			}
		}

		public string UpdateProgressText
		{
			get
			{
				return updateProgressText;
			}
			set
			{
				if (updateProgressText != value)
				{
					updateProgressText = value;
					RaisePropertyChanged(StringResolver.GetString(-280702611));
				}
			}
		}

		public int UpdateProgressPercent
		{
			get
			{
				return updateProgressPercent;
			}
			set
			{
				if (updateProgressPercent != value)
				{
					updateProgressPercent = value;
					RaisePropertyChanged(StringResolver.GetString(-280702652));
				}
			}
		}

		public bool CanUpdateNow
		{
			get
			{
				return canUpdateNow;
			}
			set
			{
				if (canUpdateNow != value)
				{
					canUpdateNow = value;
					RaisePropertyChanged(StringResolver.GetString(-280702632));
				}
			}
		}

		public bool DownloadFailed
		{
			get
			{
				return downloadFailed;
			}
			set
			{
				if (downloadFailed != value)
				{
					downloadFailed = value;
					RaisePropertyChanged(StringResolver.GetString(-280702795));
				}
			}
		}

		public ICommand DownloadNow
		{
			get
			{
				// A fresh command is built on every read; each one runs StartUpdate.
				return new RelayCommand(StartUpdate);
			}
		}

		private void StartDownload(string url, string filePath)
		{
			// Holds the remaining seconds and a back reference so the timer handler can reach this
			// view model.
			DownloadCountdown countdown = new DownloadCountdown();
			countdown.owner = this;
			downloadFilePath = filePath;
			webClient = new WebClient();
			webClient.Encoding = System.Text.Encoding.UTF8;
			webClient.DownloadFileCompleted += delegate(object sender, AsyncCompletedEventArgs e)
			{
				// Runs however the download ends; the client is disposed and the countdown stopped
				// before the outcome is checked.
				downloadStopwatch.Reset();
				webClient.Dispose();
				countdownTimer.Enabled = false;
				// A cancel comes from the countdown, which has already set the failure text, so
				// only the gate reopens.
				if (e.Cancelled)
				{
					CanUpdateNow = true;
				}
				else if (e.Error == null && File.Exists(downloadFilePath) && new FileInfo(downloadFilePath).Length > 1000000)
				{
					// Success needs no error and a file larger than 1,000,000 bytes; anything
					// smaller counts as a failed download.
					try
					{
						((MainViewModel)System.Windows.Application.Current.MainWindow.DataContext).RequestRestart(downloadFilePath, string.Empty);
						CanUpdateNow = true;
					}
					catch (Exception)
					{
						// The error dialog is opened through the dispatcher so it runs on the UI
						// thread.
						System.Windows.Application.Current.Dispatcher.Invoke(ShowCannotOpenUpdateFile);
					}
				}
				else
				{
					UpdateProgressText = context.ProgramUI.DownloadFailedPleaseTryAgain;
					DownloadFailed = true;
					CanUpdateNow = true;
				}
			};
			webClient.DownloadProgressChanged += OnDownloadProgressChanged;
			downloadStopwatch.Start();
			try
			{
				// Starts at 15: fourteen ticks bring it to 1, and the fifteenth tick cancels the
				// download.
				countdown.secondsRemaining = 15;
				UpdateProgressText = context.ProgramUI.GettingDownload + StringResolver.GetString(-280816346) + countdown.secondsRemaining;
				countdownTimer.Elapsed += countdown.OnCountdownElapsed;
				countdownTimer.Interval = 1000.0;
				countdownTimer.Enabled = true;
				Uri address = new Uri(url);
				// Returns at once; results arrive through the handlers above, and a malformed URL
				// throws into the catch below.
				webClient.DownloadFileAsync(address, filePath);
			}
			catch (Exception)
			{
				UpdateProgressText = context.ProgramUI.DownloadFailedPleaseTryAgain;
				DownloadFailed = true;
				CanUpdateNow = true;
			}
		}

		private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// The first progress report stops the countdown, so the 15-second limit covers only
			// the wait before data arrives.
			countdownTimer.Enabled = false;
			UpdateProgressPercent = e.ProgressPercentage;
			// Shows megabytes received: 5,242,880 bytes divided twice by 1024 gives 5.
			UpdateProgressText = (e.BytesReceived / 1024.0 / 1024.0).ToString(StringResolver.GetString(-280678742)) + StringResolver.GetString(-280702828);
		}

		private void StartUpdate()
		{
			// If the confirmation dialog returns false or null, nothing changes.
			if (context.ProgramUpdateAvailable)
			{
				MessageDialog7 updateDialog = new MessageDialog7(context.ProgramUI.UpdateMajorMessage, context.ProgramUI.UpdateMajorQuestion, string.Empty, string.Empty, string.Empty, true);
				updateDialog.Owner = System.Windows.Application.Current.MainWindow;
				updateDialog.DataContext = this;
				if (!updateDialog.ShowDialog().GetValueOrDefault())
				{
					return;
				}
			}
			CanUpdateNow = false;
			DownloadFailed = false;
			// A minor-only update never downloads here: it installs the checker's file now, waits
			// for it, or fails when there is no checker.
			if (context.MinorUpdateAvailable && !context.ProgramUpdateAvailable && !context.BetaUpdateAvailable)
			{
				if (updateChecker?.MinorUpdateReadyToInstall ?? false)
				{
					InstallMinorUpdate();
				}
				else if (updateChecker != null)
				{
					waitingForMinorUpdate = true;
					UpdateProgressPercent = 0;
					UpdateProgressText = context.ProgramUI.GettingDownload + StringResolver.GetString(-280816346);
				}
				else
				{
					UpdateProgressText = context.ProgramUI.DownloadFailedPleaseTryAgain;
					DownloadFailed = true;
					CanUpdateNow = true;
				}
				return;
			}
			try
			{
				// IO or access errors while creating the updates folder end the attempt as a
				// failed download.
				if (!Directory.Exists(ProgramConstants.UPDATES_FOLDER))
				{
					Directory.CreateDirectory(ProgramConstants.UPDATES_FOLDER);
				}
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
			{
				UpdateProgressText = context.ProgramUI.DownloadFailedPleaseTryAgain;
				DownloadFailed = true;
				CanUpdateNow = true;
				HelperMethods.ReportException(ex, context.ProgramUI);
				return;
			}
			// When both are flagged, the beta installer is chosen over the regular one.
			if (context.BetaUpdateAvailable)
			{
				StartDownload(ProgramConstants.BETA_UPDATE_FILE_URL, GetUpdateFilePath());
			}
			else
			{
				StartDownload(ProgramConstants.UPDATE_FILE_URL, GetUpdateFilePath());
			}
		}

		private string GetUpdateFilePath()
		{
			// Blank online version strings fall back to the ProgramConstants versions when
			// building the file name.
			string text = ((!string.IsNullOrWhiteSpace(context.OnlineNWSDesktopMajorVersion)) ? context.OnlineNWSDesktopMajorVersion : ProgramConstants.MAJOR_VERSION);
			string text2 = ((!string.IsNullOrWhiteSpace(context.OnlineNWSDesktopMinorVersion)) ? context.OnlineNWSDesktopMinorVersion.Replace(StringResolver.GetString(-280758471), string.Empty) : ProgramConstants.MINOR_VERSION.ToString());
			return Path.Combine(ProgramConstants.UPDATES_FOLDER, ProgramConstants.NEW_UPDATE_FILENAME_PREFIX + text + StringResolver.GetString(-280919788) + text2 + StringResolver.GetString(-281012525));
		}

		private void OnUpdateConnectorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Reacts only while an install is pending and one of two checker properties changes;
			// the install runs on the UI thread.
			if (waitingForMinorUpdate && (e.PropertyName == StringResolver.GetString(-280758369) || e.PropertyName == StringResolver.GetString(-280758345)))
			{
				System.Windows.Application.Current.Dispatcher.Invoke(TryInstallMinorUpdate);
			}
		}

		private void InstallMinorUpdate()
		{
			// Cleared first so later checker notifications cannot start a second install.
			waitingForMinorUpdate = false;
			try
			{
				((MainViewModel)System.Windows.Application.Current.MainWindow.DataContext).RequestRestart(updateChecker.MinorUpdateDownloadFilePath, ProgramConstants.MINOR_UPDATE_INSTALL_ARGUMENTS);
				CanUpdateNow = true;
			}
			catch (Exception)
			{
				// On failure the checker's install-started flag is reset before the error dialog
				// appears.
				updateChecker.MinorUpdateInstallStarted = false;
				new MessageDialog(context.ProgramUI.CannotOpenUpdateFile, string.Empty)
				{
					Owner = System.Windows.Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();
				CanUpdateNow = true;
			}
		}

		private void ShowCannotOpenUpdateFile()
		{
			new MessageDialog(context.ProgramUI.CannotOpenUpdateFile, string.Empty)
			{
				Owner = System.Windows.Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
		}

		private void TryInstallMinorUpdate()
		{
			// Both conditions are checked again because state may change between the notification
			// and this dispatched call.
			if (waitingForMinorUpdate && (updateChecker?.MinorUpdateReadyToInstall ?? false))
			{
				InstallMinorUpdate();
			}
		}

		private sealed class DownloadCountdown
		{
			public UpdateViewModel owner;

			public int secondsRemaining;

			internal void OnCountdownElapsed(object sender, ElapsedEventArgs e)
			{
				// Runs on a timer thread; at 1 or below it unhooks itself, reports failure and
				// cancels the download.
				if (secondsRemaining <= 1)
				{
					owner.countdownTimer.Elapsed -= OnCountdownElapsed;
					owner.UpdateProgressText = owner.context.ProgramUI.DownloadFailedPleaseTryAgain;
					owner.DownloadFailed = true;
					owner.CanUpdateNow = true;
					owner.webClient.CancelAsync();
					return;
				}
				secondsRemaining--;
				owner.UpdateProgressText = owner.context.ProgramUI.GettingDownload + StringResolver.GetString(-280816346) + secondsRemaining;
			}
		}
	}
}
