/*
 * A unit of work that WorkerManager's worker threads dequeue and run through execute.
 */
namespace com.telbeno.common.utils
{
    public interface IWorkerJob
    {
        void execute();
    }
}
