using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Web.Media.SmoothStreaming;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Core
{
	/// <summary>
	/// A thin wrapper around a standard <c>MediaElement</c> instance. This class has special handling
	/// to ensure that the MediaElement can support as many of the features of the player as possible.
	/// </summary>
	public class StandardMediaElementAdapter : IMediaElementAdapter
	{
		#region private fields

		/// <summary>
		/// The MediaElement being adapted.
		/// </summary>
		private MediaElement element;

		/// <summary>
		/// Used during testing of playback rate capabilities: this holds the rate to which
		/// we should revert once we get the RateChanged event.
		/// </summary>
		private double rateBeforeTest = 1.0;

		/// <summary>
		/// Used during testing of playback rate capabilities: this holds the rate to which
		/// we set the MediaElement that we're trying to discover supports variable rates or not.
		/// </summary>
		private double rateTested = 1.05;

		/// <summary>
		/// Holds the last rate that was set through <c>SetPlaybackRate</c>. When the MediaElement
		/// reports a different rate in its RateChanged event, the rate is set back to this value.
		/// </summary>
		private double lastSetPlaybackRate = 1.0;

		/// <summary>
		/// Used as a bool to indicate when we are waiting for a rate test to complete.
		/// </summary>
		private bool playbackRateTestPending;

		/// <summary>
		/// The time offset that needs to be added to the Position property to get it
		/// to be an absolute time UTC time.
		/// </summary>
		private TimeSpan liveStartOffset;

		/// <summary>
		/// Holds the UTC time of the beginning of the event being presented by this
		/// MediaElementAdapter.
		/// </summary>
		private DateTime? liveStartTimeUtc;

		#endregion // private fields

		#region constructor

		/// <summary>
		/// Initializes a new StandardMediaElementAdapter, which wraps a system-supplied <c>MediaElement</c>.
		/// </summary>
		public StandardMediaElementAdapter()
		{
			// The element is built from XAML so the VideoBrush can sit in its Resources and bind
			// to it by SourceName; the VideoBrush property later finds it by that same name, so
			// the two names must stay in step. Opacity 0 and no hit testing keep the element
			// itself invisible while the brush paints the video elsewhere.
			element = XamlReader.Load(@"<MediaElement  
										xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'  
										Name='mediaElement_xyz123'  
										AutoPlay='False' 
										Opacity='0.0'   
										IsHitTestVisible='False' >
										<MediaElement.Resources>  
											<VideoBrush Name='videoBrush_xyz123' Stretch='Uniform' SourceName='mediaElement_xyz123'/>  
										</MediaElement.Resources>  
									</MediaElement>") as MediaElement;

			// These four handlers are attached once for the adapter's lifetime and are never
			// detached here, so the element keeps this adapter alive.
			element.CurrentStateChanged += element_CurrentStateChanged;
			element.MarkerReached += element_MarkerReached;
			element.MediaOpened += element_MediaOpened;
			element.RateChanged += element_RateChanged;
		}

		#endregion // constructor

		#region private methods

		/// <summary>
		/// Handles the RateChanged event of the MediaElement. A rate other than 1.0 shows that the
		/// rate can be adjusted. If a rate test is pending and the test rate took effect, the rate
		/// is set back to its value before the test. Finally, the last rate set by a client is restored
		/// if the element reports a different one.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Media.RateChangedRoutedEventArgs"/> instance containing the event data.</param>
		private void element_RateChanged(object sender, RateChangedRoutedEventArgs e)
		{
			// RateChanged can be raised by the sets made inside this handler, so it may run again
			// with the restored rate; the checks below then find nothing to change and the handler
			// settles.
			Debug(string.Format("RateChanged event raised for rate {0}", element.PlaybackRate));

			// When the rate changes to something other than 1.0, we allow the framework
			// to adjust the playback rate. We track this with a simple flag.
			if (element.PlaybackRate != 1.0)
			{
				// Once set, the flag stays true until a new Source is assigned, even if the rate
				// later returns to 1.0.
				MayAdjustPlaybackRate = true;
				Debug("It looks like we CAN change the playback rate!");
			}

			// If the playbackRateTestPending bool is true, then that means it's time to evaluate
			// the result of our playback rate test.
			if (playbackRateTestPending)
			{
				// The flag is cleared before any rate is set, so the RateChanged raised by
				// restoring the rate is not taken as a second test result.
				playbackRateTestPending = false;

				// Check to see if the new rate matches the test rate closely enough.
				if (areRatesMostlyEqual(this.rateTested, element.PlaybackRate))
				{
					Debug(string.Format("Setting rate back to the pre-test value of {0}", rateBeforeTest));

					// Note that the default rate is usually 1.0, so usually we are setting rate back.
					element.PlaybackRate = rateBeforeTest;
				}
			}

			// If we have code that wants to use this adapter to set the rate to some arbitrary
			// value, we want to allow that. But internally, the MediaElement gets confused about
			// the rate of any sort of live content, so the last rate set by a client is restored here.
			if (!areRatesMostlyEqual(lastSetPlaybackRate, element.PlaybackRate))
			{
				// This runs after the test revert too, so a client rate always wins over the
				// pre-test rate when the two differ by 1 percent or more.
				Debug(string.Format("Setting rate back to the last user set value of {0}", lastSetPlaybackRate));
				element.PlaybackRate = lastSetPlaybackRate;
			}
		}

		/// <summary>
		/// Determines whether one double value is close in value to a second value. This is 
		/// calculated as returning true if the absolute value of one-two is less than 1 percent
		/// of one.
		/// </summary>
		/// <param name="one">The first value.</param>
		/// <param name="two">The second value.</param>
		/// <returns></returns>
		private bool areRatesMostlyEqual(double one, double two)
		{
			// The tolerance is relative to the first argument: for one = 1.05 the window is 1.0395
			// to 1.0605, both ends excluded. If one is 0 or negative, epsilon is 0 or negative,
			// the window is empty, and the method always returns false.
			var epsilon = one * 0.01;
			return two > (one - epsilon) && two < (one + epsilon);
		}

		/// <summary>
		/// Starts a playback rate test, then waits 100ms and raises the MediaOpened event to the outer world.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void element_MediaOpened(object sender, RoutedEventArgs e)
		{
			// The pending flag and the saved rate must be set before the rate is changed, because
			// the RateChanged raised by that change reads them.
			playbackRateTestPending = true;
			rateBeforeTest = element.PlaybackRate;

			// We try playing really fast. We check for a RateChanged event and if we get one, and later the
			// new rate isn't what we requested, then we know we have to revert back to our previous rate.
			element.PlaybackRate = rateTested = (rateBeforeTest * 1.05);
			// With a starting rate of 1.0 the test rate is 1.05; with 2.0 it is 2.1. The test is
			// always relative to the current rate.
			Debug(string.Format("Testing playback rate flexibility by setting PlaybackRate to {0}", rateTested));

			// Not sure why, but it appears that MediaOpened pops before the MediaElement is ready to
			// start playing. There's a bug where the element ends up not playing after the MediaOpened
			// event runs. Pausing for 100ms seems to work fine.
			AutoStopTimer timer = new AutoStopTimer {Interval = TimeSpan.FromMilliseconds(100)};
			// The handler forwards the element as sender, not this adapter, and reuses the
			// original event args. It is raised once per MediaOpened, after the delay.
			timer.Tick += (s, args) => 
			{
				var mediaOpened = MediaOpened;
				if (mediaOpened != null) 
				{
					mediaOpened(element, e);
				}
			};
			timer.Start();
		}

		/// <summary>
		/// When the current state of the media element changes, we check to see if it's in the
		/// Playing state. If so, and the live start time is known, we calculate a rough offset
		/// for the liveStartOffset member.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		void element_CurrentStateChanged(object sender, RoutedEventArgs e)
		{
			if (element.CurrentState == MediaElementState.Playing)
			{
				// * If we know nothing new, then we just leave the offset at what it already is.
				// * If we know the start time, then we calculate a rough offset and use that.
				if (LiveStartTimeUtc != null)
				{
					// The offset is the wall-clock time since the event start, less a fixed 10
					// seconds. For example, 60 seconds after the start time it becomes 50 seconds.
					// It is recomputed each time the element enters Playing.
					liveStartOffset = DateTime.UtcNow.AddMilliseconds(-10000) - LiveStartTimeUtc.Value;

					// We ensure that the live start offset is never "negative" because negative numbers
					// in quirky cases can cause negative seeks and other undesirable behavior.
					if (liveStartOffset < TimeSpan.Zero)
					{
						// A start time in the future, or less than 10 seconds in the past, yields
						// zero here.
						liveStartOffset = TimeSpan.Zero;
					}
				}
			}
		}

		/// <summary>
		/// If we're reached a marker from a live broadcast, we calculate the CLOCK time and we're at what MediaElement time. Subtract the two, and that serves as the new offset.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Media.TimelineMarkerRoutedEventArgs"/> instance containing the event data.</param>
		void element_MarkerReached(object sender, TimelineMarkerRoutedEventArgs e)
		{
			long epoch;
			// Only markers of type MS6 whose text parses as a whole number of milliseconds count;
			// others are ignored. Each matching marker overrides the estimate made in
			// element_CurrentStateChanged.
			if (e.Marker.Type == "MS6" && Int64.TryParse(e.Marker.Text, out epoch))
			{
				// Set the time offset each time such a marker is reached
				this.liveStartOffset = TimeSpan.FromMilliseconds(epoch) - element.Position;
			}
		}

		private void Debug(string message)
		{
			PlayerLog.Instance.Append(LogLevel.Debug, string.Format("##### {0} #####", message));
		}

		#endregion // private methods

		#region IPlayerProxy Members

		/// <summary>
		/// No-op. There is no logging string for standard MediaElement instances because there's
		/// no Smooth Streaming Server instance at the end of the requests.
		/// </summary>
		/// <value></value>
		public string LoggingUrl
		{
			get
			{
				// Setting this property has no effect, and getting it always returns null.
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the source.
		/// </summary>
		/// <value></value>
		public Uri Source
		{
			get { return element.Source; }
			set
			{
				// A null source is allowed and clears the element. Every accepted source resets
				// MayAdjustPlaybackRate, so the next rate test starts from false.
				if (value == null || !MediaElementHelper.IsSmoothStreamingSource(value))
				{
					MayAdjustPlaybackRate = false;
					element.Source = value;
				} 
				else
				{
					// Smooth Streaming URIs are rejected here; only progressive or plain media
					// URIs reach the element.
					throw new ArgumentException("A smooth streaming URI was not expected.");
				}
			}
		}

		/// <summary>
		/// Gets the current state.
		/// </summary>
		/// <value></value>
		public MediaElementState CurrentState
		{
			get { return element.CurrentState; }
		}

		/// <summary>
		/// Gets the duration of the stream.
		/// </summary>
		/// <value></value>
		public Duration NaturalDuration
		{
			get { return element.NaturalDuration; }
		}

		/// <summary>
		/// Gets or sets the position. The returned value includes the live start offset.
		/// </summary>
		/// <value>The position.</value>
		public TimeSpan Position
		{
			// The offset is added on get and taken off on set, so a value read here and written
			// back leaves the element where it was.
			get { return element.Position + liveStartOffset; }
			set { element.Position = value - liveStartOffset; }
		}

		/// <summary>
		/// Gets or sets the volume.
		/// </summary>
		/// <value></value>
		public double Volume
		{
			get { return element.Volume; }
			set { element.Volume = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is muted.
		/// </summary>
		/// <value><c>true</c> if this instance is muted; otherwise, <c>false</c>.</value>
		public bool IsMuted
		{
			get { return element.IsMuted; }
			set { element.IsMuted = value; }
		}

		/// <summary>
		/// Gets the width of the natural video.
		/// </summary>
		/// <value></value>
		public int NaturalVideoWidth
		{
			get { return element.NaturalVideoWidth; }
		}

		/// <summary>
		/// Gets the height of the natural video.
		/// </summary>
		/// <value></value>
		public int NaturalVideoHeight
		{
			get { return element.NaturalVideoHeight; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance can seek in the content.
		/// </summary>
		/// <value><c>true</c> if this instance can seek; otherwise, <c>false</c>.</value>
		public bool CanSeek
		{
			get { return element.CanSeek; }
		}

		/// <summary>
		/// Gets the dispatcher.
		/// </summary>
		/// <value></value>
		public Dispatcher Dispatcher
		{
			get { return element.Dispatcher; }
		}

		/// <summary>
		/// Gets the video brush.
		/// </summary>
		/// <value></value>
		public VideoBrush VideoBrush
		{
			// The lookup relies on the brush name given in the constructor's XAML; it returns null
			// if that name changes.
			get { return element.FindName("videoBrush_xyz123") as VideoBrush; }
		}

		/// <summary>
		/// Gets the element.
		/// </summary>
		/// <value></value>
		public UIElement Element
		{
			get { return element; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is at the end of its content.
		/// </summary>
		/// <value><c>true</c> if this instance is at end; otherwise, <c>false</c>.</value>
		public bool IsAtEnd
		{
			get 
			{
				// If the NaturalDuration doesn't have a timespan, then that means this is some
				// sort of streaming content that has no pre-determined end.
				if (!NaturalDuration.HasTimeSpan)
				{
					return false;
				}

				// If we are playing some fixed-length content, we return true once the position
				// has reached the end of the content.
				return Position >= NaturalDuration.TimeSpan;
			}
		}

		/// <summary>
		/// Gets or sets the live start time UTC.
		/// </summary>
		/// <value>The live start time UTC.</value>
		public DateTime? LiveStartTimeUtc
		{
			get { return this.liveStartTimeUtc; }
			set { this.liveStartTimeUtc = value; }
		}

		#endregion

		#region IMediaElementProxy Members

		/// <summary>
		/// Gets the buffering progress. In standard players, this is a value between 0.0 and 1.0.
		/// </summary>
		/// <value>The buffering progress.</value>
		public double BufferingProgress
		{
			get { return element.BufferingProgress; }
		}

		/// <summary>
		/// Gets the playback rate.
		/// </summary>
		/// <value>The playback rate.</value>
		public double? PlaybackRate
		{
			// The value is never null here; the nullable type comes from the shared interface.
			get { return element.PlaybackRate; }
		}

		/// <summary>
		/// Gets a value indicating whether the framework may present transport UI that allows
		/// the setting of playback rate arbitrarily.
		/// </summary>
		/// <value><c>true</c> if playback rate adjustments are allowed; otherwise, <c>false</c>.</value>
		public bool MayAdjustPlaybackRate { get; private set; }

		/// <summary>
		/// Occurs when buffering progress changes.
		/// </summary>
		public event RoutedEventHandler BufferingProgressChanged
		{
			add { element.BufferingProgressChanged += value; }
			remove { element.BufferingProgressChanged -= value; }
		}

		#endregion

		#region IMediaElementAdapter Members

		/// <summary>
		/// Occurs when media is opened.
		/// </summary>
		public event RoutedEventHandler MediaOpened;

		/// <summary>
		/// Occurs when current state changes.
		/// </summary>
		public event RoutedEventHandler CurrentStateChanged
		{
			add { element.CurrentStateChanged += value; }
			remove { element.CurrentStateChanged -= value; }
		}

		/// <summary>
		/// Occurs when a timeline marker is reached.
		/// </summary>
		public event TimelineMarkerRoutedEventHandler MarkerReached
		{
			add { element.MarkerReached += value; }
			remove { element.MarkerReached -= value; }
		}

		/// <summary>
		/// Occurs when media fails.
		/// </summary>
		public event EventHandler<ExceptionRoutedEventArgs> MediaFailed
		{
			add { element.MediaFailed += value; }
			remove { element.MediaFailed -= value; }
		}


		/// <summary>
		/// Occurs when the current playback track changes.
		/// </summary>
		public event EventHandler<TrackChangedEventArgs> PlaybackTrackChanged;

		/// <summary>
		/// Occurs when a smooth streaming error occurs.
		/// </summary>
		public event EventHandler<SmoothStreamingErrorEventArgs> SmoothStreamingErrorOccurred;

		/// <summary>
		/// Raises the <see cref="E:PlaybackTrackChanged"/> event.
		/// </summary>
		/// <param name="args">The <see cref="Microsoft.Web.Media.SmoothStreaming.TrackChangedEventArgs"/> instance containing the event data.</param>
		protected void OnPlaybackTrackChanged(TrackChangedEventArgs args)
		{
			var playbackTrackChanged = PlaybackTrackChanged;
			if (playbackTrackChanged != null)
			{
				playbackTrackChanged(this, args);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:SmoothStreamingErrorOccurred"/> event.
		/// </summary>
		/// <param name="args">The <see cref="Microsoft.Web.Media.SmoothStreaming.SmoothStreamingErrorEventArgs"/> instance containing the event data.</param>
		protected void OnSmoothStreamingErrorOccurred(SmoothStreamingErrorEventArgs args)
		{
			var smoothStreamingErrorOccurred = SmoothStreamingErrorOccurred;
			if (smoothStreamingErrorOccurred != null)
			{
				smoothStreamingErrorOccurred(this, args);
			}
		}

		#endregion

		#region IMediaElementProxy Members

		/// <summary>
		/// Plays this instance.
		/// </summary>
		public void Play()
		{
			element.Play();
		}

		/// <summary>
		/// Pauses this instance.
		/// </summary>
		public void Pause()
		{
			element.Pause();
		}

		/// <summary>
		/// Stops this instance.
		/// </summary>
		public void Stop()
		{
			element.Stop();
		}

		#endregion

		/// <summary>
		/// Sets the playback rate.
		/// </summary>
		/// <param name="playbackRate">The playback rate.</param>
		public void SetPlaybackRate(double playbackRate)
		{
			// The rate is stored before it is applied, so the RateChanged raised by this set sees
			// a matching value and does not revert it.
			lastSetPlaybackRate = playbackRate;
			element.PlaybackRate = playbackRate;
		}
	}
}
