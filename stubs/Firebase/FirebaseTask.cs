// Stand-in for the tasks that the Firebase SDK returns. The work is done at once; a continuation
// hung on with ContinueWith runs on the engine's frame loop thread, in order, at the next frame.
using System;
using UnityEngine;

namespace Firebase
{
    public class FirebaseTask<T>
    {
        public T Result { get; }
        public AggregateException Exception { get; }
        public bool IsFaulted => Exception != null;
        public bool IsCanceled => false;
        public bool IsCompleted => true;

        internal FirebaseTask(T result, Exception error = null)
        {
            Result = result;
            if (error != null) Exception = new AggregateException(error);
        }

        public void ContinueWith(Action<FirebaseTask<T>> continuation) => Engine.Post(() => continuation(this));
    }
}
