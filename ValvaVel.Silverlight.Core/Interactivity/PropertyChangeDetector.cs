using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Media.Animation;

namespace ValvaVel.Silverlight.Core.Interactivity
{
    /// <summary>
    /// Class for detecting the Dependency Property of a target element will cause an invocation of a PropertyChangedCallback delegate. This is accomplished
    /// by utilizing a unique dpendency property with a binding to the target dependency property which then causes the unique property callback to fire. 
    /// This really should never be used without first clearing the hooks to the related dependency property.
    /// <remarks>
    /// This object HAS to be disposed in order to remove the binding which is keeping it rooted and will cause a leak.
    /// </remarks>
    /// </summary>
    public class PropertyChangeDetector : IDisposable
    {
        // The dependency property being used to detect changes on the element
        private DependencyProperty property;

        // The element being monitored
        private FrameworkElement element;

        // Callback invoked when property changes.
        private Action<object, DependencyPropertyChangedEventArgs> OnPropertyChange;

        /// <summary>
        /// Constructor which will wire up the hook to the target element. 
        /// </summary>
        /// <param name="element">Element to hook onto</param>
        /// <param name="binding">binding to apply on the hook between the element and the detector</param>
        /// <param name="OnPropertyChange">callback for when/if the property changes</param>
        public PropertyChangeDetector( FrameworkElement element, Binding binding, Action<object, DependencyPropertyChangedEventArgs> OnPropertyChange )
        {
            // Both fields are assigned before any hook exists, so an early callback can reach
            // them.
            this.OnPropertyChange = OnPropertyChange;
            this.element = element;
            property = GetDependencyPropertyForDetection();
            // Setting the binding can fire PropertyChanged straight away with the first bound
            // value, so the callback, the element and the mapping must all be in place before this
            // line. With the default Binding, which has no path, the element's DataContext is
            // watched.
            element.SetBinding( property, binding );
        }

        /// <summary>
        /// Constructor which will wire up the hook to the target element using the default binding for the target element. 
        /// </summary>
        /// <param name="element">Element to hook onto</param>
        /// <param name="OnPropertyChange">callback for when/if the property changes</param>
        public PropertyChangeDetector( FrameworkElement element, Action<object, DependencyPropertyChangedEventArgs> OnPropertyChange ) :
            this( element, new Binding(), OnPropertyChange )
        {
        }

        /// <summary>
        /// Allocates a DependencyProperty to use from the unused properties stack. 
        /// </summary>
        /// <returns></returns>
        private DependencyProperty GetDependencyPropertyForDetection()
        {
            DependencyProperty dependencyProperty = null;

            // Grab a currently unused dependency property
            lock ( UnusedProperties )
            {
                // A count of zero means the pool is empty and a new property will be registered.
                int index = UnusedProperties.Count;

                // We have some unused Dependency Properties laying around.
                if ( index > 0 )
                {

                    // Grab the last one in the list since its more performant to
                    // remove lists from the end.
                    dependencyProperty = UnusedProperties[index - 1];

                    // Remove it now that we know its not being used.
                    UnusedProperties.RemoveAt( index - 1 );
                }

            }

            // We don't have any currently unused Dependency Properties, We need
            // to create new one now.
            if ( dependencyProperty == null )
            {
                // Every Register call returns a new property object even though the name repeats,
                // and that object is the key that routes callbacks to exactly one detector.
                dependencyProperty = DependencyProperty.Register( "PropertyChangeDetector", typeof( object ), typeof( FrameworkElement ), new PropertyMetadata( PropertyChanged ) );
            }

            // Map the property to this detector so callbacks can be routed to it.
            ActivePropertyMappings.Add( dependencyProperty, this );     

            return dependencyProperty;
        }

        /// <summary>
        /// Resets the DependencyProperty attached to the visual element to prevent memory leaks. 
        /// The dependency property is pulled off the FE then added to a stack to be re-used later
        /// on by a new PropertyChangeDetector.
        /// </summary>
        private void ReleaseDependencyProperty()
        {
            // Make sure we actually detected something.
            if ( property != null )
            {
                // Remove its mapping.
                ActivePropertyMappings.Remove( property );

                // Save the dependency property so it can be reused by another detector.
                UnusedProperties.Add( property );

                // Clear the binding on the element so memory does not leak.
                if ( element != null )
                {
                    // Removing the binding from the element stops it from feeding a property that
                    // may later be pooled and bound for another detector.
                    element.ClearValue( property );
                }

                // Clearing the field makes a second release a no-op, so the property cannot be
                // pooled twice.
                property = null;
            }
        }

        /// <summary>
        /// Static "ProperyChanged" callback which will route any callbacks to the associated PropertyChangeDetector.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void PropertyChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            PropertyChangeDetector detector;

            // A change that arrives after the property has been released finds no mapping, or
            // finds a null callback after Dispose, and is dropped.
            if ( ActivePropertyMappings.TryGetValue( e.Property, out detector ) && detector.OnPropertyChange != null )
                detector.OnPropertyChange( detector.element, e );
        }

        #region IDisposable Methods
        public void Dispose()
        {
            Dispose( true );
            // The finalizer is no longer needed once managed cleanup has run.
            GC.SuppressFinalize( this );
        }

        private bool disposed;
        protected virtual void Dispose( bool disposing )
        {
            // Repeated calls to Dispose do nothing after the first.
            if ( !disposed )
            {
                if ( disposing )
                {
                    // get rid of managed resources
                    ReleaseDependencyProperty();
                    element = null;
                    OnPropertyChange = null;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Finalizer; managed resources are not released from here.
        /// </summary>
        ~PropertyChangeDetector()
        {
            // Only the disposed flag is set here, because the finalizer path never touches the
            // element, the callback or the static collections.
            Dispose( false );
        }

        #endregion

        // This list contains the collection of all DependencyProperties not currently being used by any one or are available for use.
        private static List<DependencyProperty> UnusedProperties = new List<DependencyProperty>();

        // This is a collection of active DependencyProperies currently being utilzied by detectors for lookups.
        private static Dictionary<DependencyProperty, PropertyChangeDetector> ActivePropertyMappings = new Dictionary<DependencyProperty, PropertyChangeDetector>();
    }
}
