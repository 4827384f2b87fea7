// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T>: the members the mod calls, not the real library.

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    // A load that is already done: its result is ready.
    public partial struct AsyncOperationHandle<T>
    {
        private readonly T result;

        internal AsyncOperationHandle(T result)
        {
            this.result = result;
        }

        public T WaitForCompletion() => result;
    }
}
