/*
 * Maps objects to tag values in one static dictionary, with each Add, Remove and Get done between
 * Enter and Exit on a shared OTSMonitor.
 */
using System;
using System.Collections.Generic;

namespace QuaneRia.OTS
{
    class UserTagImpl
    {
        private static readonly OTSMonitor monitor = new OTSMonitor();
        private static readonly Dictionary<Object, Object> tags = new Dictionary<Object, Object>();
        
        internal static void Add(Object key, Object value)
        {
            monitor.Enter();
            try
            {
                tags[key] = value;
            }
            finally
            {
                // Exit sits in finally so the monitor is left even when the dictionary call
                // throws.
                monitor.Exit();
            }
        }

        internal static void Remove(Object key)
        {
            monitor.Enter();
            try
            {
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
                // TryGetValue leaves value null when the key is absent, so a missing tag reads as
                // null.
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
