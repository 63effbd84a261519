using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// A FramedContentControl allows for an image border (or 'frame') to be applied specified by the user and surround content
    /// </summary>
    public class FramedContentControl : ContentControl
    {
        /// <summary>
        /// The frame thickness dependency property.  This allows clients to configure the size of the surrounding
        /// image border as the 'thickness' of the frame
        /// </summary>
        public static readonly DependencyProperty FrameThicknessProperty = DependencyProperty.Register("FrameThickness",
                                                                                                        typeof(Thickness),
                                                                                                        typeof(FramedContentControl),
                                                                                                        new PropertyMetadata(new Thickness(0),
                                                                                                                             FrameThicknessPropertyChanged));

        /// <summary>
        /// The frame source dependency property.  This allows clients to specify the image source of the
        /// frame displayed in this control
        /// </summary>
        public static readonly DependencyProperty FrameSourceProperty = DependencyProperty.Register("FrameSource",
                                                                                                    typeof(ImageSource),
                                                                                                    typeof(FramedContentControl),
                                                                                                    new PropertyMetadata(null,
                                                                                                                         FrameSourcePropertyChanged));
        /// <summary>
        /// Initializes a new instance of the <see cref="FramedContentControl"/> class.
        /// </summary>
        public FramedContentControl()
        {
            // Set the style key property on the DependencyObject that affects this class's object structure
            this.DefaultStyleKey = typeof (FramedContentControl);
        }

        #region properties

        /// <summary>
        /// Gets or sets the thickness with which the Frame surrounds the content.
        /// </summary>
        /// <value>The thickness of the frame.</value>
        public Thickness FrameThickness
        {
            get { return (Thickness) GetValue(FrameThicknessProperty); }
            set { SetValue(FrameThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the source of the frame displayed in this FramedContentControl.
        /// </summary>
        /// <value>The source of the frame.</value>
        public ImageSource FrameSource
        {
            get { return (ImageSource) GetValue(FrameSourceProperty); }
            set { SetValue(FrameSourceProperty, value); }
        }


        /// <summary>
        /// This is the frame source property changed handler which is called
        /// anytime the <see cref="FrameSourceProperty"/> dependency property changes.
        /// </summary>
        /// <param name="d">The dependency object on which the dependency property was changed</param>
        /// <param name="e">
        /// The event arguments which hold information about the dependency property that was
        /// changed
        /// </param>
        private static void FrameSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Cast the dependency object properly
            FramedContentControl fcc = (FramedContentControl) d;

            // When the source changes, all our segments sources must change.
            fcc.UpdateFrame();
        }


        /// <summary>
        /// This is the frame thickness property changed handler which is called anytime
        /// the <see cref="FrameThicknessProperty"/> dependency property changes.
        /// </summary>
        /// <param name="d">The dependency object on which the dependency property was changed</param>
        /// <param name="e">
        /// The event arguments which hold information about the dependency property that was
        /// changed
        /// </param>
        private static void FrameThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Cast the dependency object properly
            FramedContentControl fcc = (FramedContentControl)d;

            // When the thickness changes, the frame rows and columns must be resized.
            fcc.UpdateFrame();
        }
        #endregion

        #region Base Class Overrides

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) 
        /// call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. 
        /// In simplest terms, this means the method is called just before a UI element 
        /// displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // base.OnApplyTemplate is not called here. Template parts are looked up directly by
            // name.
            this.UpdateFrame();
        }

        #endregion

        /// <summary>
        /// Updates the frame.
        /// </summary>
        private void UpdateFrame()
        {
            var grid = GetTemplateChild("GridContainer") as Grid;

            if (grid != null)
            {
                // The template grid is expected to have at least three rows and columns. The outer
                // ones take the frame widths, and the middle ones hold the content.
                try
                {
                    // Example: a FrameThickness of 10,5,10,5 gives the left and right columns 10
                    // pixels and the top and bottom rows 5 pixels.
                    grid.ColumnDefinitions[0].Width = new GridLength(FrameThickness.Left);
                    grid.ColumnDefinitions[2].Width = new GridLength(FrameThickness.Right);
                    grid.RowDefinitions[0].Height = new GridLength(FrameThickness.Top);
                    grid.RowDefinitions[2].Height = new GridLength(FrameThickness.Bottom);
                }
                catch (ArgumentOutOfRangeException)
                {
                    
                }

                Image ImageTopLeft;
                Image ImageTopCenter;
                Image ImageTopRight;
                Image ImageCenterLeft;
                Image ImageCenterCenter;
                Image ImageCenterRight;
                Image ImageBottomLeft;
                Image ImageBottomCenter;
                Image ImageBottomRight;
                ImageSource FrameSource;

                try
                {
                    ImageTopLeft = GetTemplateChild("ImageTopLeft") as Image;
                    ImageTopCenter = GetTemplateChild("ImageTopCenter") as Image;
                    ImageTopRight = GetTemplateChild("ImageTopRight") as Image;
                    ImageCenterLeft = GetTemplateChild("ImageCenterLeft") as Image;
                    ImageCenterCenter = GetTemplateChild("ImageCenterCenter") as Image;
                    ImageCenterRight = GetTemplateChild("ImageCenterRight") as Image;
                    ImageBottomLeft = GetTemplateChild("ImageBottomLeft") as Image;
                    ImageBottomCenter = GetTemplateChild("ImageBottomCenter") as Image;
                    ImageBottomRight = GetTemplateChild("ImageBottomRight") as Image;
                    FrameSource = this.FrameSource;

                    // All nine parts share the same image source. How each one shows its own slice
                    // of the image is left to the template.
                    ImageTopLeft.Source = FrameSource;
                    ImageTopCenter.Source = FrameSource;
                    ImageTopRight.Source = FrameSource;
                    ImageCenterLeft.Source = FrameSource;
                    ImageCenterCenter.Source = FrameSource;
                    ImageCenterRight.Source = FrameSource;
                    ImageBottomLeft.Source = FrameSource;
                    ImageBottomCenter.Source = FrameSource;
                    ImageBottomRight.Source = FrameSource;

                }
                catch (NullReferenceException)
                {                    
                    
                }
            }
        }
    }
}
