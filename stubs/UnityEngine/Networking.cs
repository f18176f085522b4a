// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): GET requests handed on to HttpClient (file:// URLs read from disk).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient _client = new HttpClient();
        volatile bool _done;

        public UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public Result result { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return _done; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }

        /// <summary>Runs the request on a worker and waits for its answer, so the fields are set at once and the operation is done
        /// in the frame after it was sent: in Unity a request is answered within a frame or two, and the host's frames run faster.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            int frame = Time.frameCount;
            op.doneWhen = () => _done && Time.frameCount > frame;
            Task.Run(Send).Wait();
            return op;
        }

        async Task Send()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    downloadHandler.data = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
                    result = Result.Success;
                    return;
                }
                using HttpResponseMessage response = await _client.GetAsync(url);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
                downloadHandler.data ??= Array.Empty<byte>();
            }
            finally { _done = true; }
        }

        public void Dispose() { }
    }
}
