// Stand-in for the tasks that the Firebase SDK returns. The work is done at once. A continuation
// hung on with ContinueWith runs on a worker thread, as a .NET task's does; one hung on with
// ContinueWithOnMainThread (Firebase.Extensions) runs on the engine's frame loop thread, in order,
// at the next frame.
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

        public void ContinueWith(Action<FirebaseTask<T>> continuation) => System.Threading.Tasks.Task.Run(() => continuation(this));
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        public static void ContinueWithOnMainThread<T>(this FirebaseTask<T> task, Action<FirebaseTask<T>> continuation) =>
            Engine.Post(() => continuation(task));
    }
}
