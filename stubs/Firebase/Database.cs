// Stand-in for the Firebase Realtime Database (Firebase.Database): a small working replacement that
// keeps one JSON-like tree in memory. Child paths, GetValueAsync snapshots, multi-path
// UpdateChildrenAsync, and OrderByValue with StartAt, EndAt, LimitToFirst and LimitToLast. Its
// starting data can be loaded from a JSON file; each write is printed ("firebase: set PATH VALUE").
// A test can take it offline, and every read then fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Firebase.Database
{
    /// <summary>
    /// Keeps the database as one in-memory tree of string-keyed maps, with leaves such as longs,
    /// doubles, strings and booleans. Queries carry only a path and their settings. A read copies
    /// the subtree, a write normalizes its value and stores it in place, and no server is involved.
    /// </summary>
    public class FirebaseDatabase
    {
        static FirebaseDatabase instance;
        internal Dictionary<string, object> root = new Dictionary<string, object>();
        /// <summary>Set by a test's own call: every read then fails, as it does with no connection.</summary>
        public bool offline;
        public static FirebaseDatabase DefaultInstance => instance ?? (instance = new FirebaseDatabase());
        public DatabaseReference RootReference => new DatabaseReference(this, new string[0]);

        /// <summary>Replaces the tree with the data of a JSON file.</summary>
        public void Load(string jsonFile)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(jsonFile));
            root = (Dictionary<string, object>)FromJson(doc.RootElement) ?? new Dictionary<string, object>();
        }

        internal static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
                case JsonValueKind.Array:
                    var list = e.EnumerateArray().ToList();
                    return Enumerable.Range(0, list.Count).ToDictionary(i => i.ToString(), i => FromJson(list[i]));
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>Numbers are stored as long or double; maps are copied; empty maps are removed.</summary>
        internal static object Normalize(object value)
        {
            switch (value)
            {
                case int i: return (long)i;
                case float f: return (double)f;
                case System.Collections.IDictionary map:
                    var copy = new Dictionary<string, object>();
                    foreach (System.Collections.DictionaryEntry p in map)
                    {
                        var v = Normalize(p.Value);
                        if (v != null) copy[p.Key.ToString()] = v;
                    }
                    return copy.Count == 0 ? null : copy;
                default: return value;
            }
        }

        internal object Get(string[] path)
        {
            object node = root;
            foreach (var key in path)
            {
                if (!(node is Dictionary<string, object> map) || !map.TryGetValue(key, out node)) return null;
            }
            return node;
        }

        internal void Set(string[] path, object value)
        {
            value = Normalize(value);
            if (path.Length == 0) { root = value as Dictionary<string, object> ?? new Dictionary<string, object>(); return; }
            var node = root;
            foreach (var key in path.Take(path.Length - 1))
            {
                if (!(node.TryGetValue(key, out var next) && next is Dictionary<string, object> child))
                    node[key] = child = new Dictionary<string, object>();
                node = child;
            }
            if (value == null) node.Remove(path.Last()); else node[path.Last()] = value;
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase db;
        internal readonly string[] path;
        bool byValue;
        double? start, end;
        int? first, last;

        internal Query(FirebaseDatabase db, string[] path) { this.db = db; this.path = path; }

        Query With(Action<Query> change)
        {
            var q = new Query(db, path) { byValue = byValue, start = start, end = end, first = first, last = last };
            change(q);
            return q;
        }

        public Query OrderByValue() => With(q => q.byValue = true);
        public Query StartAt(double value) => With(q => q.start = value);
        public Query EndAt(double value) => With(q => q.end = value);
        public Query LimitToFirst(int limit) => With(q => q.first = limit);
        public Query LimitToLast(int limit) => With(q => q.last = limit);

        public FirebaseTask<DataSnapshot> GetValueAsync()
        {
            if (db.offline) return new FirebaseTask<DataSnapshot>(null, new Exception("Client is offline"));
            var value = DataSnapshot.Copy(db.Get(path));
            var key = path.Length == 0 ? null : path.Last();
            if (!byValue || !(value is Dictionary<string, object> map)) return new FirebaseTask<DataSnapshot>(new DataSnapshot(key, value));
            // Only longs and doubles are ranked by value, and every other value sorts after all
            // numbers, tied by key. Firebase puts false and true before numbers, and strings and
            // then objects after them.
            IEnumerable<KeyValuePair<string, object>> rows = map.OrderBy(p => p.Value is long || p.Value is double ? Convert.ToDouble(p.Value) : double.MaxValue).ThenBy(p => p.Key, StringComparer.Ordinal);
            // A bound drops every non-number child, since Number gives null and the comparison
            // fails; in Firebase, StartAt on a number keeps the strings and objects that sort
            // after it.
            if (start != null) rows = rows.Where(p => Number(p.Value) >= start);
            if (end != null) rows = rows.Where(p => Number(p.Value) <= end);
            if (first != null) rows = rows.Take(first.Value);
            if (last != null) rows = rows.Skip(Math.Max(0, rows.Count() - last.Value));
            return new FirebaseTask<DataSnapshot>(new DataSnapshot(key, rows.ToList()));
        }

        static double? Number(object v) => v is long || v is double ? Convert.ToDouble(v) : (double?)null;
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase db, string[] path) : base(db, path) { }
        public string Key => path.Length == 0 ? null : path.Last();

        public DatabaseReference Child(string childPath) =>
            new DatabaseReference(db, path.Concat(childPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());

        /// <summary>Each key is a path below this reference; every value is written at once.</summary>
        public FirebaseTask<object> UpdateChildrenAsync(IDictionary<string, object> update)
        {
            foreach (var pair in update)
            {
                var target = Child(pair.Key).path;
                Console.WriteLine("firebase: set " + string.Join("/", target) + " " + (pair.Value as string ?? JsonSerializer.Serialize(pair.Value)));
                db.Set(target, pair.Value);
            }
            return new FirebaseTask<object>(null);
        }
    }

    public class DataSnapshot
    {
        readonly List<KeyValuePair<string, object>> ordered;
        public string Key { get; }
        public object Value { get; }

        internal DataSnapshot(string key, object value) { Key = key; Value = value; }
        internal DataSnapshot(string key, List<KeyValuePair<string, object>> rows)
        {
            Key = key;
            ordered = rows;
            Value = rows.Count == 0 ? null : rows.ToDictionary(p => p.Key, p => p.Value);
        }

        internal static object Copy(object value) => value is Dictionary<string, object> map ? map.ToDictionary(p => p.Key, p => Copy(p.Value)) : value;

        public long ChildrenCount => Children.LongCount();

        /// <summary>
        /// Without a value query, children come in ordinal key order, so "10" precedes "2";
        /// Firebase lists integer keys first, in numeric order.
        /// </summary>
        public IEnumerable<DataSnapshot> Children =>
            (ordered ?? (Value as Dictionary<string, object>)?.OrderBy(p => p.Key, StringComparer.Ordinal).ToList() ?? new List<KeyValuePair<string, object>>())
            .Select(p => new DataSnapshot(p.Key, p.Value));

        public DataSnapshot Child(string childPath)
        {
            object node = Value;
            foreach (var key in childPath.Split('/'))
                node = node is Dictionary<string, object> map && map.TryGetValue(key, out var next) ? next : null;
            return new DataSnapshot(childPath.Split('/').Last(), node);
        }
    }
}
