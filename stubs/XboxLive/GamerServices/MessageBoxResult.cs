// Stand-in helper with no XNA counterpart: the IAsyncResult of a Guide message box.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A message box being shown, and its answer once completed.
    /// </summary>
    internal class MessageBoxResult : IAsyncResult
    {
        private readonly object asyncState;
        private readonly AsyncCallback callback;
        private ManualResetEvent waitHandle;
        private bool isCompleted;

        public readonly int FocusButton;
        public int? Result;

        public MessageBoxResult(int focusButton, AsyncCallback callback, object asyncState)
        {
            FocusButton = focusButton;
            this.callback = callback;
            this.asyncState = asyncState;
        }

        public object AsyncState
        {
            get { return asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (waitHandle == null)
                    waitHandle = new ManualResetEvent(isCompleted);
                return waitHandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
        }

        /// <summary>
        /// Records the answer and invokes the callback.
        /// </summary>
        public void Complete(int? result)
        {
            Result = result;
            isCompleted = true;
            if (waitHandle != null)
                waitHandle.Set();
            if (callback != null)
                callback(this);
        }
    }
}
