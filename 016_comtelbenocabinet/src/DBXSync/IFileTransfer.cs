/*
 * Contract for one transfer between a Dropbox path and a local path. It is run by ExecuteAsync,
 * reports progress through a report object and a Progress callback, can be cancelled through its
 * token, and hands its resulting Metadata to a TaskCompletionSource.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DBXSync
{
    public interface IFileTransfer
    {
        string DropboxPath { get; }
        string LocalPath { get; }
        DateTime StartDateTime { get; }
        DateTime EndDateTime { get; }
        TransferProgressReport Progress { get; }
        Progress<TransferProgressReport> ProgressCallback { get; }
        TaskCompletionSource<Metadata> CompletionSource { get; }
        Task<Metadata> ExecuteAsync();
        void Cancel();
        CancellationToken CancellationToken { get; }

        void SetEndDateTime(DateTime dateTime);
    }
}
