/*
 * Shows one caption search hit: its caption inlines, its time formatted for playback display, and
 * its event type text. The Result property's change callback and OnApplyTemplate both call
 * ApplyResult, which pushes the values into template parts looked up by name. A part that is
 * absent leaves its field null, and its update step is then skipped. Mouse enter and leave switch
 * between hover visual states, and releasing the left button raises Click.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System;
using ValvaVel.Torrotec.SilverlightPlayer.Core;
using System.Windows.Browser;
using System.Globalization;
using ValvaVel.Silverlight.Core;
using ValvaVel.Silverlight.Core.Commands;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// Control for displaying a single result item in the <see cref="CaptionSearchControl"/>
    /// </summary>
    [TemplatePart( Name = "TimeText",     Type = typeof( TextBlock ) )]
    [TemplatePart( Name = "CaptionText",  Type = typeof( TextBlock ) )]
    [TemplateVisualState( Name = "MouseOffState",  GroupName = "MouseStates")]
    [TemplateVisualState( Name = "MouseOverState", GroupName = "MouseStates")]
    public class CaptionSearchResultControl : Control, ICommandTrigger, IClickable
    {
        #region Dependency Properties

        /// <summary>
        /// Only Result has a change callback, so setting it re-renders the parts, while changing
        /// any brush property below never calls ApplyResult.
        /// </summary>
        public static readonly DependencyProperty ResultProperty =
            DependencyProperty.Register( "Result", typeof( CaptionSearchResult ), typeof( CaptionSearchResultControl ),
          new PropertyMetadata( new PropertyChangedCallback( OnDependencyPropertyChanged ) ) );
        /// <summary>
        /// Each default brush is created once in the metadata, so every instance of the control
        /// shares it until a value is set.
        /// </summary>
        public static readonly DependencyProperty ResultTimeBrushProperty =
            DependencyProperty.Register( "ResultTimeBrush", typeof( Brush ), typeof( CaptionSearchResultControl ),
          new PropertyMetadata( new SolidColorBrush( Colors.Yellow ) ) );
        public static readonly DependencyProperty ResultBackgroundBrushProperty =
            DependencyProperty.Register( "ResultBackgroundBrush", typeof( Brush ), typeof( CaptionSearchResultControl ),
          new PropertyMetadata( new SolidColorBrush( Colors.Purple ) ) );
        public static readonly DependencyProperty ResultHoverBackgroundBrushProperty =
            DependencyProperty.Register( "ResultHoverBackgroundBrush", typeof( Brush ), typeof( CaptionSearchResultControl ),
          new PropertyMetadata( new SolidColorBrush( Colors.Magenta ) ) );
        #endregion
        #region Properties

        public CaptionSearchResult Result
        {
            get { return (CaptionSearchResult)GetValue( ResultProperty ); }
            set { SetValue( ResultProperty, value ); }
        }
        public Brush ResultTimeBrush
        {
            get { return (Brush)GetValue( ResultTimeBrushProperty ); }
            set { SetValue( ResultTimeBrushProperty, value ); }
        }
        public Brush ResultBackgroundBrush
        {
            get { return (Brush)GetValue( ResultBackgroundBrushProperty ); }
            set { SetValue( ResultBackgroundBrushProperty, value ); }
        }
        public Brush ResultHoverBackgroundBrush
        {
            get { return (Brush)GetValue( ResultHoverBackgroundBrushProperty ); }
            set { SetValue( ResultHoverBackgroundBrushProperty, value ); }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// The handlers are attached here rather than in the template, so hover states and Click
        /// work with any template that is applied.
        /// </summary>
        public CaptionSearchResultControl()
        {
            DefaultStyleKey = typeof( CaptionSearchResultControl );

            MouseEnter += new MouseEventHandler( Control_MouseEnter );
            MouseLeave += new MouseEventHandler( Control_MouseLeave );
            MouseLeftButtonUp += new MouseButtonEventHandler( Control_MouseLeftButtonUp );
        }
        /// <summary>
        /// Parts are fetched with as, so a missing or wrong-typed part gives a null field.
        /// ApplyResult runs here because a Result set before the template loaded found null fields
        /// and showed nothing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            captionText = GetTemplateChild( "CaptionText" ) as TextBlock;
            timeText = GetTemplateChild( "TimeText" ) as TextBlock;
            typeText = GetTemplateChild( "TypeText" ) as TextBlock;

            // Just apply our default values
            ApplyResult();
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// The static callback is required by PropertyMetadata and forwards to the instance. It is
        /// registered only for ResultProperty.
        /// </summary>
        private static void OnDependencyPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            CaptionSearchResultControl control = d as CaptionSearchResultControl;
            control.OnDependencyPropertyChanged( e );
        }
        private void OnDependencyPropertyChanged( DependencyPropertyChangedEventArgs e )
        {
            ApplyResult();
        }
        /// <summary>
        /// A null Result blanks every part: no inlines, time 0 as formatted by the converter, and
        /// empty type text.
        /// </summary>
        private void ApplyResult()
        {
            if( Result == null )
            {
                UpdateCaptionText( new List<Inline>() );
                UpdateTimeText( 0 );
                UpdateTypeText( "" );
            }
            else
            {
                UpdateCaptionText( Result.Inlines );
                UpdateTimeText( Result.TextEvent.Time );
                UpdateTypeText( Result.EventTypeText );
            }
        }
        /// <summary>
        /// Clearing first makes repeated calls replace the content rather than append to it. The
        /// same Inline objects from the list are added, not new ones.
        /// </summary>
        private void UpdateCaptionText( List<Inline> inlines )
        {
            // If no text, don't do anything
            if( captionText == null )
                return;

            // Clear existing items
            captionText.Inlines.Clear();

            // Now copy in the inlines
            foreach( Inline inline in inlines )
                captionText.Inlines.Add( inline );
        }
        /// <summary>
        /// A new converter is created on each call. Its result is read with as, so output that is
        /// not a string sets Text to null.
        /// </summary>
        private void UpdateTimeText( double time )
        {
            // If no text, don't do anything
            if( timeText == null )
                return;

            // Convert time to playback time
            var converter = new DoubleToTimeDisplayConverter();
            timeText.Text = converter.Convert( time, typeof( string ), null, CultureInfo.CurrentCulture ) as string;
        }
        private void UpdateTypeText( string text )
        {
            // If no text, don't do anything
            if( typeText == null )
                return;

            typeText.Text = text;
        }
        /// <summary>
        /// The state names match the TemplateVisualState attributes in the MouseStates group.
        /// Passing true plays any defined transitions.
        /// </summary>
        private void Control_MouseEnter( object sender, MouseEventArgs e )
        {
            VisualStateManager.GoToState( this, "MouseOverState", true );
        }
        private void Control_MouseLeave( object sender, MouseEventArgs e )
        {
            VisualStateManager.GoToState( this, "MouseOffState", true );
        }
        /// <summary>
        /// Releasing the left button over the control counts as a click.
        /// </summary>
        private void Control_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
        {
            OnClick();
        }
        #endregion
        #region Events

        public event RoutedEventHandler Click;
        /// <summary>
        /// Copying Click to a local variable means a handler removed between the null check and the
        /// call can't cause a null reference.
        /// </summary>
        protected void OnClick()
        {
            RoutedEventHandler handler = Click;
            if( handler != null )
                handler( this, new RoutedEventArgs() );
        }
        #endregion
        #region Fields

        private TextBlock captionText;
        private TextBlock timeText;
        private TextBlock typeText;
        private static Strings strings = new Strings();
        #endregion
        #region ICommandTrigger Members

        /// <summary>
        /// The explicit implementation maps the interface flag onto Control.IsEnabled, so enabling
        /// or disabling through a command trigger changes the control itself.
        /// </summary>
        bool ICommandTrigger.IsEnabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }
        #endregion
    }
}
