// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T>: the members the mod calls, not the real library.

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    // A load that is already done: its result is ready.
    public partial struct AsyncOperationHandle<T>
    {
        public T Result { get; }

        public AsyncOperationHandle(T result)
        {
            Result = result;
        }

        public T WaitForCompletion() => Result;
    }
}
