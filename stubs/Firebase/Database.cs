// Stand-in for Firebase Realtime Database: a tree kept in memory, no network.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        private static readonly FirebaseDatabase defaultInstance = new FirebaseDatabase();
        internal readonly Dictionary<string, object> root = new Dictionary<string, object>();
        public static FirebaseDatabase DefaultInstance { get { return defaultInstance; } }
        public DatabaseReference GetReference(string path) { return new DatabaseReference(this, path); }
    }

    public sealed class DataSnapshot
    {
        internal DataSnapshot(object value) { Value = value; }

        /// <summary>A leaf value as stored, or a Dictionary&lt;string, object&gt; of the children.</summary>
        public object Value { get; private set; }
        public bool Exists { get { return Value != null; } }
    }

    public class Query
    {
        internal readonly FirebaseDatabase database;
        internal readonly string[] path;

        internal Query(FirebaseDatabase database, string path)
        {
            this.database = database;
            this.path = (path ?? "").Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            lock (database.root)
            {
                object node = database.root;
                foreach (string key in path)
                {
                    Dictionary<string, object> children = node as Dictionary<string, object>;
                    if (children == null || !children.TryGetValue(key, out node))
                    {
                        node = null;
                        break;
                    }
                }
                // The read is served from memory and the task comes back already complete, where
                // the SDK's read waits for the server to answer.
                return Task.FromResult(new DataSnapshot(Copy(node)));
            }
        }

        private static object Copy(object node)
        {
            Dictionary<string, object> children = node as Dictionary<string, object>;
            if (children == null)
            {
                return node;
            }
            Dictionary<string, object> copy = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> child in children)
            {
                object value = Copy(child.Value);
                if (value != null)
                {
                    copy[child.Key] = value;
                }
            }
            return copy.Count == 0 ? null : copy;
        }
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase database, string path) : base(database, path) { }
        public DatabaseReference Child(string pathString) { return new DatabaseReference(database, string.Join("/", path) + "/" + pathString); }

        /// <summary>Replaces whatever was at this location; null removes it.</summary>
        public Task SetValueAsync(object value)
        {
            lock (database.root)
            {
                Dictionary<string, object> node = database.root;
                for (int i = 0; i < path.Length - 1; i++)
                {
                    object next;
                    if (!node.TryGetValue(path[i], out next) || !(next is Dictionary<string, object>))
                    {
                        next = new Dictionary<string, object>();
                        node[path[i]] = next;
                    }
                    node = (Dictionary<string, object>)next;
                }
                if (path.Length == 0)
                {
                    // At the root path any value, not only null, just empties the tree, whereas
                    // the SDK would store the value there.
                    database.root.Clear();
                }
                else if (value == null)
                {
                    node.Remove(path[path.Length - 1]);
                }
                else
                {
                    node[path[path.Length - 1]] = value;
                }
            }
            // The write is done before this returns and the task is already complete, where the
            // SDK's task completes only after the server confirms the write.
            return Task.CompletedTask;
        }

        public Task RemoveValueAsync() { return SetValueAsync(null); }
    }
}
