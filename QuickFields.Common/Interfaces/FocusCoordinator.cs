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
    /// its target is registered.
    /// </summary>
    public static class FocusCoordinator
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, Func<bool>> targets = new Dictionary<string, Func<bool>>(StringComparer.Ordinal);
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

        public static void NavigateTo(string id, string[] waitFor = null)
        {
            lock (sync)
            {
                pendingID = id;
                pendingKeys = waitFor ?? new string[0];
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
                targets[id] = focus;
            }
            TryNavigate();
        }

        public static void UnregisterTarget(string id)
        {
            lock (sync)
            {
                targets.Remove(id);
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
            Func<bool> focus;
            string id;
            lock (sync)
            {
                id = pendingID;
                if (id == null || !pendingKeys.All(readyKeys.Contains) || !targets.TryGetValue(id, out focus))
                {
                    return;
                }
            }
            if (focus())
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
