/*
 * Keeps a list of presenters and tracks which one is active, for display by its template.
 * Assigning Presenters builds a parallel list of PresenterItem wrappers in PresenterItems, drops
 * the previous active item and image, and activates the first presenter. After that, the template
 * switches the active presenter by running the command that OnApplyTemplate puts into the
 * BindingProxy part, which calls SetActivePresenter with a Presenter. SetActivePresenter clears
 * IsActive on the old item and marks the matching one. UpdateCurrentImage then loads that
 * presenter's image into CurrentPresenterImage, resolved against the server root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ValvaVel.Torrotec.SilverlightPlayer.Core;
using ValvaVel.Silverlight.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    /// <summary>
    /// The template must contain a BindingProxy with this name; OnApplyTemplate stores the
    /// activation command in its Value where template bindings can reach it.
    /// </summary>
    [TemplatePart(Name = "PresenterBecameActiveCommandProxy", Type = typeof(BindingProxy))]
    public class InfoPanelPresenterList : Control
    {
        /// <summary>
        /// Assigning a new list replaces the items and picks its first presenter as active;
        /// changing entries inside the same list raises no change and is not picked up.
        /// </summary>
        public static readonly DependencyProperty PresentersProperty =
            DependencyProperty.Register("Presenters", typeof(List<Presenter>), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Set only from inside, when Presenters changes, and always to a new list holding one item
        /// per presenter in the same order.
        /// </summary>
        public static readonly DependencyProperty PresenterItemsProperty =
            DependencyProperty.Register("PresenterItems", typeof(List<PresenterItem>), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// This callback and the others below only route into the instance handler, which acts on
        /// Presenters alone, so changes to these properties trigger no further work.
        /// </summary>
        public static readonly DependencyProperty PresenterIconProperty =
            DependencyProperty.Register("PresenterIcon", typeof(ImageSource), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(OnDependencyPropertyChanged));

        public static readonly DependencyProperty DefaultPresenterImageProperty =
            DependencyProperty.Register("DefaultPresenterImage", typeof(ImageSource), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Set only from inside; null when no presenter is active, when its ImageUrl is empty, or
        /// when the URL could not be built into a Uri.
        /// </summary>
        public static readonly DependencyProperty CurrentPresenterImageProperty =
            DependencyProperty.Register("CurrentPresenterImage", typeof(ImageSource), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(OnDependencyPropertyChanged));

        /// <summary>
        /// Defaults differ from the same-named properties on InfoPanel; each default brush is one
        /// instance shared by all lists that leave it unset.
        /// </summary>
        public static readonly DependencyProperty HyperlinkTextBrushProperty =
            DependencyProperty.Register("HyperlinkTextBrush", typeof(Brush), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Purple)));
        public static readonly DependencyProperty  HyperlinkHoverTextBrushProperty=
            DependencyProperty.Register("HyperlinkHoverTextBrush", typeof(Brush), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Orange)));

        public static readonly DependencyProperty PhotoBorderBrushProperty=
            DependencyProperty.Register("PhotoBorderBrush", typeof(Brush), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(new SolidColorBrush(Colors.Green)));
        public static readonly DependencyProperty  PhotoBackgroundBrushProperty=
            DependencyProperty.Register("PhotoBackgroundBrush", typeof(Brush), typeof(InfoPanelPresenterList),
                                        new PropertyMetadata(new SolidColorBrush(Colors.DarkGray)));

        public static readonly DependencyProperty ScrollViewerStyleProperty =
            DependencyProperty.Register("ScrollViewerStyle", typeof (Style), typeof (InfoPanelPresenterList),
                                        null);

        /// <summary>
        /// Cleared when a new Presenters list is set, since the old item belongs to the old list.
        /// </summary>
        private PresenterItem activePresenterItem;

        public InfoPanelPresenterList()
        {
            DefaultStyleKey = typeof(InfoPanelPresenterList);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must provide this part as a BindingProxy, since Value is set on the
            // result directly.
            var presenterBecameActiveCommandProxy = GetTemplateChild("PresenterBecameActiveCommandProxy") as BindingProxy;

            // Each template application creates a fresh command bound to this instance; the
            // command's Presenter argument picks which item becomes active.
            presenterBecameActiveCommandProxy.Value = new DelegateCommand<Presenter>(SetActivePresenter);
        }

        public List<Presenter> Presenters
        {
            get { return (List<Presenter>) GetValue(PresentersProperty); }
            set { SetValue(PresentersProperty, value); }
        }

        public List<PresenterItem> PresenterItems
        {
            get { return (List<PresenterItem>) GetValue(PresenterItemsProperty); }
            private set { SetValue(PresenterItemsProperty, value); }
        }

        public ImageSource PresenterIcon
        {
            get { return (ImageSource) GetValue(PresenterIconProperty); }
            set { SetValue(PresenterIconProperty, value); }
        }

        public ImageSource DefaultPresenterImage
        {
            get { return (ImageSource) GetValue(DefaultPresenterImageProperty); }
            set { SetValue(DefaultPresenterImageProperty, value); }
        }

        public ImageSource CurrentPresenterImage
        {
            get { return (ImageSource) GetValue(CurrentPresenterImageProperty); }
            private set { SetValue(CurrentPresenterImageProperty, value); }
        }

        public Brush HyperlinkTextBrush
        {
            get { return (Brush) GetValue(HyperlinkTextBrushProperty); }
            set { SetValue(HyperlinkTextBrushProperty, value); }
        }

        public Brush HyperlinkHoverTextBrush
        {
            get { return (Brush)GetValue(HyperlinkHoverTextBrushProperty); }
            set { SetValue(HyperlinkHoverTextBrushProperty, value); }
        }

        public Brush PhotoBorderBrush
        {
            get { return (Brush)GetValue( PhotoBorderBrushProperty); }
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

        /// <summary>
        /// Registered only on this class's properties, so d is the list whose property changed, and
        /// the work moves to the instance method.
        /// </summary>
        private static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenterList = d as InfoPanelPresenterList;
            presenterList.OnDependencyPropertyChanged(e);
        }

        /// <summary>
        /// The PresenterItems and CurrentPresenterImage assignments made below also come through
        /// here and fall past the Presenters check, so the handler does not loop.
        /// </summary>
        private void OnDependencyPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == PresentersProperty)
            {
                // Built fully before being assigned, so PresenterItems changes once per new list;
                // a null Presenters gives an empty list rather than null.
                var presenterItems = new List<PresenterItem>();

                if (Presenters != null)
                {
                    foreach (var presenter in Presenters)
                    {
                        presenterItems.Add(new PresenterItem { Presenter = presenter, IsActive = false });
                    }
                }

                // Must come before SetActivePresenter, which searches PresenterItems for the item
                // wrapping the chosen presenter.
                PresenterItems = presenterItems;

                // The old list's item and image go with it; the first presenter of the new list
                // becomes active.
                activePresenterItem = null;
                CurrentPresenterImage = null;
                if (activePresenterItem == null && Presenters != null && Presenters.Count > 0)
                {
                    // Example: with three presenters, the first item ends with IsActive true, the
                    // other two false, and the first presenter's image loading.
                    SetActivePresenter(Presenters.First());
                }
            }
        }

        /// <summary>
        /// Compares items with == and stops at the first match, so if the same presenter appears
        /// twice the earlier item is the one marked.
        /// </summary>
        private void SetActivePresenter(Presenter presenter)
        {
            // The old item is cleared before the new one is marked, so at most one item shows as
            // active.
            if (activePresenterItem != null)
            {
                activePresenterItem.IsActive = false;
            }

            foreach (var presenterItem in PresenterItems)
            {
                if (presenterItem.Presenter == presenter)
                {
                    activePresenterItem = presenterItem;
                    break;
                }
            }

            if (activePresenterItem != null)
            {
                activePresenterItem.IsActive = true;
                UpdateCurrentImage();
            }
        }

        /// <summary>
        /// Clears the image first, so an empty ImageUrl or a malformed URI leaves no image from the
        /// previous presenter.
        /// </summary>
        private void UpdateCurrentImage()
        {
            CurrentPresenterImage = null;

            if (!string.IsNullOrEmpty(activePresenterItem.Presenter.ImageUrl))
            {
                try
                {
                    // The two-argument Uri constructor resolves a relative ImageUrl against the
                    // server root and takes an absolute one as it is.
                    var image =
                        new System.Windows.Media.Imaging.BitmapImage(new System.Uri(PlayerApplicationHelper.GetServerRoot(),
                                                                                    activePresenterItem.Presenter.
                                                                                        ImageUrl));
                    CurrentPresenterImage = image;
                }
                catch (System.UriFormatException ex)
                {
                    // Only a malformed URI is caught and logged; CurrentPresenterImage then stays
                    // null.
                    PlayerLog.Instance.Append(LogLevel.Error, "Bad Presenter Image Uri", ex);
                }
            }
        }
    }
}
