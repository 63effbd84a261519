using System;
using System.ComponentModel;
using System.Reflection;

namespace ValvaVel.Silverlight.Core.WebServices
{
    /// <summary>
    /// Service Operation
    /// </summary>
    /// <typeparam name="TRequest">Type of Request to service</typeparam>
    /// <typeparam name="TResponse">Expected Response</typeparam>
    public class ServiceOperation<TRequest, TResponse> : IDisposable
        where TRequest : new()
        where TResponse : AsyncCompletedEventArgs
    {
        private object service;
        private AutoStopTimer timer;
        private Action<object, TResponse> completed;
        private Func<TRequest> request;

        private Action<Action<TRequest>, TRequest> requestAction;

        /// <summary>
        /// Create a Service Operation
        /// </summary>
        /// <param name="service">Service Object</param>
        /// <param name="repeatInterval">Interval at which to repeat</param>
        /// <param name="request">Action to request the Request (For a poller)</param>
        /// <param name="completed">Perform on Completed</param>
        public ServiceOperation(object service, double repeatInterval, Func<TRequest> request, Action<object, TResponse> completed)
            : this(null, service, repeatInterval, request, completed)
        {
        }

    	/// <summary>
    	/// repeatInterval is in seconds and 0 turns polling off; requestAction, when given, wraps
    	/// every request and is handed the function that actually sends it.
    	/// </summary>
    	public ServiceOperation(Action<Action<TRequest>, TRequest> requestAction, object service, double repeatInterval, Func<TRequest> request, Action<object, TResponse> completed)
    	{
    		PollingInterval = TimeSpan.FromSeconds(repeatInterval);
    		this.request = request;
    		this.service = service;
    		this.completed = completed;
    		this.requestAction = requestAction;

            // Follows the generated client's naming: FooCompletedEventArgs is matched with the
            // event FooCompleted, and the event must exist or this throws.
            this.service.GetType().GetEvent(typeof(TResponse).Name.Replace("CompletedEventArgs", "Completed")).AddEventHandler(service, new EventHandler<TResponse>(CompletionHandler));

            // if a polling interval is set, we are polling services
            if (timer != null)
            {
                Poll();
                timer.Start();
            }
        }

        public TimeSpan PollingInterval
        {
            get { return timer != null ? timer.Interval : TimeSpan.Zero; }
            // Setting zero stops and drops the timer; any other value creates it or changes its
            // interval.
            set
            {
                // polling interval of zero stops polling
                if (value == TimeSpan.Zero)
                {
                    if (timer != null)
                    {
                        timer.Stop();
                        timer = null;
                    }
                }
                else
                {
                    if (timer == null)
                    {
                        timer = new AutoStopTimer { Interval = value };
                        timer.Tick += timer_Tick;
                    }
                    else
                    {
                        timer.Interval = value;
                    }

                }
                    
                
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            Poll();
        }

        private void CompletionHandler(object sender, TResponse e)
        {
            if (completed != null)
            {
                completed(sender, e);
            }

            // The timer is restarted only after a reply arrives, so a slow call never overlaps
            // with the next poll.
            if (timer != null)
            {
                timer.Start();
            }
        }

        public void Poll()
        {
            // With no request factory, a default TRequest is sent.
            Poll(request != null ? request() : new TRequest());
        }

        public void Poll(TRequest request)
        {
            if (request != null)
            {
                if (requestAction != null)
                {
                    requestAction(req=>makeRequest(req),request);
                }
                else
                {
                    makeRequest(request);
                }
            }
        }

        public void StopPoll()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        private void makeRequest(TRequest req)
        {
			// call needs to be generic to support multiple services
			service.GetType().GetMethod(typeof(TRequest).Name.Replace("Request","Async"), new System.Type[] { typeof(TRequest) }).Invoke(service, new object[] { req });
        }

        public void Dispose()
        {
			// Remove the EventHandler so if a client service calls it garabge won't be collected.
			// This should really be in the wcf plumbing
			service.GetType().GetEvent(typeof(TResponse).Name.Replace("CompletedEventArgs", "Completed")).RemoveEventHandler(service, new EventHandler<TResponse>(CompletionHandler));
			
			if ( timer != null )
            {
                timer.Stop();
                timer.Tick -= timer_Tick;
                timer = null;
            }
        }
    }
}
