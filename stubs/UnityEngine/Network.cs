// A plain stand-in for the Unity engine's legacy networking (not the engine itself, and no game
// server): the host sets whether this peer is server or client; remote calls and spawns act on
// this peer only and reach no other.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPCAttribute : Attribute { }

    public struct NetworkViewID
    {
        internal int id;
    }

    public static class Network
    {
        public static bool isServer { get; set; }
        public static bool isClient { get; set; }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) => Object.Instantiate(prefab, position, rotation);

        public static void Destroy(GameObject gameObject) => Object.Destroy(gameObject);

        /// <summary>No call is kept for peers that join later, so there is nothing to remove.</summary>
        public static void RemoveRPCs(NetworkViewID viewID) { }
    }

    public class NetworkView : Behaviour
    {
        static int lastId;
        [NonSerialized] readonly NetworkViewID id = new NetworkViewID { id = ++lastId };

        /// <summary>True unless the host says this copy belongs to another peer.</summary>
        public bool isMine { get; set; } = true;
        public NetworkViewID viewID => id;

        /// <summary>Runs the named method here for the modes that include this peer.</summary>
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode != RPCMode.All && mode != RPCMode.AllBuffered && !(mode == RPCMode.Server && Network.isServer))
                return;
            foreach (var b in Scene.behaviours(gameObject))
            {
                var m = Scene.methods(b.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == args.Length);
                if (m != null) Scene.invoke(b, m, args);
            }
        }
    }
}
