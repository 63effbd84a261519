/*
 * Two templated controls that only hold look-and-feel settings as dependency properties. InfoPanel
 * carries presenter images, a header font size, hyperlink and photo brushes and a scroll viewer
 * style. ChaptersControl carries chapter button brushes for the normal, hover and pressed states
 * plus a scroll viewer style. Neither class reads these values itself, and each sets
 * DefaultStyleKey to its own type so the default style for that type supplies the template.
 * Properties registered with null metadata start out null; the rest start at the defaults given in
 * their registrations.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    #region Info Panel Header Control

    /// <summary>
    /// Stores styling values for presenter images, header text, hyperlinks, photos and scrolling,
    /// with no behaviour beyond storing them.
    /// </summary>
    public class InfoPanel : Control
    {
        public InfoPanel()
        {
            // Points the framework at the default style keyed by InfoPanel, so a subclass that
            // does not set its own key still gets this style.
            DefaultStyleKey = typeof(InfoPanel);
        }


        /// <summary>
        /// Only defers to the base class; any template parts needed later would be looked up here
        /// after the base call.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        public ImageSource DefaultPresenterImage
        {
            get { return (ImageSource)GetValue(DefaultPresenterImageProperty); }
            set { SetValue(DefaultPresenterImageProperty, value); }
        }

        public ImageSource PresenterIcon
        {
            get { return (ImageSource)GetValue(PresenterIconProperty); }
            set { SetValue(PresenterIconProperty, value); }
        }

        public double HeaderFontSize
        {
            get { return (double)GetValue(HeaderFontSizeProperty); }
            set { SetValue(HeaderFontSizeProperty, value); }
        }
        public Brush HyperlinkTextBrush
        {
            get { return (Brush)GetValue(HyperlinkTextBrushProperty); }
            set { SetValue(HyperlinkTextBrushProperty, value); }
        }

        public Brush HyperlinkHoverTextBrush
        {
            get { return (Brush)GetValue(HyperlinkHoverTextBrushProperty); }
            set { SetValue(HyperlinkHoverTextBrushProperty, value); }
        }

        public Brush PhotoBorderBrush
        {
            get { return (Brush)GetValue(PhotoBorderBrushProperty); }
            set { SetValue(PhotoBorderBrushProperty, value); }
        }

        public Brush PhotoBackgroundBrush
        {
            get { return (Brush)GetValue(PhotoBackgroundBrushProperty); }
            set { SetValue(PhotoBackgroundBrushProperty, value); }
        }
        public Style ScrollViewerStyle
        {
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        #region Dependency Property Registraion

        /// <summary>
        /// Null metadata gives a null default and no change callback, and the same holds for
        /// PresenterIcon and ScrollViewerStyle below.
        /// </summary>
        public static readonly DependencyProperty DefaultPresenterImageProperty =
            DependencyProperty.Register("DefaultPresenterImage", typeof(ImageSource), typeof(InfoPanel),
                                        null);

        public static readonly DependencyProperty PresenterIconProperty =
           DependencyProperty.Register("PresenterIcon", typeof(ImageSource), typeof(InfoPanel),
                                        null);

        /// <summary>
        /// Defaults to 11.0, written as a double to match the registered property type.
        /// </summary>
        public static readonly DependencyProperty HeaderFontSizeProperty =
            DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(InfoPanel),
                                        new PropertyMetadata(11.0));

        /// <summary>
        /// Each default brush is a single instance created once at registration and shared by every
        /// InfoPanel that leaves the property unset.
        /// </summary>
        public static readonly DependencyProperty HyperlinkTextBrushProperty =
            DependencyProperty.Register("HyperlinkTextBrush", typeof(Brush), typeof(InfoPanel),
                                        new PropertyMetadata(new SolidColorBrush(Colors.LightGray)));
        public static readonly DependencyProperty HyperlinkHoverTextBrushProperty =
            DependencyProperty.Register("HyperlinkHoverTextBrush", typeof(Brush), typeof(InfoPanel),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Gray)));

        public static readonly DependencyProperty PhotoBorderBrushProperty =
            DependencyProperty.Register("PhotoBorderBrush", typeof(Brush), typeof(InfoPanel),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Red)));
        public static readonly DependencyProperty PhotoBackgroundBrushProperty =
            DependencyProperty.Register("PhotoBackgroundBrush", typeof(Brush), typeof(InfoPanel),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(InfoPanel),
                                        null);

        #endregion
    }
    #endregion

    #region Chapters Control

    /// <summary>
    /// Stores brushes for chapter buttons in three states and a scroll viewer style; like InfoPanel
    /// it has no logic and takes its template from the default style keyed by its own type.
    /// </summary>
    public class ChaptersControl : Control
    {
        public ChaptersControl()
        {
            DefaultStyleKey = typeof(ChaptersControl);
        }

        public Brush ChapterButtonBackgroundBrush
        {
            get { return (Brush)GetValue(ChapterButtonBackgroundBrushProperty); }
            set { SetValue(ChapterButtonBackgroundBrushProperty, value); }
        }

        public Brush ChapterButtonHoverBackgroundBrush
        {
            get { return (Brush)GetValue(ChapterButtonHoverBackgroundBrushProperty); }
            set { SetValue(ChapterButtonHoverBackgroundBrushProperty, value); }
        }

        public Brush ChapterButtonPressedBackgroundBrush
        {
            get { return (Brush)GetValue(ChapterButtonPressedBackgroundBrushProperty); }
            set { SetValue(ChapterButtonPressedBackgroundBrushProperty, value); }
        }

        public Style ScrollViewerStyle
        {
            get { return (Style)GetValue(ScrollViewerStyleProperty); }
            set { SetValue(ScrollViewerStyleProperty, value); }
        }

        #region Dependency Property Registraion

        /// <summary>
        /// All three button brushes default to the same purple, so normal, hover and pressed
        /// buttons look alike until distinct brushes are set; each default is one shared instance.
        /// </summary>
        public static readonly DependencyProperty  ChapterButtonBackgroundBrushProperty=
            DependencyProperty.Register("ChapterButtonBackgroundBrush", typeof(Brush), typeof(ChaptersControl),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Purple)));
        public static readonly DependencyProperty  ChapterButtonHoverBackgroundBrushProperty =
            DependencyProperty.Register("ChapterButtonHoverBackgroundBrush", typeof(Brush), typeof(ChaptersControl),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Purple)));
        public static readonly DependencyProperty  ChapterButtonPressedBackgroundBrushProperty =
            DependencyProperty.Register("ChapterButtonPressedBackgroundBrush", typeof(Brush), typeof(ChaptersControl),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Purple)));

        /// <summary>
        /// Same property name as InfoPanel's ScrollViewerStyle but a separate registration owned by
        /// ChaptersControl, so the two hold independent values.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof(Style), typeof(ChaptersControl),
                                        null);

        #endregion
    }
    #endregion
}
