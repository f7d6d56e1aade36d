/*
 * A queued job that GETs one URL with the worker's HttpClient and reports the outcome through
 * Completed.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime;
using System.Threading.Tasks;
using WorkerThread;

namespace QuadaTra.MainClass
{
    class GetSender : HttpClientExecuteEvent
    {
        public IPAddress IP { get; set; }
        public string URL;
        public GetSender(string URL)
        {
            this.URL = URL;
        }

        /// <summary>
        /// Completed fires exactly once. It carries true and the body only on a success status;
        /// errors and timeouts are swallowed and reported as false.
        /// </summary>
        public async Task<bool> send()
        {
            bool ret = false;

            try {
                HttpResponseMessage response = await Data.GetAsync(URL);

                if (response.IsSuccessStatusCode)
                {
                    ResponseData = response.Content.ReadAsStringAsync().Result;
                    ret = true;
                    
                }else
                    Console.WriteLine("Send fail");
 
            }
            catch (Exception)
            {
            }
            OnCompleted(EventArgs.Empty, ret, ResponseData);
            return ret;
        }
        /// <summary>
        /// Returns false without awaiting send, so the worker moves on while the request is still
        /// in flight.
        /// </summary>
        public override bool Execute()
        {
            this.send();
            

            return false;
        }
    }
}
