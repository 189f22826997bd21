// Stands in for the JVM's reference table behind Mono.Android's JNI handles: with no JVM here, a
// handle is a number that names a managed peer, a string or an array kept in this table.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    internal static class JniHandles
    {
        static readonly object gate = new object ();
        static readonly Dictionary<long, WeakReference> peers = new Dictionary<long, WeakReference> ();
        static readonly Dictionary<long, object> locals = new Dictionary<long, object> ();
        static long next;

        /// <summary>Gives a peer a handle of its own (the stand-in of its Java object).</summary>
        public static IntPtr NewPeer (object peer)
        {
            lock (gate) {
                long id = ++next;
                peers [id] = new WeakReference (peer);
                if (id % 4096 == 0)
                    DropCollectedPeers ();
                return new IntPtr (id);
            }
        }

        /// <summary>Forgets the handles of peers the garbage collector has taken.</summary>
        static void DropCollectedPeers ()
        {
            var dead = new List<long> ();
            foreach (var pair in peers)
                if (!pair.Value.IsAlive)
                    dead.Add (pair.Key);
            foreach (long id in dead)
                peers.Remove (id);
        }

        /// <summary>Makes a handle that refers to a value until it is deleted.</summary>
        public static IntPtr NewLocal (object value)
        {
            if (value == null)
                return IntPtr.Zero;
            lock (gate) {
                long id = ++next;
                locals [id] = value;
                return new IntPtr (id);
            }
        }

        /// <summary>The value a handle refers to, or null.</summary>
        public static object Get (IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (gate) {
                long id = handle.ToInt64 ();
                if (locals.TryGetValue (id, out var value))
                    return value;
                if (peers.TryGetValue (id, out var weak))
                    return weak.Target;
                return null;
            }
        }

        /// <summary>Drops a handle made by NewLocal; a peer's own handle stays.</summary>
        public static void Delete (IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return;
            lock (gate)
                locals.Remove (handle.ToInt64 ());
        }

        /// <summary>Drops a peer's own handle (when the peer is disposed).</summary>
        public static void DeletePeer (IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return;
            lock (gate)
                peers.Remove (handle.ToInt64 ());
        }
    }
}
