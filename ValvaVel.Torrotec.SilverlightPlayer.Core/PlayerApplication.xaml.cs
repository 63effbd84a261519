namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.Windows;
    using System.Windows.Browser;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using ValvaVel.Torrotec.SilverlightPlayer.Interop;
    using ValvaVel.Torrotec.SilverlightPlayer.Core.TorrotecPlayerService;
    using ValvaVel.Silverlight.Core;

    /// <summary>
    /// Runs the Torrotec video player application.
    /// </summary>
    public partial class PlayerApplication : UserControl, IPlayerApplicationControl
    {
        /// <summary>
        /// This is the most bookmarks the bookmark saver is given to keep.
        /// </summary>
        private const int maxBookmarks = 10;

        /// <summary>
        /// The isolated storage key of the identity ticket.
        /// </summary>
        private const string IdentityTicketKey = "silverlight.player.identity.ticket.1.0";

        private ITorrotecPlayer model;
        private IPlayerView view;
        private Type viewType;
        private Type viewModelType;
        private PlayerViewModel viewModel;
        private bool inFullScreenMode;
        private ApplicationState appState;
        private BookmarkSaver bookmarkSaver;
        private VolumeSaver volumeSaver;
        private Grid gridRoot;
        private Grid gridPlayer;
        private Grid gridFullScreenPlayer;
        private Grid gridMedia;
        private Grid gridErrorDialog;
        private Grid gridErrorOverlay;
        private Grid gridDiagnosticsOverlay;
        private ErrorOverlayControl errorOverlay;
        private ErrorDialogControl errorDialog;
        private DiagnosticsOverlayControl diagnosticsOverlay;
        private FrameworkElement fullScreenPlayer;
        private PlayerScriptApi scriptApi;
        private bool wasViewOpenReported;

        /// <summary>
        /// Exposes player operations to script on the hosting page.
        /// </summary>
        [ScriptableType]
        public class PlayerScriptApi
        {
            /// <summary>
            /// Gets or sets the PlayerApp.
            /// </summary>
            public PlayerApplication PlayerApp { get; set; }

            /// <summary>
            /// Gets the model.
            /// </summary>
            private ITorrotecPlayer Model
            {
                get { return this.PlayerApp.Model; }
            }

            /// <summary>
            /// Plays the media.
            /// </summary>
            [ScriptableMember]
            public void Play()
            {
                // Every script entry point tolerates being called before a manifest has produced a
                // model.
                if (this.Model == null)
                {
                    return;
                }

                this.Model.Play();                
            }

            /// <summary>
            /// Pauses the media.
            /// </summary>
            [ScriptableMember]
            public void Pause()
            {
                if (this.Model == null)
                {
                    return;
                }

                this.Model.Pause();                
            }

            /// <summary>
            /// Gets the current position.
            /// </summary>
            /// <returns> The media time, in milliseconds.</returns>
            [ScriptableMember]
            public int GetCurrentPosition()
            {
                if (this.Model == null)
                {
                    return 0;
                }

                // Convert.ToInt32 rounds the double to the nearest integer. It throws
                // OverflowException past int.MaxValue milliseconds, which is about 24.8 days.
                return Convert.ToInt32(this.Model.CurrentPosition.TotalMilliseconds);
            }

            /// <summary>
            /// Gets the total duration of the media.
            /// </summary>
            /// <returns>The duration of the media, in milliseconds.</returns>
            [ScriptableMember]
            public int GetDuration()
            {
                if (this.Model == null)
                {
                    return 0;
                }

                // This converts the same way as GetCurrentPosition, so durations beyond
                // int.MaxValue milliseconds throw.
                return Convert.ToInt32(this.Model.Duration.TotalMilliseconds);
            }

            /// <summary>
            /// Sets the current position.
            /// </summary>
            /// <param name="milliseconds">The current media time, in milliseconds.</param>
            [ScriptableMember]
            public void SetCurrentPosition(int milliseconds)
            {
                if (this.Model == null)
                {
                    return;
                }

                // The value is passed through without range checks, so negative or past-the-end
                // positions reach the model as given.
                this.Model.CurrentPosition = TimeSpan.FromMilliseconds(milliseconds);
            }

            /// <summary>
            /// Reports an error that was detected outside of the player.
            /// </summary>
            /// <param name="errorType">The type of error that was detected.</param>
            /// <param name="errorMessage">A detailed description of the error.</param>
            /// <param name="errorCode">The error code.</param>
            [ScriptableMember]
            public void ReportError(string errorType, string errorMessage, string errorCode)
            {
                // Script-reported errors go through the same path as managed exceptions, which
                // filters some type and code pairs.
                var ex = new ScriptReportedErrorException(errorType, errorMessage, errorCode);
                if (this.PlayerApp != null)
                {
                    this.PlayerApp.ReportUnhandledException(ex);
                }
            }

            /// <summary>
            /// Gets the last media view.
            /// </summary>
            /// <returns>IDictionary.</returns>
            [ScriptableMember]
            public IDictionary<string, object> GetLastMediaView()
            {
                // The dictionary is always returned, possibly empty, so script can test its keys
                // without checking for null.
                Dictionary<string, object> mediaView = new Dictionary<string, object>();
                if (this.Model == null)
                {
                    return mediaView;
                }

                if (this.Model.LastStartPosition.HasValue)
                {
                    // Both positions are truncated to whole seconds before subtracting. Example: a
                    // current position of 125.9 s and a last start of 60.4 s give 125 - 60 = 65.
                    int duration = (int)this.Model.CurrentPosition.TotalSeconds - (int)this.Model.LastStartPosition.Value;
                    // A zero or negative span, such as after seeking backwards, returns an empty
                    // dictionary rather than a partial one.
                    if (duration > 0)
                    {
                        mediaView.Add("PlaybackTicket", this.PlayerApp.PlaybackTicket);
                        mediaView.Add("ServiceEndpoint", this.PlayerApp.PlayerServiceUri.AbsolutePath);
                        mediaView.Add("StartTime", (int)this.Model.LastStartPosition.Value);
                        mediaView.Add("Duration", duration);
                    }
                }

                return mediaView;
            }

            /// <summary>
            /// Called on mouse enter.
            /// </summary>
            [ScriptableMember]
            public void OnMouseEnter()
            {
                // Script calls are forwarded to the managed events so views can react to pointer
                // movement over the host page element.
                if (PlayerApp.ExternalMouseEnter != null)
                {
                    PlayerApp.ExternalMouseEnter(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Called on mouse leave.
            /// </summary>
            [ScriptableMember]
            public void OnMouseLeave()
            {
                if (PlayerApp.ExternalMouseLeave != null)
                {
                    PlayerApp.ExternalMouseLeave(this, EventArgs.Empty);
                }
            }
        }


        private Strings strings = new Strings();
        /// <summary>
        /// The preferred slide size normal
        /// </summary>
        private Size preferredSlideSizeNormal = new Size(0, 0);


        /// <summary>
        /// The preferred slide size fullscreen
        /// </summary>
        private Size preferredSlideSizeFullscreen = new Size(0, 0);

        /// <summary>
        /// The log
        /// </summary>
        private PlayerLog log = PlayerLog.Instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayerApplication" /> class.
        /// </summary>
        public PlayerApplication()
        {
            this.InitializeComponent();

            PlayerLog.Instance.Append(LogLevel.Informational, "Settings.Windowless = " + Application.Current.Host.Settings.Windowless );

            // create script api object and wire up callback
            this.scriptApi = new PlayerScriptApi {PlayerApp = this };

            // initialize the data strategy to use the configured service endpoint
            this.DataStrategy = new ConnectedDataStrategy(() => this.PlayerServiceUri);
            // The lambdas read PlayerServiceUri on each call, so the host can set it after
            // construction.
            this.ReportingStrategy = new ConnectedReportingStrategy(() => this.PlayerServiceUri);
            // -1 means no start position was given; see CalculatePlayFrom.
            this.PlayFrom = -1;
            this.AllowFullScreen = false;
            this.CanPopOut = false;
            this.InteractivityEnabled = false;
            this.BookmarksEnabled = true;
            // The help page is resolved relative to the location the application was loaded from.
            this.HelpUri = new Uri(Application.Current.Host.Source, "../../Help/Torrotec/OverviewFullVersion.htm");
            Application.Current.Exit += Application_Exit;

        }

        /// <summary>
        /// Gets the data strategy.
        /// </summary>
        public IPlayerDataStrategy DataStrategy { get; set; }
        
        /// <summary>
        /// Gets the reporting strategy.
        /// </summary>
        public IReportingStrategy ReportingStrategy { get; set; }

        /// <summary>
        /// Initializes the data.
        /// </summary>
        /// <typeparam name="Tv"> The type of the view.</typeparam>
        /// <typeparam name="Tvm"> The type of the view model.</typeparam>
        public void Startup<Tv, Tvm>()
            where Tv : FrameworkElement, IPlayerView
            where Tvm : PlayerViewModel
        {
            Startup(
                (IPlayerView) Activator.CreateInstance(typeof (Tv)),
                typeof (Tvm));
        }

        /// <summary>
        /// Starts up.
        /// </summary>
        /// <param name="playerViewType">Type of the player view.</param>
        /// <param name="playerViewModelType">Type of the player view model.</param>
        /// <exception cref="System.ArgumentNullException">playerViewType</exception>
        /// <exception cref="System.ArgumentException">playerViewType must implement IPlayerView.</exception>
        public void Startup(Type playerViewType, Type playerViewModelType)
        {
            if (playerViewType == null)
                throw new ArgumentNullException("playerViewType");

            var playerView = Activator.CreateInstance(playerViewType) as IPlayerView;
            if (playerView == null)
                throw new ArgumentException("playerViewType must implement IPlayerView.");

            if (playerViewModelType == null)
                throw new ArgumentNullException("playerViewModelType");

            // The type is only checked here; the instance is created when the manifest arrives.
            if (!typeof (PlayerViewModel).IsAssignableFrom(playerViewModelType))
                throw new ArgumentException("playerViewModelType must extend PlayerViewModel.");

            Startup(playerView, playerViewModelType);
        }

        /// <summary>
        /// Starts up.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="viewModelType">Type of the view model.</param>
        private void Startup(IPlayerView view, Type viewModelType)
        {
            log.Append(LogLevel.Informational, "Startup.");

            // The object is registered under "PlayerScriptApi"; host-page script must use that
            // name.
            if (EnableScriptApi)
            {
                // make script api accessible 
                HtmlPage.RegisterScriptableObject("PlayerScriptApi", this.scriptApi);
            }

            IPlayerView viewToUse = view;
            // A pop-out replaces the requested view with its fullscreen view type, when it has
            // one, as the main view.
            if ( IsPopOut && viewToUse.FullScreenPlayer != null ) {
                viewToUse = (IPlayerView)Activator.CreateInstance(viewToUse.FullScreenPlayer);
            }

            this.view = viewToUse;
            this.viewType = viewToUse.GetType();
            this.viewModelType = viewModelType;

            this.SizeChanged += Content_Resized;
            CreateVisualTree();
            // The view is added only after CreateVisualTree has filled gridPlayer.
            this.gridPlayer.Children.Add((FrameworkElement)viewToUse);

            this.gridRoot.KeyDown += gridRoot_KeyDown;
            this.gridRoot.KeyUp += gridRoot_KeyUp;

            // wire up to dialog and overlay close so we can hide them
            this.errorDialog.DialogClosed += (sender, e) => { this.gridErrorDialog.Visibility = Visibility.Collapsed; };
            this.errorOverlay.OverlayClosed += (sender, e) => { this.gridErrorOverlay.Visibility = Visibility.Collapsed; };

            // This state goes to the view before any data is requested.
            this.SetApplicationState(ApplicationState.Initializing);

            Load();
        }

        /// <summary>
        /// Gets bool represeting the capability to re-load the PlayerApplication
        /// </summary>
        public bool CanReload
        {
            // Reload is refused only while a load is in progress.
            get { return this.appState != ApplicationState.Initializing && this.appState != ApplicationState.LoadingPresentation; }
        }

        /// <summary>
        /// Reloads the application's data and view.
        /// </summary>
        public void Reload()
        {
            if (CanReload)
            {
                // The state is set before Load so CanReload turns false for the whole load.
                this.SetApplicationState(ApplicationState.LoadingPresentation);
                Load();
            }
            else
            {
                // Callers are expected to test CanReload first. This exception marks a reload
                // attempted during a load.
                throw new InvalidOperationException("PlayerApplication cannot reload while it's loading another presentation. Check CanReload prior to calling this.");
            }
        }

        /// <summary>
        /// Stop playing/streaming and reset anything that has been initialized.
        /// </summary>
        public void EndPresentationSession()
        {
            // Volume and bookmark are saved before Unload while the model still holds its position
            // and volume.
            SaveExitVolume();
            BookmarkExitPosition();
            if (this.Model != null)
            {
                this.Model.Unload();
            }
        }

        /// <summary>
        /// Reports an exception that was unhandled by the player to the end-user.
        /// </summary>
        /// <param name="ex"> Exception to be reported to the end-user.</param>
        public void ReportUnhandledException(Exception ex)
        {
            
            var scriptReportedException = ex as ScriptReportedErrorException;
            if (scriptReportedException != null)
            {
                // These exact type and code pairs from script are dropped without showing the
                // overlay. Matching is on exact string equality, so the case must match.
                if ((scriptReportedException.ErrorCode == "4001") && (scriptReportedException.ErrorType == "ImageError"))
                {
                    // ignore this
                    return;
                }

                if((scriptReportedException.ErrorCode == "4009") && (scriptReportedException.ErrorType == "ManagedRuntimeError") )
                {
                    // ignore this
                    return;
                }

                if ((scriptReportedException.ErrorCode == "4001") && (scriptReportedException.ErrorType == "MediaError"))
                {
                    // ignore this
                    return;
                }
            }

            // Before Startup has built the visual tree, the overlay fields are null and reported
            // errors are dropped.
            if (this.gridErrorOverlay == null || this.errorOverlay == null)
            {
                return;
            }
            
            // load the error data
            this.errorOverlay.LoadException(ex);

            // display the error overlay
            this.gridErrorOverlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the text in an error dialog.
        /// </summary>
        public void ShowErrorDialog(string title, string message)
        {
            if (this.gridErrorDialog == null || this.errorDialog == null)
            {
                return;
            }

            this.errorDialog.LoadError(title, message);
            this.gridErrorDialog.Visibility = Visibility.Visible;

            // Showing an error dialog moves the application to Ready, which also makes CanReload
            // true.
            this.SetApplicationState(ApplicationState.Ready);
        }

        /// <summary>
        /// Hides any visible error dialog.
        /// </summary>
        public void HideErrorDialog()
        {
            if (this.gridErrorDialog == null || this.errorDialog == null)
            {
                return;
            }

            this.gridErrorDialog.Visibility = Visibility.Collapsed;
        }

        private bool useFullScreenView;

        /// <summary>
        /// Gets or sets a value indicating whether the player should use the fullscreen view.
        /// </summary>
        /// <value>
        /// <c>true</c> if [use full screen view]; otherwise, <c>false</c>.
        /// </value>
        public bool UseFullScreenView
        {
            get
            { 
                return useFullScreenView; 
            }
            set
            {
                // Setting the same value again raises no event and causes no view switch.
                if (this.useFullScreenView == value)
                {
                    return;
                }

                this.useFullScreenView = value;
                if (this.useFullScreenView)
                {
                    // notify that the view is about to change
                    OnUseFullScreenViewChanged();

                    this.OnEnterFullScreen();
                }
                else
                {
                    // Leaving fullscreen view is deferred to a later dispatcher pass, while
                    // entering runs immediately. Right after the setter returns false, the
                    // fullscreen view can therefore still be the active one.
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        // notify that the view is about to change
                        OnUseFullScreenViewChanged();
                        
                        this.OnExitFullScreen();
                    });
                }
            }
        }

        /// <summary>
        /// Occurs when UseFullScreenView is changed.
        /// </summary>
        public event EventHandler UseFullScreenViewChanged;

        /// <summary>
        /// Raises the UseFullScreenViewChanged event.
        /// </summary>
        protected void OnUseFullScreenViewChanged()
        {
            if (this.UseFullScreenViewChanged != null)
            {
                this.UseFullScreenViewChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when UseScreenReaderView is changed.
        /// </summary>
        public event EventHandler UseScreenReaderViewChanged;

        /// <summary>
        /// Called when [use screen reader view changed].
        /// </summary>
        public void OnUseScreenReaderViewChanged()
        {
            var handler = this.UseScreenReaderViewChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets a value indicating whether keyboard input is allowed, which is not the case in fullscreen mode.
        /// </summary>
        public bool IsKeyboardInputAllowed
        {
            get
            {
                // Keyboard input is reported as not allowed whenever the plug-in itself is in
                // fullscreen mode.
                return !Application.Current.Host.Content.IsFullScreen;
            }
        }

        /// <summary>
        /// Gets or sets unique identity of the current Presentation.
        /// </summary>
        public string PresentationId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the identifier of the player whose options are retrieved.
        /// </summary>
        public string PlayerId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the URL of the webpage that spawned this player, used to verify access to the application server.
        /// </summary>
        public string UrlReferrer
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the URI of the Manifest.
        /// </summary>
        public Uri ManifestUri
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the URI of the Torrotec Player Service.
        /// </summary>
        public Uri PlayerServiceUri
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the playback ticket, which enables anonymous access to the data exposed by the service.
        /// </summary>
        public string PlaybackTicket
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the identity ticket, which uniquely identifies an authenticated user.
        /// </summary>
        public string IdentityTicket
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets an authorization ticket used to request a playback ticket.
        /// </summary>
        public string AuthTicket
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether a cover view should be displayed behind the main view.
        /// </summary>
        public bool ShowCover
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the presentation should automatically begin playback or wait for a respone from the end user.  
        /// </summary>
        public bool? AutoPlay
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the position in which to begin playback of the current presentation (in milliseconds). 
        /// </summary>
        public int PlayFrom
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the duration of the clip (in milliseconds).
        /// </summary>
        public int ClipDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is the primary single-video application, or a pop-out application.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is a pop-out application; otherwise, <c>false</c>.
        /// </value>
        public bool IsPopOut { get; set; }

        /// <summary>
        /// Gets or sets the Uri of the login page.
        /// </summary>
        public string LoginUrl
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the player server denied the request due to user or playlist permissions.
        /// </summary>
        /// <value>
        /// <c>true</c> if the player server denied the request due to user or playlist permissions; otherwise, <c>false</c>.
        /// </value>
        public bool NotAuthorized
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the name of the IFrame, used for Silverlight-to-HTML navigation when using the browser-based Silverlight host.
        /// </summary>
        public string IFrameTarget
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the player server reports that the presentation is not available.
        /// </summary>
        /// <value>
        /// <c>true</c> if the player server reports that the presentation is not available; otherwise, <c>false</c>.
        /// </value>
        public bool NotAvailable
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is a valid user but is at the concurrent limit returned by the player server.
        /// </summary>
        /// <value>
        /// <c>true</c> if [silverlight connection limit exceeded]; otherwise, <c>false</c>.
        /// </value>
        public bool ConnectionLimitExceeded
        {
            get; set;
        }

        /// <summary>
        /// Gets a value indicating whether the player should periodically poll the server to check for updates on slide images and timings.
        /// </summary>
        public bool PollForSlideUpdates
        {
            get; set;
        }

        /// <summary>
        /// Gets a value indicating whether the player should allow fullscreen mode.
        /// </summary>
        public bool AllowFullScreen
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this player program supports interactivity, including polling and live questions.
        /// </summary>
        public bool InteractivityEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the player should support the “pop-out to external player for chromeless view” feature.
        /// </summary>
        public bool CanPopOut
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the URI of the help page.
        /// </summary>
        public Uri HelpUri
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the URI of the Polls file.
        /// </summary>
        public Uri PollsUri
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether the player enables the scripting API. (<see cref="PlayerScriptApi"/>).
        /// </summary>
        /// <value><c>true</c> if the player API should be available; otherwise, <c>false</c>.</value>
        public bool EnableScriptApi
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether the player should report that it is embedded on an external domain.
        /// </summary>
        /// <value>
        /// <c>true</c> if the player should report that it is embedded on an external domain; otherwise, <c>false</c>.
        /// </value>
        public bool ReportAsEmbedded
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether bookmarks are enabled for this player application.
        /// </summary>
        public bool BookmarksEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets URI of the external (browser) player.
        /// </summary>
        public Uri PopOutUri
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the int representing the inactivity timeout minutes.
        /// </summary>
        public int InactivityTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Occurs when the mouse enters the area reserved for the player. This event is 
        /// used to notify parent html of this event.
        /// </summary>
        public event EventHandler ExternalMouseEnter;

        /// <summary>
        /// Occurs when the mouse leaves the area reserved for the player. This event is 
        /// used to notify parent html of this event.
        /// </summary>
        public event EventHandler ExternalMouseLeave;

        /// <summary>
        /// Makes an asynchronous request for the live status of the current Presentation.
        /// </summary>
        /// <param name="completedCallback">Action to perform once finished.</param>
        public void GetLiveStatus(Action<PresentationStatus> completedCallback)
        {
            this.DataStrategy.GetLiveStatus(this.PlaybackTicket, this.PresentationId, completedCallback);
        }
        
        /// <summary>
        /// Makes an asynchronous request to send a question to the presenter.
        /// </summary>
        /// <param name="question">The question to be sent.</param>
        /// <param name="completedCallback">Action to perform when asynchronous call has completed.</param>
        public void SendQuestion(Question question, Action<SendQuestionResponse> completedCallback)
        {
            this.DataStrategy.SendQuestion(this.PlaybackTicket, question, completedCallback);
        }

        /// <summary>
        /// Makes an asynchronous request to search the currently-supplied Transcript object.
        /// </summary>
        /// <param name="searchTerm">Search query.</param>
        /// <param name="completedCallback">Action to perform when asynchronous call has completed.</param>
        public void GetSearchableText(string searchTerm, Action<SearchPresentationTextResponse> completedCallback)
        {
            this.DataStrategy.SearchPresentationText(this.PlaybackTicket, searchTerm, this.model.Transcript, completedCallback);
        }

        /// <summary>
        /// Gets the invite.
        /// </summary>
        /// <param name="completedCallback">The completed callback.</param>
        public void GetInvite(Action<CommandResult<EmailMessage>> completedCallback)
        {
            this.DataStrategy.GetInvite(PlaybackTicket, completedCallback);
        }

        /// <summary>
        /// Sends the invite.
        /// </summary>
        /// <param name="invite">The invite.</param>
        /// <param name="completedCallback">The completed callback.</param>
        public void SendInvite(EmailMessage invite, Action<CommandResult> completedCallback)
        {
            this.DataStrategy.SendInvite(PlaybackTicket, invite, completedCallback);
        }

        /// <summary>
        /// Sets application state.
        /// </summary>
        /// <param name="state">The state.</param>
        private void SetApplicationState(ApplicationState state)
        {
            this.appState = state;
            this.view.SetApplicationState(state);
        }

        /// <summary>
        /// Loads the manifest.
        /// </summary>
        private void LoadManifest()
        {
            log.Append(LogLevel.Informational, "Loading Manifest...");
            SetApplicationState(ApplicationState.LoadingPresentation);
            this.DataStrategy.LoadManifest(this.ManifestUri, this.PlaybackTicket, this.AfterManifestAvailable);
        }

        /// <summary>
        /// Inits the model and view model with result from asynchronous call.
        /// </summary>
        /// <param name="manifest">Manifest object.</param>
        private void AfterManifestAvailable(Manifest manifest)
        {
            // A manifest that failed to load (already logged by the data strategy) arrives as
            // null; the presentation is then shown as not available and can be reloaded.
            if (manifest == null)
            {
                this.SetApplicationState(ApplicationState.PresentationNotAvailable);
                return;
            }

            log.Append(LogLevel.Informational, "Manifest loaded.");
            log.Append(LogLevel.Informational, MakeManifestSummaryForLog(manifest));
            SetPageTitle(manifest.MetaData.Title);

            log.Append(LogLevel.Informational, "Initializing Model...");
            // On reload the previous model is unloaded before it is replaced, so two models never
            // play at once.
            if (Model != null)
            {
                Model.Unload();
            }

            this.Model = new TorrotecPlayer();
            this.Model.CurrentStateChanged += this.Model_CurrentStateChanged;
            // Inactivity reloads the whole host page; the true argument asks the browser to bypass
            // its cache.
            this.Model.InactivityExceeded += (sender, e) => { HtmlPage.Window.Eval("window.location.reload(true);"); };  

            if (manifest.PollingLocation != null)
            {
                try
                {
                    // A relative polling location is resolved against the server root. An absolute
                    // one keeps its own host.
                    this.PollsUri = new Uri(PlayerApplicationHelper.GetServerRoot(), manifest.PollingLocation);
                }
                catch (UriFormatException)
                {
                    manifest.PollingEnabled = false;    // poll URI can't be resolved
                }
            }
            else
            {
                manifest.PollingEnabled = false;    // poll URI doesn't exist
            }

            // Polling is disabled unless the resolved URI is http or https. A PollsUri resolved on
            // an earlier load still takes part in this check.
            if (this.PollsUri != null && this.PollsUri.Scheme != Uri.UriSchemeHttp && this.PollsUri.Scheme != Uri.UriSchemeHttps)
            {
                manifest.PollingEnabled = false;    // poll URI must be http(s)
            }

            // The delegates read PlaybackTicket and the model at call time, so a ticket obtained
            // later is used by later reports.
            this.Model.Initialize(
                manifest,
                this.GetClip(),
                this.InteractivityEnabled,
                completed => this.DataStrategy.GetLiveStatus(this.PlaybackTicket, this.PresentationId, completed),
                msg => this.ShowErrorDialog(this.strings.ErrorTitleGeneral, msg),
                completed => this.ReportingStrategy.ReportState(this.PlaybackTicket, this.model.PlayStatus.ToString(), completed),
                (startTime, duration, completed) => this.ReportingStrategy.ReportMediaView(this.PlaybackTicket, startTime, duration, completed),
                (startTime, endTime, completed) => this.DataStrategy.GetLiveEvents(this.PlaybackTicket, startTime, endTime, completed));
            
            // InactivityTimeout is in minutes. A value of 0 gives a zero TimeSpan.
            this.Model.InactivityTimeout = System.TimeSpan.FromMinutes(this.InactivityTimeout);

            // The saved volume is applied only after Initialize, so it lands on the new model.
            LoadPreviousVolume();

            log.Append(LogLevel.Informational, "Model initialized.");

            log.Append(LogLevel.Informational, "Initializing ViewModel...");
            this.viewModel = (PlayerViewModel)Activator.CreateInstance(this.viewModelType);

            // Handlers are attached before viewModel.Initialize so media events raised during
            // initialization are caught.
            this.viewModel.MediaAttached += this.viewModel_MediaAttached;
            this.viewModel.MediaOpened += this.viewModel_MediaOpened;
            // The savers are created before Initialize so they observe the view model from its
            // first change.
            this.bookmarkSaver = BookmarkSaver.Create(this.PresentationId, this.viewModel, this.GetBookmarkStore(), maxBookmarks);
            this.volumeSaver = VolumeSaver.Create(this.viewModel, this.GetVolumeStore());
            this.viewModel.Initialize(this.view, this.Model, this);
            log.Append(LogLevel.Informational, "ViewModel initialized.");

            this.gridRoot.DataContext = this.viewModel;
            log.Append(LogLevel.Informational, "ViewModel attached.");

            this.view.ViewModelAttached(this.viewModel);

            // When media is available now, Ready is set later by viewModel_MediaOpened instead of
            // here.
            if ( !this.viewModel.IsMediaAvailableNow)
            {
                this.SetApplicationState(ApplicationState.Ready);
            }

            this.view.Activate();
        }

        /// <summary>
        /// Retrieves the bookmark store.
        /// </summary>
        /// <returns>An <see cref="IBookmarkStore"/> used to store and retrieve bookmarks.</returns>
        private IBookmarkStore GetBookmarkStore()
        {
            return new BookmarkStore();
        }

        private IVolumeStore GetVolumeStore()
        {
            return new VolumeStore();
        }

        /// <summary>
        /// Bookmarks the exit position.
        /// </summary>
        private void BookmarkExitPosition()
        {
            if (!BookmarksEnabled)
            {
                return;
            }

            // The saver exists only after a manifest has loaded, so an exit before that saves
            // nothing.
            if (this.bookmarkSaver == null)
            {
                return;
            }

            this.bookmarkSaver.Exit();
        }

        /// <summary>
        /// Loads the previous volume level the user selected.
        /// </summary>
        private void LoadPreviousVolume()
        {
            if (this.model == null)
            {
                return;    
            }

            this.model.Volume = GetPreviousVolume();
        }

        /// <summary>
        /// Gets the previous volume the user had selected.
        /// </summary>
        /// <returns>The volume retrieved from the volume store.</returns>
        private double GetPreviousVolume()
        {
            return this.GetVolumeStore().Retrieve();
        }

        /// <summary>
        /// Save the current user's volume value for the player.
        /// </summary>
        private void SaveExitVolume()
        {
            // Like the bookmark saver, this is null until a manifest has loaded.
            if(this.volumeSaver == null)
            {
                return;
            }

            this.volumeSaver.Exit();
        }

        /// <summary>
        /// Makes the manifest summary for log.
        /// </summary>
        /// <param name="manifest">The manifest.</param>
        /// <returns></returns>
        private string MakeManifestSummaryForLog(Manifest manifest)
        {
            var videoUri = manifest.VideoStreams != null ? string.Join(Environment.NewLine, manifest.VideoStreams.Select(vs => vs.Location)) : string.Empty;
            // Only the slide at index 0 is sampled for the log.
            var slideUri = manifest.SlideUriStrategy != null ? manifest.SlideUriStrategy.GetSlideUriFromIndex(manifest, 0).ToString() : string.Empty;
            return string.Format("MANIFEST SUMMARY\r\nManifest URI: {0}\r\nVideo URI(s): {1}\r\nSample Slide URI: {2}\r\nSlide Count: {3}",
                this.ManifestUri != null ? this.ManifestUri.ToString() : "", videoUri, slideUri, manifest.Slides.Count);
        }

        /// <summary>
        /// Loads application data.
        /// </summary>
        private void Load()
        {
            // The flag is reset on every load so each loaded presentation reports ViewOpen exactly
            // once.
            this.wasViewOpenReported = false;

            log.Append(LogLevel.Informational, "Loading ViewOptions...");
            // Options are fetched before authentication because flags such as NotAuthorized and
            // ShowCover are set from the options.
            RetrieveViewOptions(this.view, () =>
            {
                log.Append(LogLevel.Informational, "ViewOptions loaded.");
                ((IView)this.view).OptionsLoaded();

                if (this.ShowCover)
                {
                    view.ShowCover();
                }

                // These checks run in a fixed order, and the first flag set decides the state
                // shown. The load ends there, so CanReload is true afterwards.
                if (this.NotAvailable)
                {
                    this.SetApplicationState(ApplicationState.PresentationNotAvailable);
                    return;
                }

                if (this.NotAuthorized)
                {
                    this.SetApplicationState(ApplicationState.NotAuthorized);
                    return;
                }

                if (this.ConnectionLimitExceeded)
                {
                    this.SetApplicationState(ApplicationState.ConnectionLimitExceeded);
                    return;
                }

                this.LogIn();
            });
        }

        /// <summary>
        /// Updates options from the web service, using attribute data to 
        /// determine which options to retrieve.
        /// </summary>
        private void RetrieveViewOptions(ValvaVel.Silverlight.Core.IView view, System.Action onCompleted)
        {
            ValvaVel.Silverlight.Core.ViewOptions viewOptions = this.view.Options;

            // If possible, build a comma-delimited list of any keys
            // that we should perform remote retrieval of.
            var optionsAsCSV = string.Empty;

            if (viewOptions != null)
            {
                // Build string of comma-delimited ViewOption keys
                var optProps = viewOptions.GetType().GetProperties();  // retrieve all the properties of Class

                // Iterate through properties of user-defined option class
                foreach (PropertyInfo prop in optProps)
                {    
                    // Get attributes attached to each property
                    var attributes = prop.GetCustomAttributes(typeof(ViewOptionAttribute), true);
                    // Only the first ViewOptionAttribute on a property is considered.
                    var optAttrib = ((null != attributes) && (attributes.Length > 0)) ? attributes[0] as ViewOptionAttribute : null;

                    if (null != optAttrib)
                    {
                        // Add our attribute to the list
                        if (String.IsNullOrEmpty(optionsAsCSV))
                        {
                            optionsAsCSV = optAttrib.Key;
                        }
                        else
                        {
                            // Example: keys "a" and "b" give "a,b", with no leading or trailing
                            // comma.
                            optionsAsCSV = optionsAsCSV + "," + optAttrib.Key;
                        }
                    }
                }
            }

            // Perform call
            string id = (String.IsNullOrEmpty(this.PlayerId)) ? this.PresentationId : this.PlayerId;
            // The continuation runs whether or not the options request succeeded. A failed request
            // simply leaves the view's default options in place.
            this.DataStrategy.GetPlayerOptions(id, optionsAsCSV, result =>
                {
                    GetPlayerOptionsCompletedCallback(result);

                    if (onCompleted != null)
                    {
                        onCompleted();
                    }
                });
        }

        /// <summary>
        /// Updates options from the web service.
        /// </summary>
        /// <param name="result">Asynchronous result containing the option entries.</param>
        private void GetPlayerOptionsCompletedCallback(AsyncronousResult<List<OptionEntry>> result)
        {
            if (result.Error == null && !result.Cancelled)
            {
                foreach (var kvp in result.Value)
                {
                    this.UpdateOption(kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Updates options from the web service.
        /// </summary>
        private void client_GetPlayerOptionsCompleted(object sender, GetPlayerOptionsCompletedEventArgs e)
        {
            var continuation = e.UserState as Action;

            if (e.Error == null && !e.Cancelled)
            {
                foreach (SerializableKeyValuePair pair in e.Result)
                {
                    this.UpdateOption(pair.Keyk__BackingField, pair.Valuek__BackingField);
                }
            }

            if (continuation != null)
            {
                continuation();
            }
        }

        /// <summary>
        /// Gets the property info for the specified key.
        /// </summary>
        /// <param name="type">The object type to inspect for the key.</param>
        /// <param name="key">The key to search for.</param>
        /// <param name="attrib">Out parameter containing the ViewOptionAttribute.</param>
        /// <returns>The property info that has the specified key.</returns>
        private PropertyInfo GetOptionProperty(Type type, string key, out ValvaVel.Silverlight.Core.ViewOptionAttribute attrib)
        {
            foreach (PropertyInfo prop in type.GetProperties())
            {
                // Get attributes attached to each property
                var attributes = prop.GetCustomAttributes(typeof(ValvaVel.Silverlight.Core.ViewOptionAttribute), true);
                var optAttrib = ((null != attributes) && (attributes.Length > 0)) ? attributes[0]  as ValvaVel.Silverlight.Core.ViewOptionAttribute : null;

                if (null != optAttrib)
                {
                    // Keys are compared case-sensitively, and the first matching property wins.
                    if (optAttrib.Key == key)
                    {
                        attrib = optAttrib;
                        return prop;
                    }
                }
            }
            attrib = null;
            return null;
        }

        /// <summary>
        /// Updates a specific option with the supplied value.
        /// </summary>
        /// <param name="key">The key corresponding to the option.</param>
        /// <param name="val">The value of the the option.</param>
        private void UpdateOption(string key, string val)
        {
            try
            {
                ValvaVel.Silverlight.Core.ViewOptions opts = view.Options;

                // A null value from the server leaves the option at its current value.
                if ((null != opts) && (null != val))
                {
                    ValvaVel.Silverlight.Core.ViewOptionAttribute attrib;
                    var optionProperty = this.GetOptionProperty(opts.GetType(), key, out attrib);

                    switch (attrib.Category)
                    {
                        case ViewOptionAttribute.OptionCategory.Uri:
                            // A relative value is resolved against the server root. An absolute
                            // URI is kept as is, and the property receives a string, not a Uri.
                            optionProperty.SetValue(opts, new Uri(PlayerApplicationHelper.GetServerRoot(), val).ToString(), null);
                            break;

                        case ViewOptionAttribute.OptionCategory.Number:
                            // Double.Parse uses the current culture, so the decimal separator
                            // depends on the viewer's locale.
                            optionProperty.SetValue(opts, Double.Parse(val), null);
                            break;

                        case ViewOptionAttribute.OptionCategory.Color:
                            // There are two forms: "r,g,b" is taken as fully opaque, and "a,r,g,b"
                            // puts alpha first. Example: "128,255,0,0" is half-transparent red.
                            // Components outside 0–255 make Byte.Parse throw.
                            var rgba = val.Split(',');
                            var a = (byte)255;
                            byte r, g, b;
                            if (rgba.Length == 3)
                            {
                                r = Byte.Parse(rgba[0].Trim());
                                g = Byte.Parse(rgba[1].Trim());
                                b = Byte.Parse(rgba[2].Trim());
                            }
                            else
                            {
                                // Any count other than three is read as four parts. Fewer than
                                // four parts throws, and the catch below logs it.
                                a = Byte.Parse(rgba[0].Trim());
                                r = Byte.Parse(rgba[1].Trim());
                                g = Byte.Parse(rgba[2].Trim());
                                b = Byte.Parse(rgba[3].Trim());
                            }
                            optionProperty.SetValue(opts, Color.FromArgb(a, r, g, b), null);
                            break;

                        case ViewOptionAttribute.OptionCategory.Boolean:
                            optionProperty.SetValue(opts, Boolean.Parse(val), null);
                            break;

                        case ViewOptionAttribute.OptionCategory.AspectRatio:
                            var ratioStr = val.Split(':');
                            // A ratio without exactly one colon is ignored, and the option keeps
                            // its value.
                            if (2 != ratioStr.Length)
                            {
                                break;
                            }

                            var numerator = double.Parse(ratioStr[0].Trim());
                            var denominator = double.Parse(ratioStr[1].Trim());
                            // Example: "16:9" gives about 1.778. A denominator of zero yields
                            // infinity or NaN, not an exception.
                            var ratio = numerator / denominator;

                            optionProperty.SetValue(opts, ratio, null);
                            break;

                        case ViewOptionAttribute.OptionCategory.Enumeration:
                            // The enum name is matched case-sensitively, because the ignore-case
                            // argument is false.
                            var enumValue = Enum.Parse(optionProperty.PropertyType, val, false);
                            optionProperty.SetValue(opts, enumValue, null);
                            break;

                        default:
                            // Options of any other category receive the raw string.
                            optionProperty.SetValue(opts, val, null);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure on one option is logged and does not stop the remaining options in the
                // loop.
                log.Append(LogLevel.Warning, "An error was encountered while updating a player option value.", ex);
            }
        }

        /// <summary>
        /// Handles the Exit event of the Application control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Application_Exit(object sender, EventArgs e)
        {
            this.EndPresentationSession();
        }

        /// <summary>
        /// Handles the MediaAttached event of the viewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ValvaVel.Torrotec.SilverlightPlayer.Core.MediaElementEventArgs"/> instance containing the event data.</param>
        private void viewModel_MediaAttached(object sender, MediaElementEventArgs e)
        {
            // Only one media element is hosted at a time; any earlier one is removed first.
            if (this.gridMedia != null)
            {
                this.gridMedia.Children.Clear();
                this.gridMedia.Children.Add(e.Element);
            }
        }

        /// <summary>
        /// Handles the MediaOpened event of the viewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void viewModel_MediaOpened(object sender, EventArgs e)
        {
            // An explicit AutoPlay overrides the view's default. A live broadcast always starts
            // playing.
            if (this.viewModel != null && ((AutoPlay.HasValue ? AutoPlay.Value : view.AutoPlay) || viewModel.IsReceivingLiveBroadcast))
            {
                this.viewModel.Play.Execute(null);
            }

            // Ready is set even when playback is not started.
            this.SetApplicationState(ApplicationState.Ready);
        }

        /// <summary>
        /// Use the injected or bookmarked start time to determine the playback range.
        /// </summary>
        /// <returns>PresentationClip to mark the start and end time of the presentation.</returns>
        private PresentationClip GetClip()
        {
            // The end is derived from the start, so both must come from the same CalculatePlayFrom
            // result.
            var start = this.CalculateClipStart();
            var end = this.CalculateClipEnd(start);
            return new PresentationClip(start, end);
        }

        /// <summary>
        /// Calculates the end time of the clip.
        /// </summary>
        /// <param name="clipStart">Start time of the clip.</param>
        /// <returns>
        /// End time of the clip.
        /// </returns>
        private TimeSpan CalculateClipEnd(TimeSpan clipStart)
        {
            // A ClipDuration of zero or less means the clip is unbounded. Example: a start of 90.5
            // s with ClipDuration 30000 ends at 120.5 s.
            if (this.ClipDuration > 0)
            {
                return clipStart.Add(TimeSpan.FromMilliseconds(this.ClipDuration));
            }
            // TimeSpan.MaxValue stands for "play to the end of the media".
            return TimeSpan.MaxValue;
        }

        /// <summary>
        /// Calculates the clip start time.
        /// </summary>
        /// <returns>
        /// Start time of the clip.
        /// </returns>
        private TimeSpan CalculateClipStart()
        {
            return TimeSpan.FromSeconds(this.CalculatePlayFrom());
        }

        /// <summary>
        /// Calculates the start time in which to begin playback when not explicitly specified. Will be determined by
        /// Bookmarks if enabled.
        /// </summary>
        /// <returns>
        /// The starting position to begin playing.
        /// </returns>
        private double CalculatePlayFrom()
        {
            // A PlayFrom of zero or more always wins over a bookmark, and so does any positive
            // ClipDuration. PlayFrom defaults to -1 ("not given"), so a clip with no PlayFrom
            // starts at 0. Example: PlayFrom 90500 gives 90.5 seconds.
            if (this.PlayFrom >= 0 || this.ClipDuration > 0)
            {
                // PlayFrom is in milliseconds but the result is in seconds. Math.Max clamps the -1
                // default to 0 when only ClipDuration was supplied.
                return Math.Max(0, this.PlayFrom) / 1000d;
            }

            // The bookmark is looked up only when no explicit start was given. The stored value is
            // returned unchanged, in seconds.
            if (this.BookmarksEnabled)
            {
                var bookmarkStore = this.GetBookmarkStore();
                var seconds = bookmarkStore.Retrieve(this.PresentationId);
                log.Append(LogLevel.Debug, "Bookmarked position: " + seconds.ToString());
                return seconds;
            }

            return 0;
        }

        /// <summary>
        /// Handles the CurrentStateChanged event of the Model control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Model_CurrentStateChanged(object sender, EventArgs e)
        {
            // Once the media is actually playing, report ViewOpen a single time.
            if (this.wasViewOpenReported == false && this.Model.CurrentState == System.Windows.Media.MediaElementState.Playing)
            {
                this.wasViewOpenReported = true;
                this.ReportViewOpen();
            }
        }

        /// <summary>
        /// Prepares components in visual tree.
        /// </summary>
        private void CreateVisualTree()
        {
            // capture controls
            this.gridRoot = this.FindName("GridRoot") as Grid;
            this.gridPlayer = this.gridRoot.FindName("GridPlayerContainer") as Grid;
            this.gridFullScreenPlayer = this.gridRoot.FindName("GridFullScreenPlayerContainer") as Grid;
            this.gridMedia = this.gridRoot.FindName("GridMediaContainer") as Grid;
            this.gridErrorDialog = this.gridRoot.FindName("GridErrorDialogContainer") as Grid;
            this.gridErrorOverlay = this.gridRoot.FindName("GridErrorOverlayContainer") as Grid;
            this.gridDiagnosticsOverlay = this.gridRoot.FindName("GridDiagnosticsOverlayContainer") as Grid;

            // add the overlays
            this.errorOverlay = new ErrorOverlayControl();
            this.gridErrorOverlay.Children.Add(this.errorOverlay);

            // add the dialog
            this.errorDialog = new ErrorDialogControl();
            this.gridErrorDialog.Children.Add(this.errorDialog);

            // add the diagnostics overlay, which is toggled by a keyboard shortcut and shows the player log
            this.diagnosticsOverlay = new DiagnosticsOverlayControl { Log = PlayerLog.Instance };
            this.gridDiagnosticsOverlay.Children.Add(this.diagnosticsOverlay);
        }

        /// <summary>
        /// Occurs when [grid root key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        void gridRoot_KeyDown(object sender, KeyEventArgs e)
        {
            this.HandleKeyEvent(e, KeyEvent.KeyDown);
        }

        /// <summary>
        /// Occurs when [grid root key up].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        void gridRoot_KeyUp(object sender, KeyEventArgs e)
        {
            this.HandleKeyEvent(e, KeyEvent.KeyUp);
        }

        /// <summary>
        /// Handles the key event.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        /// <param name="keyEvent">The key event.</param>
        private void HandleKeyEvent(KeyEventArgs e, KeyEvent keyEvent)
        {
            // Check special keystrokes
            if (keyEvent == KeyEvent.KeyUp && 
                Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift) && 
                e.Key == Key.L)
            {
                this.diagnosticsOverlay.ToggleVisibility();
                return;
            }

            // Not a special keystroke
            // Avoid textboxes
            if (this.OriginatesFromTextBox(e))
            {
                return;
            }

            if (this.view == null)
            {
                return;
            }

            this.view.HandleKeyboardShortcut(Keyboard.Modifiers, e.Key, keyEvent);
        }

        /// <summary>
        /// Returns true if key event is originating from a visible text box (which captures all the key events needed for a textbox).
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
        /// <returns>true if the key event originated from a visible text box; otherwise false.</returns>
        private bool OriginatesFromTextBox(KeyEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            // A collapsed text box does not block shortcuts.
            return (textBox != null && textBox.Visibility == Visibility.Visible);
        }

        /// <summary>
        /// Handles the Resized event of the Content control to ensure our display of video and slides
        /// is always optimal and visible no matter what our resolution/aspect ratio.
        /// </summary>
        private void Content_Resized(object sender, SizeChangedEventArgs e)
        {
            // Clip our contents to the actual bounds we've been allocated; prevents
            // slides from flowing off screen when in a small space.
            this.Clip = new RectangleGeometry() {
                Rect = new Rect(0, 0, this.ActualWidth, this.ActualHeight)
            };
            
            PerformAutoSize();
        }

        /// <summary>
        /// Performs auto sizing to the available real-estate provided by the application shell.
        /// </summary>
        private void PerformAutoSize()
        {
            // Each view is resized only when it opts in through AutoSizeToFit.
            if (this.view != null && this.view.AutoSizeToFit)
            {
                this.gridPlayer.Width = this.ActualWidth;
                this.gridPlayer.Height = this.ActualHeight;
            }

            IPlayerView possibleFullscreenView = this.fullScreenPlayer as IPlayerView;
            if (possibleFullscreenView != null && possibleFullscreenView.AutoSizeToFit)
            {
                this.gridFullScreenPlayer.Width = this.ActualWidth;
                this.gridFullScreenPlayer.Height = this.ActualHeight;
            }
        }

        /// <summary>
        /// Copies the options from one view's options to another, using reflection to call property setters.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="source">The source.</param>
        private void CopyOptions(ViewOptions target, ViewOptions source)
        {
            Type targetType = target.GetType();
            Type sourceType = source.GetType();

            // Copying runs only when the source is the target's type or a subtype, so every target
            // property has a same-named source property.
            if (targetType.IsAssignableFrom(sourceType))
            {
                foreach (var property in targetType.GetProperties())
                {
                    PropertyInfo sourceProperty = sourceType.GetProperty(property.Name);

                    try
                    {
                        property.SetValue(target, sourceProperty.GetValue(source, null), null);

                        // A property that fails to copy is logged and skipped, and the rest are
                        // still copied.
                        log.Append(LogLevel.Debug, "CopyOptions: copied " + property.Name);
                    }
                    catch (Exception ex)
                    {
                        // log the failure and continue with the remaining options
                        log.Append(LogLevel.Warning, "CopyOptions: could not copy " + property.Name, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Called when [enter full screen].
        /// </summary>
        private void OnEnterFullScreen()
        {
            if (!this.inFullScreenMode)
            {
                // A separate fullscreen view is used only when its type differs from the current
                // view. Otherwise the existing view is just resized.
                if (this.view.FullScreenPlayer != null && !this.view.FullScreenPlayer.Equals(this.viewType))
                {
                    // The normal slide size is saved so OnExitFullScreen can restore it. The
                    // fullscreen size starts at 0,0 until the first exit records one.
                    this.preferredSlideSizeNormal = this.viewModel.PreferredSlideSize;

                    // The fullscreen view is created once and reused on later entries.
                    if (this.fullScreenPlayer == null)
                    {
                        try
                        {
                            this.fullScreenPlayer = (FrameworkElement)Activator.CreateInstance(this.view.FullScreenPlayer);
                            this.gridFullScreenPlayer.Children.Add(this.fullScreenPlayer);

                            var fsPlayerView = (IPlayerView)this.fullScreenPlayer;
                            this.CopyOptions(fsPlayerView.Options, this.view.Options);

                            ((IView)fsPlayerView).OptionsLoaded();

                            // The new view starts in Initializing and is given the current state
                            // once it is shown, below.
                            fsPlayerView.SetApplicationState(ApplicationState.Initializing);
                            fsPlayerView.ViewModelAttached(this.viewModel);
                        }
                        catch (Exception ex)
                        {
                            // A view that failed to set up is neither shown nor kept.
                            log.Append(LogLevel.Error, "Failed to create the fullscreen view.", ex);
                            if (this.fullScreenPlayer != null)
                                this.gridFullScreenPlayer.Children.Remove(this.fullScreenPlayer);
                            this.fullScreenPlayer = null;
                        }
                    }

                    if (this.fullScreenPlayer != null)
                    {
                        this.viewModel.PreferredSlideSize = this.preferredSlideSizeFullscreen;

                        this.gridPlayer.Visibility = Visibility.Collapsed;
                        this.gridFullScreenPlayer.Visibility = Visibility.Visible;

                        var currentView = (IPlayerView)this.fullScreenPlayer;
                        this.viewModel.SwitchView(currentView);
                        currentView.SetApplicationState(this.appState);
                        currentView.Activate();
                    }

                    inFullScreenMode = true;
                }
                else if (this.view.AutoSizeToFit)
                {
                    this.PerformAutoSize();
                }
            }
        }

        /// <summary>
        /// Called when [exit full screen].
        /// </summary>
        private void OnExitFullScreen()
        {
            if (this.inFullScreenMode)
            {
                // The two slide sizes are swapped so each mode returns to the size last used in
                // it.
                this.preferredSlideSizeFullscreen = this.viewModel.PreferredSlideSize;
                this.viewModel.PreferredSlideSize = this.preferredSlideSizeNormal;

                // The view model is switched back before the grids are toggled, matching the enter
                // order.
                this.viewModel.SwitchView(this.view);
                this.gridFullScreenPlayer.Visibility = Visibility.Collapsed;
                this.gridPlayer.Visibility = Visibility.Visible;

                this.view.Activate();
                inFullScreenMode = false;
            }
        }

        /// <summary>
        /// Gets or sets the Model (data part of presentation).
        /// </summary>
        private ITorrotecPlayer Model
        {
            get { return this.model; }
            set { this.model = value; }
        }

        /// <summary>
        /// Sets the title of the containing web page.
        /// </summary>
        /// <param name="title">Title of the containing web page.</param>
        private void SetPageTitle(string title)
        {
            // HtmlPage is unavailable outside a browser host, so the title is left alone there.
            if (HtmlPage.IsEnabled)
            {
                try
                {
                    HtmlPage.Document.SetProperty("title", title);
                }
                catch (InvalidOperationException ex)
                {
                    log.Append(LogLevel.Warning, "Failed to set the web page title.", ex);
                }
            }
        }

        /// <summary>
        /// Makes an asynchronous request to report a view open event.
        /// </summary>
        private void ReportViewOpen()
        {
            ReportingStrategy.ReportViewOpen(this.PlaybackTicket, this.view.GetType(), this.model.MediaElementType, this.ReportAsEmbedded);
        }

        /// <summary>
        /// Determines whether this presentation is available to current user.
        /// </summary>
        private void LogIn()
        {
            log.Append(LogLevel.Informational, "Authenticating...");
            // An existing playback ticket skips authentication entirely.
            if (!string.IsNullOrEmpty(this.PlaybackTicket))
            {
                this.AfterAuthentication();
            }
            else
            {
                if (string.IsNullOrEmpty(this.IdentityTicket))
                {
                    try
                    {
                        // An identity ticket saved by an earlier session is used only when none
                        // was supplied by the host.
                        this.IdentityTicket = IsolatedStorageSettings.SiteSettings[IdentityTicketKey] as string;
                    }
                    catch
                    {
                    }
                }

                // An AuthTicket alone is enough to request a playback ticket, even without an
                // identity ticket.
                if ((!string.IsNullOrEmpty(this.IdentityTicket)) || (!string.IsNullOrEmpty(this.AuthTicket)))
                {
                    log.Append(LogLevel.Informational, "Requesting a playback ticket based on an identity ticket...");
                    this.RequestPlaybackTicket();
                    return;
                }

                // show the login dialog
                this.ShowLogin();
            }
        }

        /// <summary>
        /// Shows the login.
        /// </summary>
        private void ShowLogin()
        {
            log.Append(LogLevel.Informational, "Showing login...");
            // The load ends here; the view keeps its state, and appState records that no load is
            // under way, so CanReload is true.
            this.appState = ApplicationState.NotAuthorized;
            this.view.ShowLogin(this.LoginUrl, this.IFrameTarget);
        }

        /// <summary>
        /// Requests a playback ticket.
        /// </summary>
        private void RequestPlaybackTicket()
        {
            DataStrategy.GeneratePlaybackTicket(this.PresentationId, this.IdentityTicket, this.AuthTicket, this.UrlReferrer, (result) =>
            {
                // The reasons are checked in priority order: authorization first, then the
                // connection limit. Any other failure, including a null value, falls back to the
                // login view.
                if (result.Error != null || result.Value == null)
                {
                    if (result.NotAuthorized)
                    {
                        this.SetApplicationState(ApplicationState.NotAuthorized);
                    }
                    else if (result.ConnectionLimitExceeded)
                    {
                        this.SetApplicationState(ApplicationState.ConnectionLimitExceeded);
                    }
                    else
                    {
                        this.ShowLogin();
                    }
                }
                else
                {
                    this.PlaybackTicket = result.Value.Ticket;
                    this.AfterAuthentication();
                }
            });
        }

        /// <summary>
        /// Saves the valid identity ticket for next time the player is started.
        /// </summary>
        private void AfterAuthentication()
        {
            log.Append(LogLevel.Informational, "Authenticated.");
            // An empty-GUID identity ticket is not persisted, so it cannot be reused on the next
            // start.
            if (!string.IsNullOrEmpty(this.IdentityTicket) && this.IdentityTicket != Guid.Empty.ToString())
            {
                try
                {
                    // Persisting here, after authentication, means only tickets that produced a
                    // playback ticket or came with one are saved.
                    IsolatedStorageSettings.SiteSettings[IdentityTicketKey] = this.IdentityTicket;
                }
                catch (Exception ex)
                {
                    log.Append(LogLevel.Warning, "Failed to save the identity ticket to isolated storage.", ex);
                }
            }

            this.LoadManifest();
        }

        #region Nested Types

        /// <summary>
        /// Used to pass errors reported by script on the hosting page up as errors.
        /// </summary>
        public class ScriptReportedErrorException : Exception
        {
            #region constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="ScriptReportedErrorException"/> class.
            /// </summary>
            /// <param name="errorType">Type of the error.</param>
            /// <param name="errorMessage">The error message.</param>
            /// <param name="errorCode">The error code.</param>
            public ScriptReportedErrorException(string errorType, string errorMessage, string errorCode)
                : base(MakeMessage(errorType, errorMessage, errorCode))
            {
                this.ErrorType = errorType;
                this.ErrorMessage = errorMessage;
                this.ErrorCode = errorCode;
            }

            #endregion constructors

            #region properties

            /// <summary>
            /// Gets the type of the error.
            /// </summary>
            public string ErrorType { get; protected set; }

            /// <summary>
            /// Gets the error message.
            /// </summary>
            public string ErrorMessage { get; protected set; }

            /// <summary>
            /// Gets the error code.
            /// </summary>
            public string ErrorCode { get; protected set; }

            #endregion properties

            #region private static methods

            /// <summary>
            /// Makes the message.
            /// </summary>
            /// <param name="errorType">Type of the error.</param>
            /// <param name="errorMessage">The error message.</param>
            /// <param name="errorCode">The error code.</param>
            private static string MakeMessage(string errorType, string errorMessage, string errorCode)
            {
                // Example: ("MediaError", "Load failed", "12") gives "Load failed [12
                // MediaError]".
                return string.Format("{0} [{1} {2}]", errorMessage, errorCode, errorType);
            }

            #endregion private static methods
        }

        #endregion Nested Types
    }
}
