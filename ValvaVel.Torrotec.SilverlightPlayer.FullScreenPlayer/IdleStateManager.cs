using ValvaVel.Silverlight.Core;
using System;

namespace ValvaVel.Torrotec.SilverlightPlayer.FullScreenPlayer
{
    /// <summary>
    /// Managers the player controls idle state.
    /// </summary>
    public class IdleStateManager
    {
        private const double EnterIdleDelay = 3;
        private const double EnterActiveDelay = 0.4;
        private AutoStopTimer idleTimer;
        private AutoStopTimer activeTimer;
        private bool isEnabled = true;
        private bool isIdle;
        private bool isReadyForInteraction;
        private bool isPreviewActive;
        private bool isFullScreen;

        /// <summary>
        /// Raised when transitioning to idle state.
        /// </summary>
        public event EventHandler EnterIdle;

        /// <summary>
        /// Raised when transitioning to active state.
        /// </summary>
        public event EventHandler ExitIdle;


        /// <summary>
        /// Gets a value indicating whether or not the application is in an idle state.
        /// </summary>
        public bool IsIdle
        {
            get { return isIdle; }
            private set 
            {
                // Setting the same value again raises no event, so EnterIdle and ExitIdle always
                // alternate.
                if (value == this.isIdle)
                {
                    return;
                }
                this.isIdle = value;

                if (isIdle)
                {
                    RaiseEvent(EnterIdle);
                }
                else
                {
                    RaiseEvent(ExitIdle);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not the manager is enabled at all.
        /// </summary>
        public bool Enabled
        {
            get { return isEnabled; }
            private set
            {
                if (value == isEnabled)
                {
                    return;
                }
                // Else new value for enabled to set.

                isEnabled = value;
                if (isEnabled)
                {
                    // Becoming enabled starts the idle countdown, so controls hide after
                    // EnterIdleDelay seconds unless activity restarts it.
                    StartIdleTimer();
                }
                else
                {
                    ClearActiveTimer();
                    ClearIdleTimer();
                    IsIdle = false;
                }
            }
        }

        /// <summary>
        /// Indication that the control is ready for interaction with the user.
        /// </summary>
        /// <value>Typical usage would be setting this to true false when the media was ready for playback.</value>
        public bool IsReadyForInteraction
        {
            get { return isReadyForInteraction;  }
            set
            {
                isReadyForInteraction = value;
                CalculateEnabled();
            }
        }

        /// <summary>
        /// Indication that the control is displaying a preview.
        /// </summary>
        /// <value>While the control is showing a preview we want to disable this manager.</value>
        public bool IsPreviewActive
        {
            get { return isPreviewActive; }
            set 
            { 
                isPreviewActive = value;
                CalculateEnabled();
            }
        }

        /// <summary>
        /// Indication that the player controller is displayed in full screen.
        /// </summary>
        /// <value>We only want to enter idle state when the player controller is displayed in full screen.</value>
        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set 
            {
                isFullScreen = value;
                CalculateEnabled();
            }
        }

        /// <summary>
        /// Queue up to enter the active state after a brief delay.
        /// </summary>
        public void GoActiveDelayed()
        {
            // An activation already waiting is not restarted, so repeated mouse moves within 0.4
            // seconds do not keep postponing the return to active.
            if (Enabled && !IsPendingActive)
            {
                StartActiveTimer();
            }
        }

        /// <summary>
        /// Snaps the player controller into an active state.
        /// </summary>
        public void GoActive()
        {
            // While a delayed activation is pending, GoActive does nothing; the pending timer will
            // make the switch and restart the idle countdown itself.
            if (Enabled && !IsPendingActive)
            {
                ClearActiveTimer();
                ClearIdleTimer();
                IsIdle = false;
                StartIdleTimer();
            }
        }

        /// <summary>
        /// Snaps the player controller into an idle state.
        /// </summary>
        public void GoIdle()
        {
            if (Enabled)
            {
                ClearActiveTimer();
                ClearIdleTimer();
                IsIdle = true;
            }
        }

        /// <summary>
        /// A timer is non-null only while it is running, because the clear methods null it after
        /// stopping. Its presence therefore marks a pending transition.
        /// </summary>
        private bool IsPendingActive
        {
            get { return activeTimer != null; }
        }

        private void CalculateEnabled()
        {
            // Idle hiding applies only while content is ready, the player is full screen and no
            // preview shows. If any condition fails, Enabled drops to false, which stops both
            // timers and forces the active state.
            this.Enabled = IsReadyForInteraction && IsFullScreen && !IsPreviewActive;
        }
        private void StartIdleTimer()
        {
            // Make sure we don't have multiple timers to conflict with each other.
            ClearActiveTimer();
            // Starting the idle timer also cancels any pending activation, so at most one timer
            // exists at any time.
            ClearIdleTimer();

            idleTimer = new AutoStopTimer { Interval = TimeSpan.FromSeconds(EnterIdleDelay) };
            idleTimer.Tick += idleTimer_Tick;
            idleTimer.Start();
        }

        private void ClearIdleTimer()
        {
            if (idleTimer != null)
            {
                idleTimer.Stop();
                idleTimer = null;
            }
        }

        private void StartActiveTimer()
        {
            // Make sure we don't have multiple timers to conflict with each other.
            ClearActiveTimer();
            // The idle countdown is cancelled while activation waits, so the state cannot flip to
            // idle before the 0.4 second delay finishes.
            ClearIdleTimer();

            activeTimer = new AutoStopTimer { Interval = TimeSpan.FromSeconds(EnterActiveDelay) };
            activeTimer.Tick += activeTimer_Tick;
            activeTimer.Start();
        }

        private void ClearActiveTimer()
        {
            if (activeTimer != null)
            {
                activeTimer.Stop();
                activeTimer = null;
            }
        }

        private void idleTimer_Tick(object sender, EventArgs e)
        {
            IsIdle = true;
        }

        private void activeTimer_Tick(object sender, EventArgs e)
        {
            // After the delayed switch to active, the idle countdown restarts from zero, giving a
            // full EnterIdleDelay before hiding again.
            this.IsIdle = false;
            StartIdleTimer();
        }

        private void RaiseEvent(EventHandler h)
        {
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }
    }
}
