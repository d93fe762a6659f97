/*
 * Sets up the WPF application: startup enforces a single running instance through a named mutex,
 * loads icon sets and the component license, switches to software rendering when matching modules
 * are loaded, sets culture and date-editor defaults, and registers four global exception hooks.
 * The hooks log through DiagnosticLogger, then either swallow known harmless failures or show a
 * modal popup on the UI dispatcher. A popup is owned by the main window only when that window is
 * loaded and has a handle. NWSDataObject holds the shared congregation view model and notifies
 * bindings when it is replaced.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using Syncfusion.Licensing;
using FrameworkElement = System.Windows.FrameworkElement;

namespace PublicSpeakerSharing {
    public sealed partial class NwsApplication : Application, System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Named mutex requested as initially owned; if another process already holds the name,
        /// this instance does not own it. The static field keeps it alive for the whole process.
        /// </summary>
        private static readonly Mutex _mutex = new Mutex(true, "69BC2E2E-04A9-481C-8C91-936538CE19F5");

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private CongregationDataViewModel _nwsDataObject;
        /// <summary>
        /// Shared congregation view model; bindings are told only when a different object is
        /// assigned.
        /// </summary>
        public CongregationDataViewModel NWSDataObject {
            get {
                return _nwsDataObject;
            }
            set {
                // Assigning the same object again raises no PropertyChanged, so bound views do not
                // refresh for nothing.
                if (_nwsDataObject == value) return;

                _nwsDataObject = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(NWSDataObject)));
            }
        }

        /// <summary>
        /// Logging is shut down before base.OnExit runs the Exit event.
        /// </summary>
        protected override void OnExit(ExitEventArgs e) {
            // Gracefully shutdown the logging system
            DiagnosticLogHelper.Shutdown();

            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e) {
            // JSON serialization is configured first, before anything else in startup can
            // serialize.
            HelperMethods.ConfigureJsonSerialization();

            try {
                // A zero timeout tests for ownership without blocking; a second instance that
                // cannot take the mutex asks the application to shut down.
                if (!_mutex.WaitOne(TimeSpan.Zero, true)) {
                    Application.Current.Shutdown();
                }
            } catch (AbandonedMutexException) {
                // Mutex was abandoned, continue as if we acquire it.
            }

            // Icons are loaded from the file location first, then from the embedded resource in
            // this assembly.
            FontAwesome6.Svg.FontAwesomeSvg.LoadFromDirectory(ProgramConstants.FONT_AWESOME_FILE);
            FontAwesome6.Svg.FontAwesomeSvg.LoadFromResource($"NWS_Desktop.FontAwesome.svg", typeof(NwsApplication).Assembly);

            /// See the "Sample/Sample.SfGridControl/TLS/Syncfusion.Licensing.cs" 
            /// file in your installed Syncfusion location 
            /// (for example - "C:\Program Files (x86)\Syncfusion\Essential Studio\Release_Number\") 
            /// for licensing a Syncfusion application.
            SyncfusionLicenseProvider.RegisterLicense("SYNCFUSION_LICENSE_KEY");

            #region Software Rendering
            /// System.Runtime.InteropServices.COMException was caused by..
            /// 1) The application is rendering with hardware acceleration, but a video card or display driver is present that is disallowed
            /// 2) It is possible to disable hardware acceleration... through RenderOptions class
            /// so we can make the program render in software mode when we detect these dlls in the process
            foreach(var module in Process.GetCurrentProcess().Modules) {
                // The module's ToString text includes its name; lowercasing makes the match
                // case-insensitive, and a single matching module switches the whole process to
                // software rendering.
                var moduleName = module.ToString();

                if (moduleName.ToLower().Contains("igd")) {
                    /// switch to software only to prevent System.Runtime.InteropServices.COMException
                    RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                }
            }
            #endregion

            #region Syncfusion Date Time Ghost Value Fix
            /// this is still returning False. Ghost values may still appear
            /// https://help.syncfusion.com/cr/wpf/Syncfusion.Windows.Shared.DateTimeBase.html#Syncfusion_Windows_Shared_DateTimeBase_IsEmptyDateEnabled
            /// https://help.syncfusion.com/wpf/grid/cell-types#date-and-time-columns
            /// 
            /// renders the time in hh:mm:ss tt
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
            // Every DateTimeEdit now defaults IsEmptyDateEnabled to true unless a value is set on
            // the control itself.
            Syncfusion.Windows.Shared.DateTimeBase.IsEmptyDateEnabledProperty.OverrideMetadata(typeof(Syncfusion.Windows.Shared.DateTimeEdit), new FrameworkPropertyMetadata(true));
            #endregion

            #region Exception Logging and Toast Notification
            // The hooks are registered only at the end of OnStartup, so an exception thrown
            // earlier in startup does not reach them.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => CurrentDomain_OnUnhandledException(args);
            Dispatcher.UnhandledException += (sender, args) => Dispatcher_OnUnhandledException(args);
            // This is the hook that can mark UI-thread exceptions as handled and keep the
            // application running.
            Application.Current.DispatcherUnhandledException += CurrentOnDispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += (sender, args) => TaskScheduler_UnobservedTaskException(args);
            #endregion
        }

        /// <summary>
        /// Conditions are tested in order and the first match wins; every branch ends with
        /// SetObserved, so no unobserved task exception is escalated from here.
        /// </summary>
        private static void TaskScheduler_UnobservedTaskException(UnobservedTaskExceptionEventArgs args) {
            // All() requires every flattened inner exception to match, so a mix of matching and
            // other exceptions falls through; an empty inner list also matches.
            if (args.Exception.Flatten().InnerExceptions.All(inner => inner is HttpRequestException && inner.StackTrace?.Contains("ApplyOptimizedRead") == true)) {
                args.SetObserved();
                DiagnosticLogger.WriteErrorLog("UnobservedTaskException (suppressed): " + Environment.NewLine + args.Exception?.ToString(), null, StringResolver.GetString(-280913763), false);
            } else if (args.Exception.Flatten().InnerExceptions.All(inner => inner is HttpRequestException &&
                        inner.InnerException is IOException &&
                        inner.InnerException.InnerException is Win32Exception win32Exception &&
                        win32Exception.GetType().FullName == "System.Net.Internal.SslClientAuthenticationException" &&
                        win32Exception.NativeErrorCode == 12030 &&
                        (inner.InnerException.StackTrace?.Contains("CreateAuthenticatedStreamAsync") == true) &&
                        (inner.StackTrace?.Contains(StringResolver.GetString(-280912228)) == true))) {

                // Logged with the full text before it is marked observed.
                DiagnosticLogger.WriteErrorLog(args.Exception?.ToString() + Environment.NewLine + args.Exception.Message, null, StringResolver.GetString(-280913763), false);
                args.SetObserved();

            } else if (args.Exception != null && args.Exception.InnerException is Grpc.Core.RpcException) {
                // A gRPC RpcException as the direct inner exception is marked observed with no log
                // and no popup.
                args.SetObserved();
            } else if (args.Exception != null && args.Exception.ToString().Contains("0x80004005") || args.Exception?.InnerException is System.OutOfMemoryException) {
                DiagnosticLogger.WriteErrorLog(args.Exception?.ToString() + Environment.NewLine + args.Exception.Message, null, StringResolver.GetString(-280913763), false);

                // This event can arrive off the UI thread, so the window is built through Invoke,
                // which blocks the raising thread until the dialog closes.
                Application.Current.Dispatcher.Invoke(() => {
                    DraggableWindow window = new DraggableWindow();
                    // Setting Owner to a window that has not been shown throws, so ownership is
                    // assigned only when the main window is loaded and has a handle.
                    if (Application.Current.MainWindow?.IsLoaded == true && new WindowInteropHelper(Application.Current.MainWindow).Handle != IntPtr.Zero) {
                        window.Owner = Application.Current.MainWindow;
                    }
                    window.ShowDialog();
                });

                args.SetObserved();
            } else {
                DiagnosticLogger.WriteErrorLog(args.Exception?.ToString() + Environment.NewLine + args.Exception.Message, null, StringResolver.GetString(-280913763), false);

                Application.Current.Dispatcher.Invoke(() => {
                    // Anything not matched above is logged and shown in full in an error popup.
                    JobErrorPopup window = new JobErrorPopup(StringResolver.GetString(-280912134) + args.Exception.ToString());
                    if (Application.Current.MainWindow?.IsLoaded == true && new WindowInteropHelper(Application.Current.MainWindow).Handle != IntPtr.Zero) {
                        window.Owner = Application.Current.MainWindow;
                    }
                    window.ShowDialog();
                });

                args.SetObserved();
            }
        }

        /// <summary>
        /// Logs first, then quietly handles three known patterns; anything else shows a closing
        /// popup and leaves Handled false, so WPF still treats it as unhandled.
        /// </summary>
        private static void CurrentOnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs args) {
            DiagnosticLogger.WriteErrorLog(args.Exception?.ToString() + Environment.NewLine + args.Exception.Message, null, StringResolver.GetString(-280913874), false);
            // Both the exception type, the HResult and a RevokeDragDrop frame in the stack must
            // match before it is swallowed.
            if (args.Exception is COMException && args.Exception.HResult == -2144980991) {
                if (args.Exception.StackTrace?.Contains("RevokeDragDrop") == true) {
                    args.Handled = true;
                    return;
                }
            }
            if (args.Exception is ElementNotAvailableException) {
                if (args.Exception.StackTrace?.Contains("GetUpdatedCache") == true) {
                    args.Handled = true;
                    return;
                }
            }

            // Any ArgumentOutOfRangeException whose ParamName is "value" is swallowed, wherever it
            // was thrown.
            if (args.Exception is ArgumentOutOfRangeException argumentOutOfRangeException &&
                argumentOutOfRangeException.ParamName == "value") {
                args.Handled = true;
                return;
            }

            // The popup is modal, so the exception continues only after the user closes it.
            Application.Current.Dispatcher.Invoke(() => {
                JobErrorPopup window = new JobErrorPopup("Job Error \u2013 Application Closing\n\n" + args.Exception.ToString());
                if (Application.Current.MainWindow?.IsLoaded == true && new WindowInteropHelper(Application.Current.MainWindow).Handle != IntPtr.Zero) {
                    window.Owner = Application.Current.MainWindow;
                }

                window.ShowDialog();

            });
        }

        /// <summary>
        /// Covers dispatchers other than the application's own; that one is left to
        /// CurrentOnDispatcherUnhandledException.
        /// </summary>
        private static void Dispatcher_OnUnhandledException(DispatcherUnhandledExceptionEventArgs args) {
            // Returns before logging, so exceptions already handled or raised on the application
            // dispatcher are not logged twice.
            if (args.Handled || args.Dispatcher == Application.Current?.Dispatcher) return;
            DiagnosticLogger.WriteErrorLog(args.Exception?.ToString() + Environment.NewLine + args.Exception.Message, null, StringResolver.GetString(-280912966), false);
            if (args.Exception is COMException && args.Exception.HResult == -2144980991) {
                if (args.Exception.StackTrace?.Contains("RevokeDragDrop") == true) {
                    args.Handled = true;
                    return;
                }
            }

            Application.Current.Dispatcher.Invoke(() => {
                JobErrorPopup window = new JobErrorPopup("Job Error \u2013 Application Closing\n\n" + args.Exception.ToString());
                // Unlike the other popups, this one gets no Owner.
                window.ShowDialog();
            });
        }

        private static void CurrentDomain_OnUnhandledException(UnhandledExceptionEventArgs args) {
            // ExceptionObject is not always an Exception; then ex is null and the fallback message
            // is used.
            Exception ex = args.ExceptionObject as Exception;
            string terminatingMessage = args.IsTerminating ? " [Application is shutting down...]" : string.Empty;
            string message = ex?.Message ?? "An unmanaged exception occured.";
            // For example, Message "X" with IsTerminating true gives "X [Application is shutting
            // down...]".
            message = message + terminatingMessage;

            DiagnosticLogger.WriteErrorLog(ex?.ToString() + Environment.NewLine + message, null, StringResolver.GetString(-280913100), false);

            // When the runtime is terminating, the process still ends after this dialog closes.
            Application.Current.Dispatcher.Invoke(() => {
                JobErrorPopup window = new JobErrorPopup("Job Error \u2013 Application Closing\n\n" + ex?.ToString() + Environment.NewLine + message);
                if (Application.Current.MainWindow?.IsLoaded == true && new WindowInteropHelper(Application.Current.MainWindow).Handle != IntPtr.Zero) {
                    window.Owner = Application.Current.MainWindow;
                }

                window.ShowDialog();
            });
        }
    }
}
