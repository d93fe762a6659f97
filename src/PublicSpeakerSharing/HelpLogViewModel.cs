/*
 * Lists the dates that have logs for a chosen log category and shows the text of the chosen day.
 * Changing the category runs LoadLogsAsync, which gathers the dates on a background thread. It
 * then sets SelectedLogDate to the newest date, and that setter runs LoadSelectedLog to read the
 * day's text and split it into display lines. Both loaders share one generation counter and one
 * cancellation source: each start increments the counter and cancels the previous run. Results,
 * progress and cleanup apply only while their generation is still current. Refresh and export are
 * disabled while loading or saving, and copy needs a loaded date with text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Input;
using MicroMvvm;
using System.Threading.Tasks;
using System.Windows;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System.Threading;
using NWS_Desktop.UI_Objects;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace PublicSpeakerSharing
{
  sealed class HelpLogViewModel : ObservableObject
  {
    private readonly CongregationDataViewModel context;

    /// <summary>
    /// Incremented at the start of every LoadLogsAsync and LoadSelectedLog run. A run whose
    /// captured value no longer matches has been superseded and must leave the UI state alone.
    /// </summary>
    private int loadGeneration;

    /// <summary>
    /// True only while a zip export runs, between file selection and completion; it gates the
    /// refresh and save commands.
    /// </summary>
    private bool isSaving;

    /// <summary>
    /// Belongs to the most recent load; each new load cancels and disposes it before replacing it.
    /// </summary>
    private CancellationTokenSource? loadCancellation;

    /// <summary>
    /// All enum values in declaration order. SelectedLogTypeIndex and LogTypeTexts both index into
    /// this list, so the labels and indexes line up.
    /// </summary>
    private readonly List<HelpLogTypes> logTypes = [.. Enum.GetValues(typeof(HelpLogTypes)).Cast<HelpLogTypes>()];

    /// <summary>
    /// Maps each parsed file-name date to that day's files. For the diagnostic type the lists stay
    /// empty because those logs are read by date.
    /// </summary>
    private Dictionary<DateTime, List<string>> logFilesByDate = [];

    private HelpLogTypes selectedLogType;

    private List<DateTime> logDates = [];

    private DateTime? selectedLogDate;

    private string selectedLogText = string.Empty;

    /// <summary>
    /// Display lines, each at most 1024 characters long.
    /// </summary>
    private IReadOnlyList<string> logLines = [];

    private int loadingProgress;

    private bool isLoading;

    public HelpLogViewModel(CongregationDataViewModel programContext) => context = programContext;

    /// <summary>
    /// Rebuilt on every get, with one label per entry of logTypes in the same order.
    /// </summary>
    public List<string> LogTypeTexts => [.. logTypes.Select(GetLogTypeText)];

    public HelpLogTypes SelectedLogType => selectedLogType;

    public int SelectedLogTypeIndex
    {
      get => logTypes.IndexOf(selectedLogType);
      set
      {
        // Out-of-range indexes, such as -1 for no selection, and reselecting the current type are
        // ignored, so no reload starts.
        if (value < 0 || value >= logTypes.Count || selectedLogType == logTypes[value])
        {
          return;
        }

        selectedLogType = logTypes[value];

        RaisePropertyChanged(nameof (SelectedLogType));

        RaisePropertyChanged(nameof (IsLoadingProgressIndeterminate));

        LoadLogsAsync();
      }
    }

    public List<DateTime> LogDates
    {
      get => logDates;
      private set
      {
        logDates = value;

        RaisePropertyChanged(nameof (LogDates));
      }
    }

    public DateTime? SelectedLogDate
    {
      get => selectedLogDate;
      set
      {
        if (selectedLogDate == value)
        {
          return;
        }

        selectedLogDate = value;

        RaisePropertyChanged(nameof (SelectedLogDate));

        // Also fires when LoadLogsAsync assigns the newest date, which is how the first log is
        // shown after the dates arrive.
        LoadSelectedLog();
      }
    }

    public string SelectedLogText
    {
      get => selectedLogText;
      private set
      {
        selectedLogText = value;

        RaisePropertyChanged(nameof (SelectedLogText));
      }
    }

    public IReadOnlyList<string> LogLines
    {
      get => logLines;
      private set
      {
        logLines = value;

        RaisePropertyChanged(nameof (LogLines));
      }
    }

    public int LoadingProgress
    {
      get => loadingProgress;
      private set
      {
        loadingProgress = value;

        RaisePropertyChanged(nameof (LoadingProgress));
      }
    }

    /// <summary>
    /// Only diagnostic reads receive the progress reporter, so other types show an indeterminate
    /// bar.
    /// </summary>
    public bool IsLoadingProgressIndeterminate => selectedLogType != HelpLogTypes.Diagnostic;

    public bool IsLoading
    {
      get => isLoading;
      private set
      {
        isLoading = value;

        // Starting a load clears the displayed lines and resets progress to 0.
        if (value)
        {
          LogLines = [];
          LoadingProgress = default;
        }

        RaisePropertyChanged(nameof (IsLoading));

        RaisePropertyChanged(nameof (IsLoadingProgressIndeterminate));

        // Makes WPF requery CanExecute for the commands that depend on IsLoading.
        CommandManager.InvalidateRequerySuggested();
      }
    }

    /// <summary>
    /// A new RelayCommand is created on each get.
    /// </summary>
    public ICommand RefreshLogs => new RelayCommand(LoadLogsAsync, CanRefreshLogs);

    public ICommand CopyLogs => new RelayCommand(CopyLogsToClipboard, CanCopyLogs);

    private void CopyLogsToClipboard()
    {
      try
      {
        // Retries up to 5 times, 100 ms apart, in case another process holds the clipboard; copy:
        // true keeps the data after this application exits.
        System.Windows.Forms.Clipboard.SetDataObject(SelectedLogText, copy: true, 5, 100);
        var messageDialog = new MessageDialog2(context.ProgramUI.CopiedClipboard)
        {
          Owner = Application.Current.MainWindow,
          DataContext = this
        };

        messageDialog.ShowDialog();
      }
      catch (ExternalException exception)
      {
        // Only ExternalException is caught here, and it is logged.
        DiagnosticLogger.WriteErrorLog("HelpWindowViewModel.CopyLogs() Error:\n" + exception, exception, "NWS Desktop - Problem copying help log to clipboard", false);
      }
    }

    public async void LoadLogsAsync()
    {
      int generation = ++loadGeneration;
      loadCancellation?.Cancel();
      loadCancellation?.Dispose();
      loadCancellation = new CancellationTokenSource();
      var token = loadCancellation.Token;

      // Progress<int> posts reports to the context it was created on. Reports from a superseded
      // run are dropped by the generation check.
      var progress = new Progress<int>(delegate(int a)
      {
        if (generation == loadGeneration)
        {
          LoadingProgress = a;
        }
      });

      // Captured now so the background work uses the type that started this run, even if the
      // selection changes meanwhile.
      var logType = selectedLogType;

      IsLoading = true;
      // Writes the field rather than the setter so clearing the date does not start
      // LoadSelectedLog; the notification is raised by hand.
      selectedLogDate = null;
      RaisePropertyChanged("SelectedLogDate");
      LogDates = [];
      SelectedLogText = string.Empty;
      try
      {
        Func<Dictionary<DateTime, List<string>>> func = delegate
        {
          if (logType == HelpLogTypes.Diagnostic)
          {
            // Each diagnostic date gets an empty file list, since LoadSelectedLog reads diagnostic
            // logs by date.
            return DiagnosticLogHelper.GetDiagnosticLogDates(progress, token)!.ToDictionary((DateTime a) => a, (DateTime a) => new List<string>());
          }

          var text = (logType == HelpLogTypes.AutomaticMaintenance) ? ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER! : ProgramConstants.ERROR_LOGS_FOLDER!;

          Dictionary<DateTime, List<string>> dictionary = [];
          if (!Directory.Exists(text))
          {
            // A missing folder yields no dates rather than an error.
            return dictionary;
          }

          // File names are parsed with LOG_FILE_DATE_FORMAT in invariant culture. Names that fail
          // to parse are skipped, and files parsing to the same date share one key.
          foreach (string text2 in Directory.GetFiles(text, "*" + LogWriter.LOG_FILE_EXTENSION))
          {
            token.ThrowIfCancellationRequested();
            if (DateTime.TryParseExact(Path.GetFileNameWithoutExtension(text2), LogWriter.LOG_FILE_DATE_FORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime key))
            {
              if (!dictionary.TryGetValue(key, out List<string>? value))
              {
                dictionary[key] = value = [];
              }

              value.Add(text2);
            }
          }

          return dictionary;
        };

        var logFiles = await Task.Run(func);
        // A newer load started during the await; its state wins, so this result is discarded.
        if (generation != loadGeneration)
        {
          return;
        }

        logFilesByDate = logFiles;
        // Newest first, so the first entry below is the latest day.
        LogDates = [.. logFiles.Keys.OrderByDescending((DateTime a) => a)];
        // Remains visible when there are no dates: the field is already null, so assigning null
        // below does not trigger a reload.
        SelectedLogText = context.ProgramUI.None!;
        // A non-null date starts LoadSelectedLog, which increments loadGeneration. This run's
        // finally then sees a mismatch and leaves IsLoading and LogLines to that load.
        SelectedLogDate = LogDates.Cast<DateTime?>().FirstOrDefault();
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception exception)
      {
        if (generation != loadGeneration)
        {
          return;
        }

        DiagnosticLogger.WriteErrorLog("HelpWindowViewModel.LoadLogDates() Error:\n" + exception, exception, "NWS Desktop - Problem loading help logs", false);
        var errorDialog = new ErrorDetailsDialog(exception.ToString())
        {
          Owner = Application.Current.MainWindow,
          DataContext = this
        };

        errorDialog.ShowDialog();
      }
      finally
      {
        if (generation == loadGeneration)
        {
          // Shows the current text as one line, for example the "None" label when no dates were
          // found, or an empty string after an error.
          LogLines = [SelectedLogText!];
          IsLoading = false;
        }
      }
    }

    private async void LoadSelectedLog()
    {
      int generation = ++loadGeneration;
      loadCancellation?.Cancel();
      loadCancellation?.Dispose();
      loadCancellation = new CancellationTokenSource();
      var token = loadCancellation.Token;

      var progress = new Progress<int>(delegate(int a)
      {
        if (generation == loadGeneration)
        {
          LoadingProgress = a;
        }
      });

      var logDate = selectedLogDate;

      var logType = selectedLogType;

      // The file list is copied on the UI thread before the background read, so a later reload
      // that replaces logFilesByDate cannot change it.
      List<string> logFiles = logDate.HasValue && logFilesByDate.TryGetValue(logDate.Value, out List<string>? value) ? value.ToList() : [];
      IsLoading = true;
      SelectedLogText = string.Empty;
      try
      {
        // With no selected date, the "None" label is shown, and finally copies it into LogLines.
        if (!logDate.HasValue)
        {
          SelectedLogText = context.ProgramUI.None!;
          return;
        }

        Func<(string stringBuilder, List<string> logLines)> func = () =>
        {
          List<string> list = [];

          string source;

          if (logType == HelpLogTypes.Diagnostic)
          {
            list.Add(DiagnosticLogHelper.ReadDiagnosticLog(logDate.Value, progress, token));
          }
          else
          {
            // FileShare.ReadWrite allows reading files another writer still holds open. Each
            // file's content becomes one entry, and the entries are joined with newlines.
            foreach (var text in logFiles)
            {
              token.ThrowIfCancellationRequested();
              using FileStream fileStream = new(text, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
              using StreamReader streamReader = new(fileStream);
              list.Add(streamReader.ReadToEnd());
            }
          }

          source = string.Join(Environment.NewLine, list);
          // No content or whitespace-only content shows the "None" label instead.
          if (string.IsNullOrWhiteSpace(source))
          {
            source = context.ProgramUI.None!;
          }

          List<string> list2 = [];
          using StringReader stringReader = new(source);
          string line;
          while ((line = stringReader.ReadLine()!) != null)
          {
            token.ThrowIfCancellationRequested();
            // Blank lines are kept as a single space, so they remain as entries in the list.
            if (line.Length == 0)
            {
              list2.Add(" ");
              continue;
            }

            // Long lines are cut into 1024-character pieces: a 2500-character line gives pieces of
            // 1024, 1024 and 452.
            for (int i = 0; i < line.Length; i += 1024)
            {
              list2.Add(line.Substring(i, Math.Min(1024, line.Length - i)));
            }
          }

          return (source, list2);
        };

        var tuple = await Task.Run(func);
        if (generation == loadGeneration)
        {
          SelectedLogText = tuple.stringBuilder;
          LogLines = tuple.logLines;
          // Set to full for every type once the text is applied.
          LoadingProgress = 100;
        }
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception exception)
      {
        if (generation != loadGeneration)
        {
          return;
        }

        DiagnosticLogger.WriteErrorLog("HelpWindowViewModel.LoadSelectedLog() Error:\n" + exception, exception, "NWS Desktop - Problem loading packet log", false);
        var errorDialog = new ErrorDetailsDialog(exception.ToString())
        {
          Owner = Application.Current.MainWindow,
          DataContext = this
        };

        errorDialog.ShowDialog();
      }
      finally
      {
        if (generation == loadGeneration)
        {
          // If this load produced no lines, because there was no date or an error occurred, the
          // current text is shown as a single line.
          if (LogLines.Count == 0)
          {
            LogLines = [SelectedLogText!];
          }

          IsLoading = false;
        }
      }
    }

    /// <summary>
    /// Export is allowed only when neither a save nor a load is running.
    /// </summary>
    public ICommand SaveDiagnosticLogs => new RelayCommand(ExportDiagnosticLogs, () => !isSaving && !IsLoading);

    private async void ExportDiagnosticLogs()
    {
      // The default name ends with today's date in MM-dd-yyyy. Cancelling the dialog leaves all
      // state unchanged.
      SaveFileDialog saveFileDialog = new()
      {
        Title = context.ProgramUI.SaveDiagnosticLogs,
        FileName = "NWS_Desktop_Diagnostic_Logs_" + DateTime.Now.ToString("MM-dd-yyyy"),
        DefaultExt = ".zip",
        Filter = "Zip Archive (.zip)|*.zip"
      };

      if (!saveFileDialog.ShowDialog().GetValueOrDefault())
      {
        return;
      }

      // Set only after a file is chosen and cleared in finally, so refresh and save stay disabled
      // for the whole export.
      isSaving = true;

      CommandManager.InvalidateRequerySuggested();

      try
      {
        await Task.Run(delegate
        {
          // Runs off the UI thread; the success dialog appears only if Export returns without
          // throwing.
          DiagnosticLogHelper.Export(saveFileDialog.FileName);
        });

        new MessageDialog2(context.ProgramUI.LogFileSavedSuccessfully)
        {
          Owner = Application.Current.MainWindow,
          DataContext = this
        }.ShowDialog();
      }
      catch (Exception ex)
      {
        Exception exception = ex;
        DiagnosticLogger.WriteErrorLog("HelpWindowViewModel.SaveDiagnosticLogs() Error:\n" + exception, exception, "NWS Desktop - Problem saving diagnostic logs", false);
        new ErrorDetailsDialog(exception.ToString())
        {
          Owner = Application.Current.MainWindow,
          DataContext = this
        }.ShowDialog();
      }
      finally
      {
        isSaving = false;

        CommandManager.InvalidateRequerySuggested();
      }
    }

    private string GetLogTypeText(HelpLogTypes logType) => UiLabelResolver.GetHelpLogLabel(context.ProgramUI, logType);

    private bool CanRefreshLogs() => !IsLoading && !isSaving;

    /// <summary>
    /// Copy requires a finished load with a chosen date and non-blank text.
    /// </summary>
    private bool CanCopyLogs()
    {
      if (!IsLoading)
      {
        return SelectedLogDate.HasValue && !string.IsNullOrWhiteSpace(SelectedLogText);
      }

      return false;
    }

  }
}
