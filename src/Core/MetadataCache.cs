/*
 * Caches catalog metadata per server and database as background load tasks, so callers never
 * block: Get returns finished metadata or null and starts loads as needed, while Loaded and Failed
 * report outcomes from the thread-pool thread running the load. Entries are keyed
 * "server|database". Refresh builds a new task and, when good data already exists, swaps it in
 * only once it succeeds; RefreshServer does this for every cached database of one server. The
 * per-server database list lives in a separate task map whose failed entries are dropped so that
 * the next call retries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace RalteRix.Core
{
    /// <summary>
    /// Metadata keyed by connection. The first request for a database starts a load
    /// and returns null; when it finishes, <see cref="Loaded"/> fires. Concurrent
    /// requests for the same database share one load. A failed load is restarted by
    /// the first request made 30 seconds or more after it began.
    /// </summary>
    public sealed class MetadataCache
    {
        /// <summary>
        /// Keys compare case-insensitively, so "SRV|Sales" and "srv|sales" share one entry.
        /// </summary>
        readonly ConcurrentDictionary<string, TaskEntry> _cache = new ConcurrentDictionary<string, TaskEntry>(StringComparer.OrdinalIgnoreCase);
        readonly ConcurrentDictionary<string, Task<List<string>>> _databases = new ConcurrentDictionary<string, Task<List<string>>>(StringComparer.OrdinalIgnoreCase);

        public event Action<string, string> Loaded;   // (server key, database name)
        public event Action<string, Exception> Failed;

        /// <param name="connect">Opens a connection for the given database.</param>
        public DatabaseMetadata Get(string server, string database, Func<string, IDbConnection> connect, TimeSpan maxAge)
        {
            string key = server + "|" + database;
            var entry = _cache.GetOrAdd(key, _ => Start(server, database, connect));

            // Within 30 seconds of a failed start, every call returns null without reloading;
            // after that the faulted entry is replaced by a new load, and this call still returns
            // null.
            if (entry.Task.IsFaulted
                && DateTime.UtcNow - entry.StartedAt > TimeSpan.FromSeconds(30))
            {
                // One retry after a back-off; without it a transient network blip
                // would keep that database unloaded until restart. Only the first caller to see
                // this faulted entry replaces it, so concurrent callers share the one retry.
                lock (entry)
                    if (_cache.TryGetValue(key, out var current) && current == entry)
                        _cache[key] = Start(server, database, connect);
                return null;
            }

            // Covers both a load still running and a failure younger than the back-off.
            if (entry.Task.Status != TaskStatus.RanToCompletion) return null;
            var metadata = entry.Task.Result;
            // A maxAge of zero or less turns off age-based refresh; otherwise stale data is still
            // returned while Refresh reloads in the background.
            if (maxAge > TimeSpan.Zero && DateTime.UtcNow - metadata.LoadedAt > maxAge)
                Refresh(server, database, connect);
            return metadata;
        }

        /// <summary>Databases on <paramref name="server"/>, shared by every file using
        /// it. Null while loading or if the server is unreachable.</summary>
        public IReadOnlyList<string> GetDatabases(string server, Func<string, IDbConnection> connect)
        {
            var task = _databases.GetOrAdd(server, _ => Task.Run(() =>
            {
                // Null = database-less: the list is server-wide.
                using (var conn = connect(null)) return MetadataReader.LoadDatabases(conn);
            }));
            // The failed task is removed and reported by the call that sees it, and that call
            // returns null.
            if (task.IsFaulted)
            {
                // Forget it so the next request asks again.
                _databases.TryRemove(server, out _);
                Failed?.Invoke("databases on " + server, task.Exception?.GetBaseException());
            }
            return task.Status == TaskStatus.RanToCompletion ? task.Result : null;
        }

        public void Refresh(string server, string database, Func<string, IDbConnection> connect)
        {
            // Replace in place rather than remove-and-reload: removal opens a window
            // where callers get null.
            string key = server + "|" + database;
            _cache.TryGetValue(key, out var old);
            var fresh = Start(server, database, connect);
            // With good data present, the old entry keeps serving until the new load completes,
            // and a failed reload leaves it in place; with no entry or an unfinished one, the new
            // task replaces it at once. The swap runs on the thread that completes the load, as
            // Loaded is raised.
            if (old != null && old.Task.Status == TaskStatus.RanToCompletion)
                fresh.Task.ContinueWith(t => { if (t.Status == TaskStatus.RanToCompletion) _cache[key] = fresh; }, TaskContinuationOptions.ExecuteSynchronously);
            else
                _cache[key] = fresh;
        }

        public void RefreshServer(string server, Func<string, IDbConnection> connect)
        {
            _databases.TryRemove(server, out _);
            foreach (string key in _cache.Keys.ToList())
            {
                // Splits at the first '|', the separator Get puts between server and database.
                int at = key.IndexOf('|');
                if (string.Equals(key.Substring(0, at), server, StringComparison.OrdinalIgnoreCase))
                    Refresh(server, key.Substring(at + 1), connect);
            }
        }

        /// <summary>
        /// Loads already running are not cancelled and still raise Loaded or Failed.
        /// </summary>
        public void Clear()
        {
            _cache.Clear();
            _databases.Clear();
        }

        TaskEntry Start(string server, string database, Func<string, IDbConnection> connect)
        {
            var entry = new TaskEntry { StartedAt = DateTime.UtcNow };
            entry.Task = Task.Run(() =>
            {
                try
                {
                    using (var conn = connect(database))
                    {
                        return MetadataReader.Load(conn, database);
                    }
                }
                catch (Exception ex)
                {
                    // Failed is raised and the exception is rethrown so the task faults, which Get
                    // detects through IsFaulted.
                    Failed?.Invoke(server + "/" + database, ex);
                    throw;
                }
            });
            // Raised once the task has completed, so a Loaded handler that calls Get sees the new
            // metadata.
            entry.Task.ContinueWith(t => Loaded?.Invoke(server, database), TaskContinuationOptions.OnlyOnRanToCompletion);
            return entry;
        }

        /// <summary>
        /// StartedAt is the reference point for the retry back-off in Get, measured from when the
        /// load began.
        /// </summary>
        sealed class TaskEntry
        {
            public Task<DatabaseMetadata> Task;
            public DateTime StartedAt;
        }
    }
}
