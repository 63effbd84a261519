/*
 * Implements an image-based button whose template supplies named Image parts that each show a
 * variant of one base image file, with visual states choosing which variant is seen.
 * OnApplyTemplate wires the mouse, focus, Loaded and IsEnabledChanged handlers, fetches the parts,
 * and loads images from BaseImagePath and AlternateCheckedImagePath. It then applies the check,
 * enabled and tooltip states. Each variant's file name is built by inserting a state word before
 * the extension, and the file is resolved through ImageControlHelpers.GetImageSource. When
 * CheckButton is set, a left-button release toggles IsChecked, or, with a GroupName, checks this
 * button and clears checked siblings under the same parent. Embedded-resource paths set before the
 * control has a parent are loaded later, on Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ValvaVel.Silverlight.Core;
using ValvaVel.Silverlight.Core.Commands;

namespace ValvaVel.Silverlight.Controls
{
    /// <summary>
    /// GetTemplateChild looks up parts by these exact names, and GoToState looks up states by them,
    /// so the default template must use the same names. A missing part leaves its field null.
    /// </summary>
    [TemplatePart(Name = "ImageBase", Type = typeof(Image))]
    [TemplatePart(Name = "ImageHover", Type = typeof(Image))]
    [TemplatePart(Name = "ImagePressed", Type = typeof(Image))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Pressed", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "AlternateChecked", GroupName = "CheckStates")]
    [TemplatePart(Name = "ImageChecked", Type = typeof(Image))]
    [TemplatePart(Name = "AltCheckedImageBase", Type = typeof(Image))]
    [TemplatePart(Name = "AltCheckedImageHover", Type = typeof(Image))]
    [TemplatePart(Name = "AltCheckedImagePressed", Type = typeof(Image))]
    [TemplateVisualState(Name = "Unfocused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    [TemplateVisualState(Name = "Checked", GroupName = "CheckStates")]
    [TemplateVisualState(Name = "Unchecked", GroupName = "CheckStates")]
    public class ImageButton : Control, ICommandTrigger, IClickable
    {
        /// <summary>
        /// LoadImages sets sources only when all four of these parts exist; if any one is missing,
        /// none of them is loaded.
        /// </summary>
        private Image imageBase;
        private Image imageHover;
        private Image imagePressed;
        private Image imageChecked;

        /// <summary>
        /// LoadAlternateImages needs all three of these parts, and they show when the control is in
        /// the AlternateChecked state.
        /// </summary>
        private Image altCheckedImageBase;
        private Image altCheckedImageHover;
        private Image altCheckedImagePressed;

        /// <summary>
        /// Holds the path of the normal image, from which the hover, pressed and checked file names
        /// are derived. A change reloads the images at once, or defers the load if the path is
        /// embedded and the control has no parent yet.
        /// </summary>
        public static readonly DependencyProperty BaseImagePathProperty = DependencyProperty.Register("BaseImagePath", typeof(string), typeof(ImageButton), new PropertyMetadata(OnBaseImagePathChanged));

        public static readonly DependencyProperty AlternateCheckedImagePathProperty = DependencyProperty.Register("AlternateCheckedImagePath", typeof(string), typeof(ImageButton), new PropertyMetadata(OnAlternateCheckedImagePathChanged));

        /// <summary>
        /// Every change runs UpdateCheck, which moves the CheckStates group, rebuilds the tooltip
        /// and clears other checked buttons in the same group.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ImageButton), new PropertyMetadata(OnIsCheckedChanged));
        /// <summary>
        /// Has no change callback, so it is read only on click and inside LoadImages. Turning it on
        /// later does not load the checked image until the base path changes or the template is
        /// applied again.
        /// </summary>
        public static readonly DependencyProperty CheckButtonProperty = DependencyProperty.Register("CheckButton", typeof(bool), typeof(ImageButton), null);
        /// <summary>
        /// Siblings count as one group when their GroupName strings are equal and they are direct
        /// visual children of the same Parent.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(ImageButton), null);

        /// <summary>
        /// Each of these four tooltip properties rebuilds the whole ToolTip on change. By default
        /// the offset is 0 and placement follows the mouse.
        /// </summary>
        public static readonly DependencyProperty TooltipTextProperty = DependencyProperty.Register("TooltipText", typeof(string), typeof(ImageButton), new PropertyMetadata(OnTooltipTextChanged));
        public static readonly DependencyProperty TooltipTextAlternateProperty = DependencyProperty.Register("TooltipTextAlternate", typeof(string), typeof(ImageButton), new PropertyMetadata(OnTooltipTextAlternateChanged));
        public static readonly DependencyProperty TooltipOffsetProperty = DependencyProperty.Register("TooltipOffset", typeof(double), typeof(ImageButton), new PropertyMetadata(0.0, OnTooltipOffsetChanged));
        public static readonly DependencyProperty TooltipPlacementProperty = DependencyProperty.Register("TooltipPlacement", typeof(PlacementMode), typeof(ImageButton), new PropertyMetadata(PlacementMode.Mouse, OnTooltipPlacementChanged));

        /// <summary>
        /// Raised on left-button release, after any change to IsChecked, whether or not CheckButton
        /// is set.
        /// </summary>
        public event RoutedEventHandler Click;

        #region Constructors
        public ImageButton()
        {
            // Makes the control use the default style registered for ImageButton, which is where
            // the template with the named parts comes from.
            DefaultStyleKey = typeof(ImageButton);
        }
        #endregion

        /// <summary>
        /// Loads images before calling UpdateCheck and GoToState, so the first visible state
        /// already has its sources.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Loadup event handlers
            this.MouseEnter += new MouseEventHandler(ImageButton_MouseEnter);
            this.MouseLeave += new MouseEventHandler(ImageButton_MouseLeave);

            // Both mouse-button handlers set e.Handled, which stops the events from bubbling to
            // ancestors.
            this.MouseLeftButtonDown += new MouseButtonEventHandler(ImageButton_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(ImageButton_MouseLeftButtonUp);

            this.GotFocus += new RoutedEventHandler(ImageButton_GotFocus);
            this.LostFocus += new RoutedEventHandler(ImageButton_LostFocus);

            // The Loaded handler performs any image loads that were deferred because the control
            // had no parent yet.
            this.Loaded += new RoutedEventHandler(ImageButton_Loaded);
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ImageButton_IsEnabledChanged);

            // Load up Images
            this.imageBase = this.GetTemplateChild("ImageBase") as Image;
            this.imageHover = this.GetTemplateChild("ImageHover") as Image;
            this.imagePressed = this.GetTemplateChild("ImagePressed") as Image;
            this.imageChecked = this.GetTemplateChild("ImageChecked") as Image;

            this.altCheckedImageBase = this.GetTemplateChild("AltCheckedImageBase") as Image;
            this.altCheckedImageHover = this.GetTemplateChild("AltCheckedImageHover") as Image;
            this.altCheckedImagePressed = this.GetTemplateChild("AltCheckedImagePressed") as Image;

            // Every ImageFailed event goes to a handler that does nothing, so a variant file that
            // fails to decode just leaves its Image empty.
            if (this.imageBase != null) this.imageBase.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);
            if (this.imageHover != null) this.imageHover.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);
            if (this.imagePressed != null) this.imagePressed.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);
            if (this.imageChecked != null) this.imageChecked.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);

            if (this.altCheckedImageBase != null) this.altCheckedImageBase.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);
            if (this.altCheckedImageHover != null) this.altCheckedImageHover.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);
            if (this.altCheckedImagePressed != null) this.altCheckedImagePressed.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(image_ImageFailed);

            // Path changes made before the template existed reached no parts, because both Load
            // methods skip when parts are null, so both paths are loaded here.
            LoadImages(this.BaseImagePath);
            LoadAlternateImages(this.AlternateCheckedImagePath);

            // Apply Button Check State
            UpdateCheck();

            // Apply normal/disabled states
            VisualStateManager.GoToState(this, this.IsEnabled ? "Normal" : "Disabled", false);

            OnTooltipChanged();

        }

        #region BaseImagePath
        public string BaseImagePath
        {
            get { return ((string)GetValue(BaseImagePathProperty)); }
            set { SetValue(BaseImagePathProperty, value); }
        }

        private static void OnBaseImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d).OnBaseImagePathChanged(e);
        }

        private void OnBaseImagePathChanged(DependencyPropertyChangedEventArgs e)
        {
            // Resolving an embedded path walks up the visual tree to find an assembly that holds
            // the resource, so it needs a parent. Until then the counter is raised and
            // ImageButton_Loaded does the load; only a nonzero count matters, not its value.
            if (IsEmbeddedResource(this.BaseImagePath) && Parent == null)
            {
                // we need to wait until we are in the visual tree for this
                this.cDeferredLoads++;
                return;
            }
            LoadImages(this.BaseImagePath);
        }
        #endregion

        #region AlternateCheckedImagePath
        public string AlternateCheckedImagePath
        {
            get { return ((string)GetValue(AlternateCheckedImagePathProperty)); }
            set { SetValue(AlternateCheckedImagePathProperty, value); }
        }

        private static void OnAlternateCheckedImagePathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d).OnAlternateCheckedImagePathChanged(e);
        }

        private void OnAlternateCheckedImagePathChanged(DependencyPropertyChangedEventArgs e)
        {
            // Deferred for the same reason as the base path. A single nonzero counter makes Loaded
            // reload both paths.
            if (IsEmbeddedResource(this.AlternateCheckedImagePath) && this.Parent == null)
            {
                // we need to wait until we are in the visual tree for this
                this.cDeferredLoads++;
                return;
            }
            LoadAlternateImages(this.AlternateCheckedImagePath);
        }
        #endregion

        #region IsChecked
        public bool IsChecked
        {
            get { return ((bool)GetValue(IsCheckedProperty)); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d).OnIsCheckedChanged(e);
        }

        private void OnIsCheckedChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateCheck();
        }
        #endregion

        #region CheckButton
        public bool CheckButton
        {
            get { return ((bool)GetValue(CheckButtonProperty)); }
            set { SetValue(CheckButtonProperty, value); }
        }
        #endregion

        #region GroupName
        public string GroupName
        {
            get { return ((string)GetValue(GroupNameProperty)); }
            set { SetValue(GroupNameProperty, value); }
        }
        #endregion

        #region TooltipText
        public string TooltipText
        {
            get { return ((string)GetValue(TooltipTextProperty)); }
            set { SetValue(TooltipTextProperty, value); }
        }

        private static void OnTooltipTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d).OnTooltipChanged();
        }

        /// <summary>
        /// Builds a new ToolTip on each call and replaces the one attached to this control.
        /// Visibility depends only on TooltipText, so when TooltipText is empty the tooltip stays
        /// hidden even if alternate text is set.
        /// </summary>
        private void OnTooltipChanged()
        {
            ToolTip tooltip = new ToolTip();

            // Set Visibility
            tooltip.Visibility = string.IsNullOrEmpty(this.TooltipText) ? Visibility.Collapsed : Visibility.Visible;
            tooltip.VerticalOffset = this.TooltipOffset;
            tooltip.Placement = this.TooltipPlacement;

            // Example: with TooltipText "Play", TooltipTextAlternate "Pause" and IsChecked true,
            // the content is "Pause". An empty but non-null alternate also wins and shows empty
            // content.
            if ((this.TooltipTextAlternate != null) && (this.IsChecked))
            {
                tooltip.Content = this.TooltipTextAlternate;
            }
            else
            {
                tooltip.Content = this.TooltipText;
            }
            ToolTipService.SetToolTip(this, tooltip);
        }
        #endregion

        #region TooltipTextAlternate
        public string TooltipTextAlternate
        {
            get { return ((string)GetValue(TooltipTextAlternateProperty)); }
            set { SetValue(TooltipTextAlternateProperty, value); }
        }

        private static void OnTooltipTextAlternateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d).OnTooltipChanged();
        }
        #endregion

        #region ToolTipOffset
        public double TooltipOffset
        {
            get { return (double)GetValue(TooltipOffsetProperty); }
            set { SetValue(TooltipOffsetProperty, value); }
        }

        private static void OnTooltipOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d).OnTooltipChanged();
        }
        #endregion

        #region ToolTipPlacement
        public PlacementMode TooltipPlacement
        {
            get { return (PlacementMode)GetValue(TooltipPlacementProperty); }
            set { SetValue(TooltipPlacementProperty, value); }
        }

        private static void OnTooltipPlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageButton)d).OnTooltipChanged();
        }
        #endregion

        /// <summary>
        /// Returns true for a non-empty path that starts with none of "/", "http:" or "https:". For
        /// example, "Images/play.png" is embedded and "/Images/play.png" is not. Unlike the
        /// helper's version, null or empty gives false here.
        /// </summary>
        private bool IsEmbeddedResource(string path)
        {
            return !string.IsNullOrEmpty(path) && !path.StartsWith("/") && !path.StartsWith("http:") && !path.StartsWith("https:");
        }

        /// <summary>
        /// An empty path clears all four sources. Otherwise base, hover and pressed are loaded, and
        /// the checked variant is loaded only for a check button without an alternate path, because
        /// with an alternate path the AlternateChecked state shows the alternate parts instead.
        /// When it is not loaded, imageChecked keeps its previous source.
        /// </summary>
        private void LoadImages(string basePath)
        {
            if (this.imageBase != null && this.imageHover != null && this.imagePressed != null && this.imageChecked != null)
            {
                if (string.IsNullOrEmpty(basePath))
                {
                    this.imageBase.Source = null;
                    this.imageHover.Source = null;
                    this.imagePressed.Source = null;
                    this.imageChecked.Source = null;
                }
                else
                {
                    this.imageBase.Source = GetImageSource(basePath, null);
                    this.imageHover.Source = GetImageSource(basePath, "hover");
                    this.imagePressed.Source = GetImageSource(basePath, "pressed");

                    if (this.CheckButton && String.IsNullOrEmpty(this.AlternateCheckedImagePath))
                    {
                        this.imageChecked.Source = GetImageSource(basePath, "checked");
                    }
                }
            }
        }

        /// <summary>
        /// The alternate set has only base, hover and pressed variants; no checked variant is
        /// derived for it.
        /// </summary>
        private void LoadAlternateImages(string basePath)
        {
            if (this.altCheckedImageBase != null && this.altCheckedImageHover != null && this.altCheckedImagePressed != null)
            {
                if (string.IsNullOrEmpty(basePath))
                {
                    this.altCheckedImageBase.Source = null;
                    this.altCheckedImageHover.Source = null;
                    this.altCheckedImagePressed.Source = null;
                }
                else
                {
                    this.altCheckedImageBase.Source = GetImageSource(basePath, null);
                    this.altCheckedImageHover.Source = GetImageSource(basePath, "hover");
                    this.altCheckedImagePressed.Source = GetImageSource(basePath, "pressed");
                }
            }
        }

        /// <summary>
        /// Splits on every dot and rejoins with the state inserted before the last segment. For
        /// example, "Images/play.png" with "hover" splits into ["Images/play","png"] and becomes
        /// "Images/play.hover.png". "a.b.png" becomes "a.b.hover.png", and a path with no dot,
        /// "play", becomes "hover.play".
        /// </summary>
        private string GetImagePath(string basePath, string state)
        {
            string[] split = basePath.Split('.');
            if (split.Length > 0)
            {
                string result = string.Empty;
                for (int count = 0; count < split.Length; count++)
                {
                    if (count == split.Length - 1)
                        result += state + "." + split[count];
                    else
                        result += split[count] + ".";
                }

                return result;
            }
            throw new ArgumentException("basePath should include a file extension");
        }

        /// <summary>
        /// A null or empty state means the base path itself. Any exception from building the path
        /// or loading the image returns null, which leaves the target Image blank.
        /// </summary>
        private ImageSource GetImageSource(string basePath, string state)
        {
            try
            {
                string path = String.IsNullOrEmpty(state) ? basePath : GetImagePath(basePath, state);
                return ImageControlHelpers.GetImageSource(this, path);
            }
            catch
            {
                // do nothing
            }

            return null;
        }

        /// <summary>
        /// IsChecked false gives "Unchecked". When checked, the state is "Checked" if there is no
        /// alternate path and "AlternateChecked" if there is one.
        /// </summary>
        private void UpdateCheck()
        {
            string state = "Unchecked";
            if (this.IsChecked)
            {
                state = String.IsNullOrEmpty(this.AlternateCheckedImagePath) ? "Checked" : "AlternateChecked";
            }

            VisualStateManager.GoToState(this, state, true);

            OnTooltipChanged();

            // Only a checked button clears others. Each cleared sibling runs its own UpdateCheck
            // with IsChecked false, so this step does not recurse, and a sibling already false
            // raises no change callback.
            if (this.IsChecked && !string.IsNullOrEmpty(this.GroupName))
            {
                DependencyObject parent = this.Parent;
                if (parent != null)
                {
                    int childCount = VisualTreeHelper.GetChildrenCount(parent);
                    for (int count = 0; count < childCount; count++)
                    {
                        ImageButton sibling = VisualTreeHelper.GetChild(parent, count) as ImageButton;
                        if (sibling != null && sibling != this && sibling.GroupName == this.GroupName)
                        {
                            sibling.IsChecked = false;
                        }
                    }
                }
            }
        }

        #region Events
        /// <summary>
        /// Counts embedded-path loads postponed because Parent was null; it is reset to zero once
        /// Loaded performs them.
        /// </summary>
        private int cDeferredLoads = 0;
        /// <summary>
        /// Maps the interface's IsEnabled onto Control.IsEnabled, so setting it through a command
        /// raises IsEnabledChanged and moves the control to Normal or Disabled.
        /// </summary>
        bool ICommandTrigger.IsEnabled
        {
            get { return this.IsEnabled; }
            set { this.IsEnabled = value; }
        }

        /// <summary>
        /// Reloads both paths together, since the counter does not record which one was deferred,
        /// then clears the counter so a later Loaded does not reload them again.
        /// </summary>
        private void ImageButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.cDeferredLoads > 0)
            {
                this.LoadImages(this.BaseImagePath);
                this.LoadAlternateImages(this.AlternateCheckedImagePath);
                this.cDeferredLoads = 0;
            }
        }

        private void ImageButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            VisualStateManager.GoToState(this, IsEnabled ? "Normal" : "Disabled", true);
        }

        void ImageButton_LostFocus(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Unfocused", true);
        }

        void ImageButton_GotFocus(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "Focused", true);
        }

        /// <summary>
        /// Without mouse capture, this fires for any left release over the control, even when the
        /// press began elsewhere. The state returns to MouseOver because the pointer is still over
        /// the control.
        /// </summary>
        void ImageButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOver", true);
            
            // With no group, each click toggles IsChecked. With a group, a click only checks this
            // button and never unchecks it, so one button in the group stays checked, as with
            // radio buttons.
            if ( this.CheckButton )
            {
                if (string.IsNullOrEmpty(this.GroupName))
                {
                    // Toggle
                    this.IsChecked = !this.IsChecked;
                }
                else if (!this.IsChecked)
                {
                    this.IsChecked = true;
                }
            }

            if ( this.Click != null )
                this.Click(this, new RoutedEventArgs());

            e.Handled = true;
        }

        /// <summary>
        /// Taking focus here raises GotFocus, which moves the FocusStates group to Focused.
        /// </summary>
        void ImageButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VisualStateManager.GoToState(this, "Pressed", true);

            Focus();
            
            e.Handled = true;
        }

        /// <summary>
        /// Leaving while pressed drops the Pressed state; a release outside the control raises no
        /// Click.
        /// </summary>
        void ImageButton_MouseLeave(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "Normal", true);
        }

        void ImageButton_MouseEnter(object sender, MouseEventArgs e)
        {
            VisualStateManager.GoToState(this, "MouseOver", true);
        }

        private void image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Do Nothing
        }
        #endregion
    }
}
