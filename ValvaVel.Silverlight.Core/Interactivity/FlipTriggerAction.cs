/*
 * Flips a container element in 3D between a front and a back child, reversing the turn on each
 * trigger. The first Invoke that finds both named children attaches PlaneProjections to the
 * container and both faces. It also builds two storyboards once: sbF turns the container one way
 * while hiding the front and showing the back, and sbB turns it back and swaps the faces again.
 * Later calls skip setup because the container's Projection is no longer null, and start sbF or
 * sbB in turn, as tracked by forward. CreateVisibilityAnimation times each face swap to the
 * edge-on moment of the eased turn.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    public class FlipTriggerAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Name of a descendant of the associated element, found by a depth-first search during
        /// setup, that shows before the first flip.
        /// </summary>
        public static readonly DependencyProperty FrontElementNameProperty =
               DependencyProperty.Register("FrontElementName", typeof(string), typeof(FlipTriggerAction), null);
        
        /// <summary>
        /// Name of the descendant revealed by the first flip and hidden again by the next.
        /// </summary>
        public static readonly DependencyProperty BackElementNameProperty =
               DependencyProperty.Register("BackElementName", typeof(string), typeof(FlipTriggerAction), null);

        /// <summary>
        /// Length of one flip, shared by the rotation and both visibility swaps; it is read only
        /// during setup, so a change after the first flip has no effect.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
               DependencyProperty.Register("Duration", typeof(Duration), typeof(FlipTriggerAction),
               new PropertyMetadata(new Duration(TimeSpan.FromSeconds(1))));

        /// <summary>
        /// Picks the rotation axis and which way sbF turns; like the element names, it is read only
        /// during setup.
        /// </summary>
        public static readonly DependencyProperty FlipDirectionProperty =
               DependencyProperty.Register("FlipDirection", typeof(FlipDirection), typeof(FlipTriggerAction),
               new PropertyMetadata(FlipDirection.LeftToRight));
        
        public static readonly DependencyProperty WithFadeProperty =
               DependencyProperty.Register("WithFade", typeof(bool), typeof(FlipTriggerAction),
               new PropertyMetadata(false));

        public string FrontElementName
        {
            get { return (string)GetValue(FrontElementNameProperty); }
            set { SetValue(FrontElementNameProperty, value); }
        }

        public string BackElementName
        {
            get { return (string)GetValue(BackElementNameProperty); }
            set { SetValue(BackElementNameProperty, value); }
        }

        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public FlipDirection FlipDirection
        {
            get { return (FlipDirection)GetValue(FlipDirectionProperty); }
            set { SetValue(FlipDirectionProperty, value); }
        }

        public bool WithFade
        {
            get { return (bool)GetValue(WithFadeProperty); }
            set { SetValue(WithFadeProperty, value); }
        }

        /// <summary>
        /// True when the next Invoke should play sbF; it is flipped after each Begin so the two
        /// storyboards alternate.
        /// </summary>
        private bool forward = true;
        /// <summary>
        /// Filled once during setup and then replayed on every later flip.
        /// </summary>
        private readonly Storyboard sbF = new Storyboard();
        private readonly Storyboard sbB = new Storyboard();

        protected override void Invoke(object parameter)
        {
            // Setup runs only while the container has no projection, and that projection is
            // assigned below. If either face is missing, the method returns before any projection
            // is set, so the next Invoke tries the search again.
            if (AssociatedObject.Projection == null)
            {
                FrameworkElement root = AssociatedObject;
                if (root == null)
                    return;

                UIElement frontElement = FindChildByName(root, FrontElementName);
                UIElement backElement = FindChildByName(root, BackElementName);

                if (frontElement == null || backElement == null)
                    return;

                var frontProjection = new PlaneProjection {CenterOfRotationY = 0.51};
                frontElement.Projection = frontProjection;
                frontElement.RenderTransformOrigin = new Point(0.5, 0.5);

                // The back face starts turned 180 degrees (about X for a vertical flip, below) so it
                // reads the right way round once the container has turned 180.
                var backProjection = new PlaneProjection {CenterOfRotationY = 0.51, RotationY = 180};

                backElement.Projection = backProjection;
                backElement.RenderTransformOrigin = new Point(0.5, 0.5);

                var flipProjection = new PlaneProjection {CenterOfRotationY = 0.51};

                AssociatedObject.RenderTransformOrigin = new Point(0.5, 0.5);
                AssociatedObject.Projection = flipProjection;

                // These starting values match LeftToRight and stay in force for any FlipDirection
                // value the switch does not list.
                double endRot = 0, startRot = 180;
                string property = "RotationY";


                switch (FlipDirection)
                {
                    case FlipDirection.LeftToRight:
                        startRot = 180;
                        endRot = 0;
                        break;
                    case FlipDirection.RightToLeft:
                        startRot = 0;
                        endRot = 180;
                        break;
                    case FlipDirection.TopToBottom:
                        startRot = 180;
                        endRot = 0;
                        property = "RotationX";
                        break;
                    case FlipDirection.BottomToTop:
                        startRot = 0;
                        endRot = 180;
                        property = "RotationX";
                        break;
                }

                // The back face is turned about the container's axis.
                if (property == "RotationX")
                {
                    backProjection.RotationY = 0;
                    backProjection.RotationX = 180;
                }

                // sbF animates from endRot to startRot and sbB does the reverse. With LeftToRight,
                // sbF turns the container from 0 to 180 degrees about Y and sbB turns it from 180
                // back to 0. RightToLeft gives sbF 180 to 0 and sbB 0 to 180.
                sbF.Children.Add(CreateDoubleAnimation(flipProjection, property, endRot, startRot, Duration));
                sbB.Children.Add(CreateDoubleAnimation(flipProjection, property, startRot, endRot, Duration));

                // A false argument hides the face at the swap time and a true one reveals it, so
                // sbF trades the front for the back and sbB trades them back.
                sbF.Children.Add(CreateVisibilityAnimation(frontElement, Duration, false));
                sbB.Children.Add(CreateVisibilityAnimation(frontElement, Duration, true));

                sbF.Children.Add(CreateVisibilityAnimation(backElement, Duration, true));
                sbB.Children.Add(CreateVisibilityAnimation(backElement, Duration, false));
            }

            // The first successful call plays sbF. Each call after that plays the other
            // storyboard, even if the previous one is still running.
            if (forward)
            {
                sbF.Begin();
                forward = false;
            }
            else
            {
                sbB.Begin();
                forward = true;
            }
        }

        /// <summary>
        /// Searches the visual tree under parent depth-first in pre-order and returns the first
        /// FrameworkElement whose Name equals name, or null when none matches. parent itself is
        /// never tested.
        /// </summary>
        private FrameworkElement FindChildByName(FrameworkElement parent, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if (child != null && child.Name == name)
                    return child;
                var newchild = FindChildByName(child, name);
                if (newchild != null)
                    return newchild;
            }
            return null;
        }

        /// <summary>
        /// Builds a from/to animation of one projection property with a cubic ease-out, so most of
        /// the turn happens early. The swap time computed in CreateVisibilityAnimation relies on
        /// this easing.
        /// </summary>
        private static DoubleAnimation CreateDoubleAnimation(DependencyObject element, string property, double from,
                                                             double to, Duration duration)
        {
            var animation = new DoubleAnimation
                                {
                                    To = to,
                                    From = from,
                                    Duration = duration,
                                    EasingFunction = new CubicEase {EasingMode = EasingMode.EaseOut},
                                };

            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            Storyboard.SetTarget(animation, element);

            return animation;
        }

        private static ObjectAnimationUsingKeyFrames CreateVisibilityAnimation(DependencyObject element,
                                                                               Duration duration, bool visible)
        {
            // Two discrete key frames drive the face. At time zero it is set to the opposite of
            // its target state, and at the swap time it is set to the target state. Because each
            // run starts from a fixed state, a face ends the same way whatever it showed before.
            var animation = new ObjectAnimationUsingKeyFrames {BeginTime = new TimeSpan(0)};
            animation.KeyFrames.Add(new DiscreteObjectKeyFrame
                                        {
                                            KeyTime = new TimeSpan(0),
                                            Value = visible ? Visibility.Collapsed : Visibility.Visible,
                                        });
            // Swap time is where the cubic ease-out has covered half of the 180 degrees, the
            // edge-on point: 1-(1-t)^3 = 0.5 gives t = 1 - 0.5^(1/3) ≈ 0.206 of the duration. For
            // 1 s that is about 0.206 s. Duration.TimeSpan throws when Duration is Automatic or
            // Forever, so Duration must hold a time span (1 s unless set).
            var swapTime = TimeSpan.FromSeconds((Math.Pow(0.5, 1.0/3.0) - 1)*-duration.TimeSpan.TotalSeconds);

            animation.KeyFrames.Add(new DiscreteObjectKeyFrame
                                        {
                                            KeyTime = swapTime,
                                            Value = visible ? Visibility.Visible : Visibility.Collapsed
                                        });
            // The target is the face element's own Visibility, not its projection, so hiding it
            // removes it from layout until it is shown again.
            Storyboard.SetTargetProperty(animation, new PropertyPath("Visibility"));
            Storyboard.SetTarget(animation, element);
            return animation;
        }
    }
}
