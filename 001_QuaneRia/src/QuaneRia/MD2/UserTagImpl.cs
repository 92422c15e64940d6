/*
 * Keeps a process-wide map from wrapper objects to caller-supplied tags, with every access to the
 * dictionary made between monitor.Enter and monitor.Exit on one static MHMonitor.
 */
using System;
using System.Collections.Generic;

namespace QuaneRia.MD2
{
    class UserTagImpl
    {
        private static readonly QuaneRia.Utils.MHMonitor monitor = new QuaneRia.Utils.MHMonitor();
        private static readonly Dictionary<Object, Object> tags = new Dictionary<Object, Object>();
        
        internal static void Add(Object key, Object value)
        {
            monitor.Enter();
            try
            {
                // Indexer assignment replaces an existing tag for the same key instead of
                // throwing; a null key throws ArgumentNullException.
                tags[key] = value;
            }
            finally
            {
                monitor.Exit();
            }
        }

        internal static void Remove(Object key)
        {
            monitor.Enter();
            try
            {
                // Removing a key that is absent does nothing.
                tags.Remove(key);
            }
            finally
            {
                monitor.Exit();
            }
        }

        internal static Object Get(Object key)
        {
            monitor.Enter();
            try
            {
                Object value = null;
                tags.TryGetValue(key, out value);
                return value;                
            }
            finally
            {
                monitor.Exit();
            }
        }
    }
}
