/*
 * Adds a request timeout to WebClient: each request it creates gets Timeout, in milliseconds, 5000
 * unless another value is passed in.
 */
namespace CalnoVia.Utility
{
    using System;
    using System.Net;

    public class WebClientWithTimeout : System.Net.WebClient
    {
        private const int kDefaultTimeout = 5000;

        public WebClientWithTimeout() : this(kDefaultTimeout)
        {
        }

        public WebClientWithTimeout(int timeout)
        {
            Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // Applied as each request is created, so a changed Timeout affects requests made after
            // the change.
            request.Timeout = Timeout;
            return request;
        }

        public int Timeout { [System.Diagnostics.DebuggerStepThrough] get; set; }
    }
}
