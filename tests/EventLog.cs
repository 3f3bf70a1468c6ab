/*
 * Collects every FSEventArgs a connector raises into one list, locking it on each add and read
 * because events arrive from more than one thread; queries work on copies or single values taken
 * under that lock.
 */
using System.Collections.Generic;
using System.Linq;
using PrilaVex;

namespace SimLayer.Tests
{
    /// <summary>The events a connector raised, from its timer and message threads alike.</summary>
    public class EventLog
    {
        readonly List<FSEventArgs> raised = new List<FSEventArgs>();

        public void Listen(IBaseSimConnectWrapper connector) => connector.RaiseFSEvent += (s, e) => { lock (raised) raised.Add(e); };

        /// <summary>
        /// Returns a copy, so callers can filter it while events keep arriving.
        /// </summary>
        public List<FSEventType> Types() { lock (raised) return raised.Select(e => e.Event).ToList(); }

        public int Count(FSEventType type) => Types().Count(t => t == type);

        public object LastValue(FSEventType type) { lock (raised) return raised.Last(e => e.Event == type).Value; }
    }
}
