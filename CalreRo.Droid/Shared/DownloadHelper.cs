/*
 * Downloads a document over HTTP on a background task, writes it to local storage and reports the
 * outcome through two events. CreateDownloadTaskAsync hands the work to Task.Run, which checks
 * connectivity and fetches the body with a size- and time-limited HttpClient. It then saves the
 * body and initializes XmlHelper before raising DownloadCompleted. Any failure along that path
 * becomes DownloadFailed, carrying a short message in place of the raw exception. A static flag
 * shared by all instances lets only one download run at a time.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PCLStorage;
using XLabs.Ioc;
using XLabs.Platform.Services;
using CalreRo.Common;
using CalreRo.Interfaces;

namespace CalreRo.Shared
{
    public class DownloadHelper : IDownloadHelper
    {
        /// <summary>
        /// Shared across every instance. It is set before the request and cleared on both the
        /// success and the failure path, so a call arriving mid-download returns silently with
        /// neither event raised.
        /// </summary>
        static bool downloading;

        public DownloadHelper()
        {

        }

        /// <summary>
        /// Both events are raised from the Task.Run worker rather than the caller's thread, so a
        /// handler touching the UI has to switch threads itself.
        /// </summary>
        public event Action DownloadCompleted;
        public event Action<Exception> DownloadFailed;

        public Task CreateDownloadTaskAsync(string url)
        {
  
            return Task.Run(async () =>
            {
                await _CreateDownloadTask(url);
            });
        }

        /// <summary>
        /// Downloads the xml file.
        /// </summary>
        /// <param name="url">URL.</param>
        async Task _CreateDownloadTask(string url)
        {
            // checking internet availability
            var network = Resolver.Resolve<INetwork>(); 
            var netStatus = network.InternetConnectionStatus();
            System.Console.WriteLine("Network Status: {0}", netStatus);

            // An unreachable network is reported before the busy flag is checked, so this failure
            // is raised even while another download is running.
            if(netStatus == NetworkStatus.NotReachable)
            {
                if (DownloadFailed != null)
                {
                    DownloadFailed(new Exception(Constants.NetworkUnreachable));
                }

                return;
            }

            if(downloading)
            {
                return;
            }

            downloading = true;
            
            // A response larger than 1024 * 1024 = 1,048,576 bytes, or one taking over 60 seconds,
            // fails the request and ends up in the catch below.
            using (var httpClient = new HttpClient { MaxResponseContentBufferSize = 1024 * 1024 })
            {
                httpClient.Timeout = new TimeSpan(0, 0, 60);
            
                try
                {
                    string doc = await GetURLContentsAsync(httpClient, url);
                    // An empty document is reported as a failure and the stored one is kept.
                    if (string.IsNullOrEmpty(doc))
                    {
                        throw new Exception("The results file is empty.");
                    }

                    // Saving comes first, so InitializeAsync runs only once the new file is in
                    // storage. If either step or a DownloadCompleted handler throws, the catch
                    // raises DownloadFailed instead.
                    await SaveDocumentAsync(doc);
                    await XmlHelper.Instance.InitializeAsync(true);
                
                    if (!string.IsNullOrEmpty(doc) && DownloadCompleted != null)
                    {
                        DownloadCompleted();
                    }

                    downloading = false;

                } catch(Exception ex)
                {
                    downloading = false;

                    if (DownloadFailed != null)
                    {
                        string msg = ex.Message;

                        if (ex is WebException)
                        {
                            WebException wex = ex as WebException;

                            // RequestCanceled maps to a cancellation message. Every other status,
                            // such as a name-resolution failure, is shown as a connection failure.
                            switch (wex.Status)
                            {
                                case WebExceptionStatus.RequestCanceled:
                                    msg = "Download canceled.";
                                        break;
                                default:
                                    msg = "Unable to connect to remote server.";
                                    break;
                            }
                        } else if (ex is HttpRequestException || ex is TaskCanceledException)
                        {
                            // The client's errors and its timeout read as a connection failure too.
                            msg = "Unable to connect to remote server.";
                        } else
                        {
                            msg = ex.Message;
                        }

                        DownloadFailed(new Exception(msg));
                    }
                }
            }
        }

        async Task<string> GetURLContentsAsync(HttpClient httpClient, string url)
        {
            // The client's timeout and buffer size bound the whole download. The body is decoded
            // by its charset, as UTF-8 when it names none.
            return await httpClient.GetStringAsync(url);
        }
       
        static async Task SaveDocumentAsync(string document)
        {
            IFolder folder = PCLStorage.FileSystem.Current.LocalStorage;
            // ReplaceExisting recreates the folder, discarding anything stored there before. The
            // file's own ReplaceExisting then overwrites any earlier copy of the document.
            IFolder xmlFolder = await folder.CreateFolderAsync(Constants.XML_DOCUMENT_FOLDER,
                                    CreationCollisionOption.ReplaceExisting);

            IFile file = await xmlFolder.CreateFileAsync(Constants.XML_DOCUMENT_LOTTERIES, 
                                CreationCollisionOption.ReplaceExisting);

            await file.WriteAllTextAsync(document);
        }
    }
}
