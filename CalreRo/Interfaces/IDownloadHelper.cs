/*
 * Contract for starting an asynchronous download from a URL, with the outcome also reported
 * through the completion and failure events.
 */
using System;
using System.Threading.Tasks;

namespace CalreRo.Interfaces
{
    public interface IDownloadHelper
    {
        Task CreateDownloadTaskAsync(string url);

        event Action DownloadCompleted;

        event Action<Exception> DownloadFailed;
    }
}
