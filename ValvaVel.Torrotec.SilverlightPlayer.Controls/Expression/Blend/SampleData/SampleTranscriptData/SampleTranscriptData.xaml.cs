using System;
using System.ComponentModel;

namespace Expression.Blend.SampleData.SampleTranscriptData
{
// To significantly reduce the sample data footprint in your production application, you can set
// the DISABLE_SAMPLE_DATA conditional compilation constant and disable sample data at runtime.
#if DISABLE_SAMPLE_DATA
	internal class SampleTranscriptData { }
#else

	public class SampleTranscriptData : INotifyPropertyChanged
	{
        private TranscriptEvents _TranscriptEvents = new TranscriptEvents();

		public SampleTranscriptData()
		{
			try
			{
				Uri resourceUri = new Uri("/ValvaVel.Torrotec.SilverlightPlayer.Controls;component/SampleData/SampleTranscriptData/SampleTranscriptData.xaml", UriKind.Relative);
				if (System.Windows.Application.GetResourceStream(resourceUri) != null)
					System.Windows.Application.LoadComponent(this, resourceUri);
			}
			catch (Exception)
			{
			}
		}
        public TranscriptEvents TranscriptEvents
        {
            get { return this._TranscriptEvents; }
        }     

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(System.String propertyName)
        {
            if (this.PropertyChanged != null)        {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
	public class TranscriptEventsItem : INotifyPropertyChanged
	{
		private double _Time;
		public double Time
		{
            get
            {
                return this._Time;
            }

            set
            {
                if (this._Time != value)
                {
                    this._Time = value;
                    this.OnPropertyChanged("Time");
                }
            }
		}

		public string Text
		{
            get
            {
                return this._Text;
            }

            set
            {
                if (this._Text != value)
                {
                    this._Text = value;
                    this.OnPropertyChanged("Text");
                }
            }
		}
		private string _Text = string.Empty;

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(System.String propertyName)
        {
            if (this.PropertyChanged != null)        {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
	}

	public class TranscriptEvents : System.Collections.ObjectModel.ObservableCollection<TranscriptEventsItem>
	{ 
	}
#endif
}
