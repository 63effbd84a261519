using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// Decides when the filmstrip shows a slide's preview: a thumbnail the mouse rests on for
    /// <see cref="ShowDelay"/> begins its preview; while a preview shows, moving to another
    /// thumbnail switches at once; leaving the thumbnails for <see cref="HideDelay"/> ends it.
    /// </summary>
    public class SlidePreviewEngine
    {
        /// <summary>
        /// How long the mouse must rest on a thumbnail before its preview begins.
        /// </summary>
        public static readonly TimeSpan ShowDelay = TimeSpan.FromSeconds(0.5);

        /// <summary>
        /// How long the mouse may be off the thumbnails before the preview ends, so that moving from
        /// one thumbnail to the next does not end it.
        /// </summary>
        public static readonly TimeSpan HideDelay = TimeSpan.FromSeconds(0.3);

        private readonly DispatcherTimer showTimer = new DispatcherTimer { Interval = ShowDelay };
        private readonly DispatcherTimer hideTimer = new DispatcherTimer { Interval = HideDelay };
        private CustomImageControl hoveredImage;
        private bool isPreviewing;
        private bool enabled;

        public SlidePreviewEngine(SlideNavigationControl navigationControl)
        {
            showTimer.Tick += showTimer_Tick;
            hideTimer.Tick += hideTimer_Tick;
            navigationControl.MouseLeave += navigationControl_MouseLeave;
        }

        public event EventHandler<BeginSlidePreviewEventArgs> BeginPreview;

        public event EventHandler EndPreview;

        /// <summary>
        /// While disabled no preview begins; disabling ends a preview that shows.
        /// </summary>
        public bool Enabled
        {
            set
            {
                enabled = value;
                if (!enabled)
                {
                    showTimer.Stop();
                    hideTimer.Stop();
                    SetHoveredImage(null);
                    End();
                }
            }
        }

        /// <summary>
        /// Called by the filmstrip when the mouse enters one of its thumbnails.
        /// </summary>
        public void RegisterMouseEnter(CustomImageControl image)
        {
            if (!enabled || image == null)
            {
                return;
            }

            SetHoveredImage(image);
            hideTimer.Stop();
            showTimer.Stop();

            if (isPreviewing)
            {
                Begin(image);
            }
            else
            {
                showTimer.Start();
            }
        }

        private void SetHoveredImage(CustomImageControl image)
        {
            if (hoveredImage != null)
            {
                hoveredImage.MouseLeave -= hoveredImage_MouseLeave;
            }

            hoveredImage = image;

            if (hoveredImage != null)
            {
                hoveredImage.MouseLeave += hoveredImage_MouseLeave;
            }
        }

        private void Begin(CustomImageControl image)
        {
            isPreviewing = true;
            var handler = BeginPreview;
            if (handler != null)
            {
                handler(this, new BeginSlidePreviewEventArgs(image));
            }
        }

        private void End()
        {
            if (!isPreviewing)
            {
                return;
            }

            isPreviewing = false;
            var handler = EndPreview;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void hoveredImage_MouseLeave(object sender, MouseEventArgs e)
        {
            SetHoveredImage(null);
            showTimer.Stop();
            hideTimer.Stop();
            hideTimer.Start();
        }

        private void navigationControl_MouseLeave(object sender, MouseEventArgs e)
        {
            SetHoveredImage(null);
            showTimer.Stop();
            hideTimer.Stop();
            End();
        }

        private void showTimer_Tick(object sender, EventArgs e)
        {
            showTimer.Stop();
            if (hoveredImage != null)
            {
                Begin(hoveredImage);
            }
        }

        private void hideTimer_Tick(object sender, EventArgs e)
        {
            hideTimer.Stop();
            End();
        }
    }
}
