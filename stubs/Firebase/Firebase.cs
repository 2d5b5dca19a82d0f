// Stand-in for the Firebase Unity SDK (Firebase app, Analytics, Messaging, Extensions): no network; dependencies resolve, analytics logs nothing, no message arrives.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        /// <summary>
        /// Only Available exists here; the SDK's enum also names failure statuses.
        /// </summary>
        Available = 0
    }

    public sealed class FirebaseApp
    {
        private static readonly FirebaseApp defaultInstance = new FirebaseApp();
        public static FirebaseApp DefaultInstance { get { return defaultInstance; } }
        /// <summary>
        /// Always reports Available in an already completed task, without checking anything,
        /// whereas the SDK inspects the device and can report other statuses.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, long parameterValue) { }
        public Parameter(string parameterName, string parameterValue) { }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) { }
        public static void LogEvent(string name, params Parameter[] parameters) { }
        public static void LogEvent(string name, string parameterName, long parameterValue) { }
        public static void LogEvent(string name, string parameterName, string parameterValue) { }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public string From { get; internal set; }
        public string MessageId { get; internal set; }
        public IDictionary<string, string> Data { get; internal set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; internal set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; internal set; }
    }

    /// <summary>No push service is reached, so neither event ever fires.</summary>
    public static class FirebaseMessaging
    {
#pragma warning disable 67
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
#pragma warning restore 67
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>The continuation runs in an Update of the engine's main loop once the task has ended.</summary>
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            UnityMainThreadDispatcher dispatcher = UnityMainThreadDispatcher.Instance();
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => dispatcher.Enqueue(() =>
            {
                try
                {
                    continuation(t);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }));
            return done.Task;
        }
    }
}
