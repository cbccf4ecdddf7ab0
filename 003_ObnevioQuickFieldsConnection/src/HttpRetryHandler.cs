/*
 * Wraps an HttpClientHandler so that each request gets at most two attempts. If the first attempt
 * throws or returns 404, the ":8093" segment is removed from the request URI and the same request
 * is sent again. A success on that second attempt sets a static flag shared by every instance, and
 * from then on later requests lose the segment before their first send. Test mode skips the port
 * removal, the 404 check and the retry.
 */
namespace Obnevio.QuickFields.Connection
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    internal class HttpRetryHandler : DelegatingHandler
    {
        private bool isTest;
        private static bool IgnorePort { get; set; }

        public HttpRetryHandler(HttpClientHandler innerHandler, bool isTest) : base(innerHandler)
        {
            this.isTest = isTest;
        }

        public bool UseDefaultCredentials
        {
            get
            {
                // Returns true when the inner handler is not an HttpClientHandler, because there
                // is no setting to read.
                return !(base.InnerHandler is HttpClientHandler) || ((HttpClientHandler)base.InnerHandler).UseDefaultCredentials;
            }
        }

        public ICredentials Credentials
        {
            get
            {
                if (base.InnerHandler is HttpClientHandler)
                {
                    return ((HttpClientHandler)base.InnerHandler).Credentials;
                }
                return null;
            }
        }

        public void SetUseProxy(bool useProxy)
        {
            if (base.InnerHandler is HttpClientHandler)
            {
                ((HttpClientHandler)base.InnerHandler).UseProxy = useProxy;
            }
        }


        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Exception exception = null;
            if (IgnorePort && !isTest)
            {
                RemovePort(request);
            }

            int currentTry = 1;
            while (currentTry <= 2)
            {
                try
                {
                    HttpConnector.WriteLog("Retry Before SendAsync");
                    // The same request object is sent on both attempts, so the second send uses
                    // the URI that RemovePort rewrote.
                    HttpResponseMessage response = await base.SendAsync(request, cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false); ;
                    HttpConnector.WriteLog("Retry After SendAsync");
                    CheckResponse(response);
                    HttpConnector.WriteLog("CheckResponse");
                    // A second attempt only happens after a port removal, so its success switches
                    // all later requests to port-less URIs up front.
                    if (currentTry == 2 && !IgnorePort)
                    {
                        IgnorePort = true;   
                    }

                    return response;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    // Because IsFailedConnectionError always returns true, this stops only in test
                    // mode or when the URI has no ":8093" to strip.
                    if (isTest || (!IsFailedConnectionError(ex) && !(ex is RetryException) || !RemovePort(request)))
                    {
                        break;
                    }
                }

                currentTry++;
            }

            // A 404 that could not be retried goes back to the caller as an ordinary response,
            // while any other failure is rethrown.
            if (exception is RetryException)
            {
                return (exception as RetryException).Response;
            }
            throw exception;
        }

        private bool RemovePort(HttpRequestMessage request)
        {
            string uri = request.RequestUri.AbsoluteUri;
            if (uri.Contains(":8093"))
            {
                uri = uri.Replace(":8093", string.Empty);
                request.RequestUri = new Uri(uri);
                return true;
            }
            return false;
        }

        private void CheckResponse(HttpResponseMessage responseMessage)
        {
            if (!isTest && !responseMessage.IsSuccessStatusCode && responseMessage.StatusCode == HttpStatusCode.NotFound)
            {
                throw new RetryException(responseMessage);
            }
        }

      
        private bool IsFailedConnectionError(Exception exception)
        {
            return true;
        }

        /// <summary>
        /// Carries the 404 response out of the try block so it can be returned after the loop.
        /// </summary>
        private class RetryException : Exception
        {
            public HttpResponseMessage Response { get; private set; }

            public RetryException(HttpResponseMessage message)
            {
                Response = message;
            }
        }

    }
}
