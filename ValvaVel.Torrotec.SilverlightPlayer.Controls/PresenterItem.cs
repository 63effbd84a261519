/*
 * Wraps one Presenter for display, deriving FullName, BioLinkUri and HasBioUri when the presenter
 * is assigned and reporting each change through PropertyChanged. IsActive is set by
 * InfoPanelPresenterList to mark the selected presenter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using ValvaVel.Torrotec.SilverlightPlayer.Core;

namespace ValvaVel.Torrotec.SilverlightPlayer.Controls
{
    public class PresenterItem : INotifyPropertyChanged

    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private Presenter presenter;
        private bool isActive;

        public Presenter Presenter
        {
            get { return presenter; }
            set
            {
                // The value must not be null, since BioUrl is read at once; a BioUrl that is null
                // or not an absolute URI gives HasBioUri false and BioLinkUri null.
                presenter = value;

                Uri bioLinkUri;
                HasBioUri = Uri.TryCreate(presenter.BioUrl, UriKind.Absolute, out bioLinkUri);
                BioLinkUri = bioLinkUri;
                FullName = FormatPresenterName(presenter);

                // Raised only after every derived value is set, so a listener reacting to any one
                // of them reads a consistent item.
                OnPropertyChanged("Presenter");
                OnPropertyChanged("FullName");
                OnPropertyChanged("BioLinkUri");
                OnPropertyChanged("HasBioUri");
            }
        }

        public string FullName
        {
            get; private set;
        }

        public Uri BioLinkUri
        {
            get; private set;
        }

        public bool HasBioUri
        {
            get; private set;
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
               // IsActive is raised even when the value is unchanged.
               isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Uses PresenterNameConverter with the current UI culture; a result that is not a string
        /// becomes null.
        /// </summary>
        private string FormatPresenterName(Presenter presenter)
        {
            var converter = new PresenterNameConverter();
            return converter.Convert(presenter, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture) as string;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
