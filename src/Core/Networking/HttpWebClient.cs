/*
 * WebClient that runs form POSTs and GETs as tasks bounded by Timeout and decodes the response
 * bytes with the client's Encoding.
 */
using System.Collections.Specialized;
using System.Net;
using System.Threading.Tasks;
using ValroBex.Foundation.Extensions;

namespace ValroBex.Core.Networking
{
    public class HttpWebClient : WebClient
    {
        /// <summary>
        /// int.MaxValue is the default, so requests are bounded only when a caller sets a smaller
        /// value.
        /// </summary>
        public int Timeout { get; set; } = int.MaxValue;

        public async Task<string> PostAsyncTask(string requestURL, NameValueCollection headers)
        {
            // UploadValues sends this collection as the form-encoded request body, not as HTTP
            // headers.
            byte[] bytes = await UploadValuesTaskAsync(requestURL, headers).WithTimeout(Timeout);

            // A null result is read as a timeout: the request is cancelled and
            // TaskCanceledException is thrown.
            if (bytes == null)
            {
                CancelAsync();
                throw new TaskCanceledException("The request timmed out.");
            }

            return Encoding.GetString(bytes);
        }
        
        public async Task<string> GetAsyncTask(string requestURL)
        {
            byte[] bytes = await DownloadDataTaskAsync(requestURL).WithTimeout(Timeout);
            
            if (bytes == null)
            {
                CancelAsync();
                throw new TaskCanceledException("The request timmed out.");
            }
            
            return Encoding.GetString(bytes);
        }
    }
}
