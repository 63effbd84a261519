/*
 * Draws a ring of styled elements whose opacities pulse one after another, and pauses the
 * animation while the control or any visual ancestor is collapsed. Applying the template builds
 * ElementCount elements from ElementStyle, or from a resource named ElementStyle in the
 * SpinnerContainer grid. Each element is placed on a circle by a render transform and gets one
 * staggered opacity animation in a single shared storyboard. The LayoutUpdated handler stops that
 * storyboard while something up the tree is collapsed and begins it again once everything is
 * visible. CycleDuration, Radius and ElementCount are read only while the elements are generated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Silverlight.Controls
{
    [TemplatePart(Name = "SpinnerContainer", Type = typeof(Grid))]
    [TemplatePart(Name = "ElementStyle", Type = typeof(System.Windows.Style))]
    public class LoadingSpinner : ContentControl
    {
        /// <summary>
        /// Seconds for one full pulse cycle of every element. It is read only when the template is
        /// applied, so later changes do not affect elements already built.
        /// </summary>
        public static readonly DependencyProperty CycleDurationProperty =
            DependencyProperty.Register(
                "CycleDuration",
                typeof(double),
                typeof(LoadingSpinner),
                new PropertyMetadata(2.0));

        public double CycleDuration { 
            get { return (double)GetValue(CycleDurationProperty);}
            set { SetValue(CycleDurationProperty, value);}
        }

        /// <summary>
        /// Distance added between the ring's centre and each element. It also sets the container
        /// size in GenerateSpinnerElements.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register(
                "Radius",
                typeof(double),
                typeof(LoadingSpinner),
                new PropertyMetadata(10.0));

        public double Radius {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        /// <summary>
        /// Zero or a negative value makes the generation loop never run, leaving an empty
        /// storyboard and a container sized by Radius alone.
        /// </summary>
        public static readonly DependencyProperty ElementCountProperty =
            DependencyProperty.Register(
                "ElementCount",
                typeof(int),
                typeof(LoadingSpinner),
                new PropertyMetadata(9));

        public int ElementCount {
            get { return (int)GetValue(ElementCountProperty); }
            set { SetValue(ElementCountProperty, value); }
        }

        public static readonly DependencyProperty ContentPanelOrientationProperty =
            DependencyProperty.Register(
                "ContentPanelOrientation",
                typeof(Orientation),
                typeof(LoadingSpinner),
                new PropertyMetadata(Orientation.Horizontal));

        public Orientation ContentPanelOrientation {
            get { return (Orientation)GetValue(ContentPanelOrientationProperty); }
            set { SetValue(ContentPanelOrientationProperty, value); }
        }

        /// <summary>
        /// When null, OnApplyTemplate looks for a resource named "ElementStyle" in the template's
        /// container grid instead.
        /// </summary>
        public static readonly DependencyProperty ElementStyleProperty =
            DependencyProperty.Register(
                "ElementStyle",
                typeof(System.Windows.Style),
                typeof(LoadingSpinner),
                new PropertyMetadata(null));

        public System.Windows.Style ElementStyle {
            get { return (System.Windows.Style)GetValue(ElementStyleProperty); }
            set { SetValue(ElementStyleProperty, value); }
        }
        
        //
        // Storyboard
        //

        Storyboard storyboard;

        //
        // Constructor
        //

        public LoadingSpinner()
        {
            DefaultStyleKey = typeof(LoadingSpinner);
            // LayoutUpdated serves as the check point for visibility, since collapsing any
            // ancestor causes a layout pass.
            LayoutUpdated += new EventHandler(LoadingSpinner_LayoutUpdated);
        }
      
        void LoadingSpinner_LayoutUpdated(object sender, EventArgs e)
        {
            if (this.storyboard != null)
            {
                // walk up tree to ensure all objects are visible
                FrameworkElement current = this;
                do
                {
                    // A collapsed element anywhere from this control up to the root stops the
                    // animation. The walk ends at the first parent that is not a FrameworkElement.
                    if (current.Visibility == Visibility.Collapsed)
                    {
                        if (this.storyboard.GetCurrentState() == ClockState.Active)
                            this.storyboard.Stop();
                        return;
                    }
                    current = VisualTreeHelper.GetParent(current) as FrameworkElement;
                } while (current != null);

                // Only a Stopped storyboard is begun, so a running animation is not restarted on
                // every layout pass.
                if (this.storyboard.GetCurrentState() == ClockState.Stopped)
                    this.storyboard.Begin();
            }
        }

        //
        // Template
        //

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Grid container = GetTemplateChild("SpinnerContainer") as Grid;
            Style elementStyle = this.ElementStyle;

            if (container != null && elementStyle == null)
            {
                try
                {
                    // Any exception from the resource lookup is swallowed. That leaves the style
                    // null, so no elements or storyboard are created.
                    elementStyle = container.Resources["ElementStyle"] as Style;
                }
                catch
                {
                }
            }

            if (container != null && elementStyle != null)
            {
                // Without a container or a style no elements are created and no storyboard exists, so the layout
                // handler does nothing.
                GenerateSpinnerElements(container, elementStyle);
            }
        }

        private void GenerateSpinnerElements(Grid container, Style elementStyle)
        {
            // Replaces the field, so from now on the layout handler controls only this storyboard.
            storyboard = new Storyboard();

            Size elementSize = new Size();
            for (int i = 0, count = ElementCount; i < count; i++)
            {
                // The style's TargetType must have a public parameterless constructor and derive
                // from FrameworkElement. Otherwise the cast gives null and setting Style throws.
                FrameworkElement element = Activator.CreateInstance(elementStyle.TargetType) as FrameworkElement;
                element.Style = elementStyle;
                // Elements start invisible and fade in only when their own animation reaches its
                // second key frame.
                element.Opacity = 0;

                // These are half the element's size, or 0 when unset (NaN) or zero. For example, a
                // 6×10 element gives (3, 5). Only the last element's value survives the loop and
                // sizes the container.
                elementSize = new Size(
                    Double.IsNaN(element.Width) || element.Width == 0 ? 0 : element.Width / 2,
                    Double.IsNaN(element.Height) || element.Height == 0 ? 0 : element.Height / 2);


                // Set render transform
                element.RenderTransform = CreateRenderTransform(i, elementSize, count, Radius);

                // Create storyboard animation
                storyboard.Children.Add(CreatePulseAnimation(element, i, count, CycleDuration));
                container.Children.Add(element);
            }

            // Resize container to new size
            double min = Radius + elementSize.Height;
            // With the default Radius of 10 and a half height of 5, min is 15, so the container
            // becomes 30×30.
            container.Width = min * 2;
            container.Height = min * 2;

            // Starts at once. The layout handler then stops it if the control turns out to be
            // collapsed.
            storyboard.Begin();
        }

        /// <summary>
        /// Creates a RenderTransform for the element 
        /// </summary>
        /// <param name="ordinal">Zero-based element index</param>
        /// <param name="elementSize">Dimensions of the element</param>
        /// <param name="count">Number of elements in the spinner</param>
        /// <param name="innerRadius">Radius of the center circle, this gets added to offset each element</param>
        private Transform CreateRenderTransform(int ordinal, Size elementSize, int count, double innerRadius)
        {
            // The three transforms apply in order: shift up, rotate about the origin, shift back.
            // For a 6×10 element and Radius 10, the half size is (3, 5), so the first shift is X
            // −1.5, Y −15 and the last is X +1.5, Y +5.
            TransformGroup tg = new TransformGroup();

            tg.Children.Add(new TranslateTransform()
            {
                // translate to center, offset to the +Y axis
                Y = -(innerRadius + elementSize.Height),
                X = -elementSize.Width / 2
            });

            // With 9 elements each step is 40°, so element 2 sits at 80°. A count of zero never
            // reaches here because the loop does not run.
            tg.Children.Add(new RotateTransform()
            {
                // rotate so that every element is a "twist" apart
                Angle = 360.0 / count * ordinal
            });

            tg.Children.Add(new TranslateTransform()
            {
                // translate back so we're not centered
                Y = elementSize.Height,
                X = elementSize.Width / 2
            });


            return tg;
        }

        /// <summary>
        /// Generates the pulse animation
        /// </summary>
        /// <param name="ordinal">Zero-based element index</param>
        /// <param name="count">Number of elements in the spinner</param>
        /// <param name="cycleDuration">Duration of full animation cyle (the time in which each element pulses)</param>
        private Timeline CreatePulseAnimation(FrameworkElement element, int ordinal, int count, double cycleDuration)
        {
            DoubleAnimationUsingKeyFrames opacityAnimation = new DoubleAnimationUsingKeyFrames();
            // Stagger in seconds; with 2.0 s and 9 elements each element starts
            // about 0.22 s after the previous one.
            double secondsOffset = cycleDuration / count;
            // Element i starts at i times the offset. With the defaults, element 4 starts at about
            // 0.89 s.
            opacityAnimation.BeginTime = TimeSpan.FromSeconds(secondsOffset * ordinal);
            opacityAnimation.RepeatBehavior = RepeatBehavior.Forever;
            
            // Opacity is 0 at the start, peaks at 1 after one offset (about 0.22 s), falls back to
            // 0 at 90% of the cycle (1.8 s) and holds there until 2.0 s. Each repeat keeps the
            // stagger set by BeginTime.
            opacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0)), Value = 0 });
            opacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(secondsOffset)), Value = 1 });
            opacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(cycleDuration * 0.9)), Value = 0 });
            opacityAnimation.KeyFrames.Add(new SplineDoubleKeyFrame() { KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(cycleDuration)), Value = 0 });

            // The target is set by object reference, so the element needs no name registered in a
            // namescope.
            Storyboard.SetTarget(opacityAnimation, element);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(OpacityProperty));

            return opacityAnimation;
        }

    }
}
