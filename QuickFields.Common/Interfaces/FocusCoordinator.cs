using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.QuickFields.Interfaces
{
    /// <summary>
    /// Moves the keyboard focus to an element named by a navigation ID (for example
    /// "Document.Field.Amount[0]" or "Document.Rename") once the parts of the UI it lives in are
    /// ready. View models ask for a navigation; views register the elements that can take the focus
    /// and report readiness keys (such as "MetadataPane" or "FieldsLoaded_&lt;document ID&gt;").
    /// Only the latest navigation is kept; it runs as soon as every key it waits for is ready and
    /// its target is registered. Several elements may register one ID (such as
    /// "Document.DefaultField"): they are asked in turn until one takes the focus.
    /// </summary>
    public static class FocusCoordinator
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, List<Func<bool>>> targets = new Dictionary<string, List<Func<bool>>>(StringComparer.Ordinal);
        private static readonly HashSet<string> readyKeys = new HashSet<string>(StringComparer.Ordinal);
        private static string pendingID;
        private static string[] pendingKeys;

        /// <summary>
        /// The navigation waiting for its target or readiness keys, or null.
        /// </summary>
        public static string PendingNavigation
        {
            get
            {
                lock (sync)
                {
                    return pendingID;
                }
            }
        }

        /// <summary>
        /// Raised by NavigateTo with each key it waits for that is not ready, so the view that
        /// reports the key can bring it about (for example select the tab it lives on).
        /// </summary>
        public static event Action<string> KeyRequested;

        public static void NavigateTo(string id, string[] waitFor = null)
        {
            string[] missing;
            lock (sync)
            {
                pendingID = id;
                pendingKeys = waitFor ?? new string[0];
                missing = pendingKeys.Where(key => !readyKeys.Contains(key)).ToArray();
            }
            foreach (string key in missing)
            {
                KeyRequested?.Invoke(key);
            }
            TryNavigate();
        }

        /// <summary>
        /// Registers the element that takes the focus for an ID; the callback returns whether it
        /// took the focus.
        /// </summary>
        public static void RegisterTarget(string id, Func<bool> focus)
        {
            lock (sync)
            {
                if (!targets.TryGetValue(id, out List<Func<bool>> candidates))
                {
                    targets[id] = candidates = new List<Func<bool>>();
                }
                candidates.Add(focus);
            }
            TryNavigate();
        }

        public static void UnregisterTarget(string id, Func<bool> focus)
        {
            lock (sync)
            {
                if (targets.TryGetValue(id, out List<Func<bool>> candidates) && candidates.Remove(focus) && candidates.Count == 0)
                {
                    targets.Remove(id);
                }
            }
        }

        public static void SetReady(string key, bool isReady)
        {
            lock (sync)
            {
                if (isReady)
                {
                    readyKeys.Add(key);
                }
                else
                {
                    readyKeys.Remove(key);
                }
            }
            if (isReady)
            {
                TryNavigate();
            }
        }

        private static void TryNavigate()
        {
            Func<bool>[] candidates;
            string id;
            lock (sync)
            {
                id = pendingID;
                if (id == null || !pendingKeys.All(readyKeys.Contains) || !targets.TryGetValue(id, out List<Func<bool>> registered))
                {
                    return;
                }
                candidates = registered.ToArray();
            }
            if (candidates.Any(focus => focus()))
            {
                lock (sync)
                {
                    if (pendingID == id)
                    {
                        pendingID = null;
                        pendingKeys = null;
                    }
                }
            }
        }
    }
}
