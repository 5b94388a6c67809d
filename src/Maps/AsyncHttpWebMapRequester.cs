/*
 * Fetches map images over HTTP from a URL that a MapProvider builds for a MapRequest, either
 * blocking in RequestImage or in the background through GetMapAsynchronously. The async path keeps
 * the request, the provider and the HttpWebRequest in instance fields, starts BeginGetResponse,
 * and registers a thread-pool wait that runs TimeoutCallback if no response comes within the
 * request's Timeout. onRetrieval reads the image and raises RetrieverDoneEvent; on error or
 * timeout, subscribers instead get a blank bitmap of the requested size plus a message. Both
 * static callbacks take one lock shared by all instances, so their work, including the event
 * handlers, never runs at the same time. A subscriber must be attached before the async call.
 */
using System;
using System.Web;
using System.Net;
using System.Drawing;
using System.IO;
using System.Threading;

namespace MidaDor.Maps
{
    public class AsyncHttpWebMapRequester
    {

        /// <summary>
        /// Request of the current async call, kept so CancelMapRequest and onRetrieval can reach
        /// it; each GetMapAsynchronously call overwrites it.
        /// </summary>
        private System.Net.HttpWebRequest m_httpRequest;
        /// <summary>
        /// The callbacks read the request from here to size the blank error image and to fill
        /// RetrieverDoneArgs.
        /// </summary>
        private MapRequest m_MapRequest;
        private MapProvider m_MapProvider;
        private AsyncCallback m_AsyncCallback;
        /// <summary>
        /// Static, so one lock serializes TimeoutCallback and onRetrieval across every requester
        /// instance, not just within one.
        /// </summary>
        private static Object asyncLock = new object();

       
        /// <summary>
        /// Event data for RetrieverDoneEvent: why retrieval ended, the request and provider it was
        /// for, and the result that carries the image.
        /// </summary>
        public class RetrieverDoneArgs : System.EventArgs
        {
            internal CompletionReason m_CompletionReason;
            private MapRequestResult m_MapRequestResult;
            private MapProvider m_MapProvider;
            private MapRequest m_MapRequest;
            public MapProvider MapProvider { get { return m_MapProvider; } set { m_MapProvider = value; } }

            /// <summary>
            /// Stays empty on success; only the error and timeout paths set it.
            /// </summary>
            private String m_Message = string.Empty;

            public RetrieverDoneArgs(CompletionReason completionReason, MapRequest mapRequest, MapProvider MapProvider, MapRequestResult MapRequestResult)
            {
                this.m_CompletionReason = completionReason;
                this.m_MapRequestResult = MapRequestResult;
                this.m_MapRequest = mapRequest;
                this.m_MapProvider = MapProvider;
            }

            public CompletionReason Reason
            {
                get { return this.m_CompletionReason; }
            }

            public MapRequestResult MapRequestResult
            {
                get { return this.m_MapRequestResult; }
                set { m_MapRequestResult = value; }
            }

            public String Message
            {
                get { return m_Message; }
                set { m_Message = value; }
            }

            public MapRequest MapRequest
            {
                get { return m_MapRequest; }
                set { m_MapRequest = value; }
            }


            /// <summary>
            /// The shown code sets Completed on success and Error on failure; a timeout is also
            /// reported as Error, with a timeout message.
            /// </summary>
            public enum CompletionReason
            {
                Completed,
                TimedOut,
                Error,
                None
            }




        }
        /// <summary>
        /// Async status
        /// </summary>
        public enum AsyncStatus
        {
            Working,
            Canceled,
            Error,
            Done
        }

        /// <summary>
        /// Reads Error until the first async call sets Working, so a fresh requester reports Error.
        /// </summary>
        private AsyncStatus m_Status = AsyncStatus.Error;

        /// <summary>
        /// The requester's async status
        /// </summary>
        public AsyncStatus Status
        {
            get { return this.m_Status; }
            set { m_Status = value; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public AsyncHttpWebMapRequester()
        {

        }

        public delegate void RetrieverDoneEventHandler(object sender, RetrieverDoneArgs ea);

        /// <summary>
        /// GetMapAsynchronously throws if this has no subscribers; handlers run on a thread-pool
        /// thread while asyncLock is held.
        /// </summary>
        public event RetrieverDoneEventHandler RetrieverDoneEvent;


        /// <summary>
        /// Cancels the map request.
        /// </summary>
        public void CancelMapRequest()
        {
            // Does nothing before the first async call. Abort ends the pending BeginGetResponse,
            // so onRetrieval receives a RequestCanceled WebException and returns without raising
            // the event.
            if (this.m_httpRequest != null)
                this.m_httpRequest.Abort();
        }

        /// <summary>
        /// Synchronously retrieves the image.
        /// </summary>
        public Bitmap RequestImage(MapRequest mapRequest, MapProvider MapProvider)
        {
            String strURL = MapProvider.RequestURL(mapRequest);

            // A malformed URL throws here, outside the try, so it is not wrapped in
            // MapProviderException.
            Uri uri = new Uri(strURL);

            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;
            System.IO.Stream result = null;
            Bitmap memImage = null;

            try
            {
                httpRequest = (HttpWebRequest)WebRequest.Create(uri);
                // 30000 ms, so GetResponse gives up after 30 seconds.
                httpRequest.Timeout = 30000;
                // Default credentials are filled in only where none are set, for both the server
                // and any proxy.
                if (httpRequest.Credentials == null)
                {
                    httpRequest.Credentials = CredentialCache.DefaultCredentials;
                }

                if (httpRequest.Proxy != null)
                {
                    if (httpRequest.Proxy.Credentials == null)
                    {
                        httpRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
                    }
                }
                // Retrieves the response for the web request and assigns it to an HttpWebResponse object.
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                // If there is no response, memImage stays null and the method returns null.
                if (httpResponse != null)
                {
                    result = httpResponse.GetResponseStream();
                    // If the stream is not a readable image, Bitmap throws and the error surfaces
                    // as a MapProviderException. The image is copied out of the stream, since a
                    // Bitmap still tied to it can't be drawn once the stream is closed below.
                    memImage = new Bitmap(Image.FromStream(result));
                }
                

            }
            catch (Exception ex)
            {
                // Any failure, including a timeout, an HTTP error status or unreadable image data,
                // becomes a MapProviderException that keeps only the message.
                throw new MapProviderException(ex.Message);
            }
            finally
            {
                // Runs on both success and failure, so the response and its stream are always
                // released.
                if (httpResponse != null)
                    httpResponse.Close();
                if (result != null)
                    result.Close();
            }

            return memImage;
        }

        /// <summary>
        /// Asynchronously gets the map image.
        /// </summary>
        /// <param name="mapRequest">The map to retrieve.</param>
        /// <param name="MapProvider">The provider to retrieve the map from.</param>
        public void GetMapAsynchronously(MapRequest mapRequest, MapProvider MapProvider)
        {


            // Checked before any field changes, so a call without subscribers leaves the current
            // state untouched.
            if (this.RetrieverDoneEvent == null)
                throw new InvalidOperationException("No one has subscribed to get the result.");

            // The callbacks read these fields rather than the arguments, so they see whichever
            // call stored them last.
            m_MapRequest = mapRequest;
            m_MapProvider = MapProvider;

            String strURL = MapProvider.RequestURL(this.m_MapRequest);

            Uri uri = new Uri(strURL);
            m_httpRequest = (HttpWebRequest)WebRequest.Create(uri);
            // Timeout also sets the length of the registered wait below; ReadWriteTimeout limits
            // reads from the response stream.
            m_httpRequest.Timeout = 30000;
            m_httpRequest.ReadWriteTimeout = 30000;
            m_httpRequest.Referer = "http://www.mapvendor.example";
            m_httpRequest.UserAgent = "Mozilla/5.0";
            if (m_httpRequest.Credentials == null)
            {
                m_httpRequest.Credentials = CredentialCache.DefaultCredentials;
            }

            if (m_httpRequest.Proxy != null)
            {
                if (m_httpRequest.Proxy.Credentials == null)
                {
                    m_httpRequest.Proxy.Credentials = CredentialCache.DefaultCredentials;
                }
            }
            // Lets the connection be reused for later requests to the same host.
            m_httpRequest.KeepAlive = true;

            // onRetrieval is static, so the requester itself is passed as the state object and the
            // callback gets it back from AsyncState.
            m_AsyncCallback = new AsyncCallback(onRetrieval);

            // Set before BeginGetResponse, since the callback may run before this method returns.
            this.m_Status = AsyncStatus.Working;

            IAsyncResult asyncResult = m_httpRequest.BeginGetResponse(m_AsyncCallback, this);
            // BeginGetResponse ignores Timeout, so the timeout is kept by a wait on the request.
            ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), this, m_httpRequest.Timeout, true);
        }

        /// <summary>
        /// Runs once when the wait ends; if timedOut is false, the response arrived first and
        /// nothing happens here.
        /// </summary>
        static void TimeoutCallback(Object state, bool timedOut)
        {
            if (timedOut)
            {
                lock (asyncLock)
                {
                    AsyncHttpWebMapRequester thisObject = state as AsyncHttpWebMapRequester;
                    if (thisObject != null)
                    {
                        // Done is set before the handlers run, so a handler that reads Status sees
                        // the request as finished.
                        thisObject.m_Status = AsyncStatus.Done;
                        if (thisObject.RetrieverDoneEvent != null)
                        {
                            MapRequestResult mapRequestResult = new MapRequestResult();
                            // Handlers always get an image: a request of 256 by 256 yields an
                            // empty 256 by 256 bitmap.
                            mapRequestResult.MapImage = new Bitmap(thisObject.m_MapRequest.Width, thisObject.m_MapRequest.Height);
                            RetrieverDoneArgs doneArgs =
                                new RetrieverDoneArgs(RetrieverDoneArgs.CompletionReason.Error, thisObject.m_MapRequest, thisObject.m_MapProvider, mapRequestResult);
                            doneArgs.Message = "Error : Web Map Retrieval Timeout";
                            thisObject.RetrieverDoneEvent(thisObject, doneArgs);

                        }

                        // Aborting after the event makes onRetrieval hit RequestCanceled and
                        // return, so subscribers get only this one timeout event.
                        thisObject.CancelMapRequest();
                    }
                }
            }

        }


        /// <summary>
        /// Completion callback for BeginGetResponse; under asyncLock it raises one event on success
        /// or error and none on cancellation.
        /// </summary>
        private static void onRetrieval(IAsyncResult ar)
        {
            lock (asyncLock)
            {
                AsyncHttpWebMapRequester thisObject = ar.AsyncState as AsyncHttpWebMapRequester;
                MapRequestResult mapRequestResult = new MapRequestResult();

                Bitmap memImage = null;
                System.IO.Stream result = null;
                WebResponse response = null;

                

                try
                {
                    // Failures of the request, HTTP error statuses included, come out of
                    // EndGetResponse as a WebException.
                    response = thisObject.m_httpRequest.EndGetResponse(ar);
                }
                catch (WebException webEx)
                {
                    // Cancellation comes from CancelMapRequest or from the timeout path, which has
                    // already raised its own event, so nothing is reported here.
                    if (webEx.Status == WebExceptionStatus.RequestCanceled)
                    {
                        thisObject.m_Status = AsyncStatus.Canceled;
                        return;
                    }
                    else if (webEx.Status != WebExceptionStatus.Success)
                    {
                        thisObject.m_Status = AsyncStatus.Done;
                        if (thisObject.RetrieverDoneEvent != null)
                        {
                            // Blank image of the requested size, as on the timeout path, with the
                            // WebException message.
                            mapRequestResult.MapImage = new Bitmap(thisObject.m_MapRequest.Width, thisObject.m_MapRequest.Height);
                            RetrieverDoneArgs doneArgs =
                                new RetrieverDoneArgs(RetrieverDoneArgs.CompletionReason.Error, thisObject.m_MapRequest, thisObject.m_MapProvider, mapRequestResult);
                            doneArgs.Message = webEx.Message;
                            thisObject.RetrieverDoneEvent(thisObject, doneArgs);
                        }
                        
                        return;
                    }
                }

                try
                {
                    result = response.GetResponseStream();
                    // The image is copied, since a Bitmap still tied to the stream can't be drawn
                    // once the response is closed below.
                    memImage = new Bitmap(Image.FromStream(result));
                  
                }
                catch (Exception ex)
                {
                    // A failure to read or decode the stream is reported as Error with a blank
                    // image of the requested size.
                    thisObject.m_Status = AsyncStatus.Done;
                    mapRequestResult.MapImage = new Bitmap(thisObject.m_MapRequest.Width, thisObject.m_MapRequest.Height);
                    RetrieverDoneArgs doneArgs =
                        new RetrieverDoneArgs(RetrieverDoneArgs.CompletionReason.Error, thisObject.m_MapRequest, thisObject.m_MapProvider, mapRequestResult);
                    doneArgs.Message = ex.Message;
                    thisObject.RetrieverDoneEvent?.Invoke(thisObject, doneArgs);
                    return;

                }
                finally
                {
                    // The finally runs before the return in the catch as well, so the response is
                    // closed on both paths.
                    response.Close();
                }


                // Success path: the copied image goes out with Completed and an empty message.
                thisObject.m_Status = AsyncStatus.Done;
                mapRequestResult.MapImage = memImage;
                RetrieverDoneArgs args = new RetrieverDoneArgs(RetrieverDoneArgs.CompletionReason.Completed,
                    thisObject.m_MapRequest, thisObject.m_MapProvider, mapRequestResult);

                thisObject.RetrieverDoneEvent?.Invoke(thisObject, args);
            }


            

        }


        /// <summary>
        /// Gives the current status name, e.g. "Working" while a request is pending.
        /// </summary>
        public override string ToString()
        {
            return this.m_Status.ToString();
        }

    }
}
