// Stand-in for the networking SDK's client library: the connection to a room (Realtime, Room).
// TCP to the room server named by the ROOM_SERVER setting (host:port, default 127.0.0.1:7777);
// a background thread only reads messages into a queue, all the work happens on the main thread:
// Update applies incoming messages, LateUpdate sends each changed model's deltas.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Normal.Realtime.Serialization;
using UnityEngine;

namespace Normal.Realtime {
    /// <summary>Room-wide model passed to Connect; nothing uses one here (the game passes null).</summary>
    public interface IModel { }

    public class Room {
        public enum ConnectionState { Disconnected, Connecting, Connected }

        public ConnectionState connectionState { get; internal set; } = ConnectionState.Disconnected;
        public bool connecting => connectionState == ConnectionState.Connecting;
        public bool connected => connectionState == ConnectionState.Connected;
        public bool disconnected => connectionState == ConnectionState.Disconnected;
        public int clientID { get; internal set; } = -1;
    }

    public class Realtime : MonoBehaviour {
        // Message types and flags, the same numbers as in the room server.
        private const byte Join = 1, Update_ = 2, Instantiate_ = 3, Destroy_ = 4, Own = 5;
        private const byte Welcome = 101, Updated = 102, Instantiated = 103, Destroyed = 104, Owner = 105;
        private const byte FlagEcho = 1, FlagScene = 2;

        public delegate void RealtimeEvent(Realtime realtime);
        public event RealtimeEvent didConnectToRoom;

        private static readonly List<Realtime> _instances = new List<Realtime>();
        private readonly Room _room = new Room();
        private readonly StreamEventDispatcher _dispatcher = new StreamEventDispatcher();
        private readonly Dictionary<string, RealtimeView> _views = new Dictionary<string, RealtimeView>();
        private TcpClient _tcp;
        private NetworkStream _stream;
        private ConcurrentQueue<byte[]> _inbox;
        private uint _updateID;
        private int _joinSerial, _viewCounter;

        public bool connected => _room.connected;
        public int clientID => _room.clientID;

        private StreamContext ReadContext => new StreamContext(false, false, false, 0, _dispatcher);

        /// <summary>
        /// Unlike the real client, which connects asynchronously with the app key from the
        /// project's settings and returns at once, this stub opens a TCP connection to the
        /// ROOM_SERVER address itself and then blocks the calling thread for up to five seconds,
        /// until the reader thread has received a first message or seen the connection close.
        /// </summary>
        public void Connect(string roomName, IModel roomModel) {
            if (_tcp != null) Disconnect();
            string setting = Environment.GetEnvironmentVariable("ROOM_SERVER");
            if (string.IsNullOrEmpty(setting)) setting = "127.0.0.1:7777";
            _room.connectionState = Room.ConnectionState.Connecting;
            try {
                int colon = setting.LastIndexOf(':');
                _tcp = new TcpClient { NoDelay = true };
                _tcp.Connect(setting.Substring(0, colon), int.Parse(setting.Substring(colon + 1)));
                _stream = _tcp.GetStream();
                Send(w => { w.Write(Join); w.Write(roomName ?? ""); });
            } catch (Exception e) {
                Debug.LogError($"Realtime: cannot reach the room server at {setting}: {e.Message}");
                Disconnect();
                return;
            }
            if (!_instances.Contains(this)) _instances.Add(this);
            var inbox = _inbox = new ConcurrentQueue<byte[]>();
            var stream = _stream;
            var first = new ManualResetEventSlim();
            new Thread(() => {
                try {
                    for (byte[] msg; (msg = ReadMessage(stream)) != null; first.Set()) inbox.Enqueue(msg);
                } catch (Exception) { }
                inbox.Enqueue(new byte[0]); // connection closed
                first.Set();
            }) { IsBackground = true, Name = "Realtime reader" }.Start();
            // The welcome is awaited here (loopback, quick) and applied in the next Update.
            first.Wait(5000);
        }

        public void Disconnect() {
            _tcp?.Close();
            _tcp = null; _stream = null; _inbox = null;
            foreach (var view in _views.Values.ToList()) {
                if (view == null) continue;
                foreach (var s in view.synced) s.Unbind();
                view.realtime = null; view.key = null;
                if (!view.isSceneView) UnityEngine.Object.Destroy(view.gameObject);
            }
            _views.Clear();
            _instances.Remove(this);
            _room.clientID = -1;
            _room.connectionState = Room.ConnectionState.Disconnected;
        }

        private void OnDestroy() => Disconnect();

        private void Update() {
            while (_inbox != null && _inbox.TryDequeue(out byte[] msg)) {
                if (msg.Length == 0) {
                    Debug.LogError("Realtime: the connection to the room server was lost");
                    Disconnect();
                    return;
                }
                // Local changes go out first, so a Read only ever meets in-flight local changes.
                SendDeltas();
                try { Handle(new BinaryReader(new MemoryStream(msg))); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void LateUpdate() => SendDeltas();

        private void Handle(BinaryReader r) {
            switch (r.ReadByte()) {
                case Welcome: {
                    _room.clientID = r.ReadInt32();
                    _joinSerial = r.ReadInt32();
                    var views = new List<ViewData>();
                    for (int n = r.ReadInt32(); n > 0; n--) views.Add(ViewData.Read(r));
                    BindSceneViews(views.Where(v => v.prefab == "").ToDictionary(v => v.key));
                    _room.connectionState = Room.ConnectionState.Connected;
                    try { didConnectToRoom?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
                    foreach (var v in views) if (v.prefab != "" && connected) Build(v);
                    break;
                }
                case Updated: {
                    string key = r.ReadString(); int comp = r.ReadInt32(); bool echo = r.ReadBoolean();
                    uint updateID = r.ReadUInt32(); byte[] data = r.ReadBytes(r.ReadInt32());
                    if (_views.TryGetValue(key, out var view) && comp < view.synced.Count)
                        view.synced[comp].boundModel?.Deserialize(data, ReadContext);
                    if (echo) _dispatcher.Fire(updateID);
                    break;
                }
                case Instantiated: Build(ViewData.Read(r)); break;
                case Destroyed: {
                    if (_views.TryGetValue(r.ReadString(), out var view)) {
                        Forget(view);
                        UnityEngine.Object.Destroy(view.gameObject);
                    }
                    break;
                }
                case Owner: {
                    string key = r.ReadString(); int slot = r.ReadInt32(); int owner = r.ReadInt32();
                    if (!_views.TryGetValue(key, out var view)) break;
                    SetOwner(view, slot, owner);
                    foreach (var t in view.synced.OfType<RealtimeTransform>())
                        if (!t.isOwnedLocallyInHierarchy) t.ForgetReceivedPose(); // wait for the new owner's pose
                    break;
                }
            }
        }

        /// <summary>
        /// Scene views (present now, active or not, not yet registered) are identified by their place in the
        /// hierarchy: names with the sibling index (for roots: the index among same-named roots).
        /// </summary>
        private void BindSceneViews(Dictionary<string, ViewData> roomViews) {
            var roots = new Dictionary<string, List<Transform>>();
            foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>(true)) {
                if (go.transform.parent != null) continue;
                if (!roots.TryGetValue(go.name, out var list)) roots[go.name] = list = new List<Transform>();
                list.Add(go.transform);
            }
            foreach (var view in UnityEngine.Object.FindObjectsOfType<RealtimeView>(true)) {
                if (view.key != null) continue;
                string path = "";
                for (Transform t = view.transform; t != null; t = t.parent) {
                    int index = 0;
                    if (t.parent == null) index = roots.TryGetValue(t.gameObject.name, out var list) ? list.IndexOf(t) : 0;
                    else foreach (Transform sibling in t.parent) { if (sibling == t) break; index++; }
                    path = "/" + t.gameObject.name + "#" + index + path;
                }
                roomViews.TryGetValue(path, out var data);
                Register(view, path, true, data);
            }
        }

        private void Build(ViewData data) {
            var template = Resources.Load<GameObject>(data.prefab);
            if (template == null) { Debug.LogError($"Realtime: no prefab named '{data.prefab}'"); return; }
            var pose = data.pose;
            var go = UnityEngine.Object.Instantiate(template, new Vector3(pose[0], pose[1], pose[2]), new Quaternion(pose[3], pose[4], pose[5], pose[6])) as GameObject;
            var view = go.GetComponent<RealtimeView>();
            if (view == null) { Debug.LogError($"Realtime: prefab '{data.prefab}' has no RealtimeView"); return; }
            view.preventOwnershipTakeover = data.prevent;
            view.destroyWhenOwnerOrLastClientLeaves = data.destroyWhenOwnerLeaves;
            Register(view, data.key, false, data);
        }

        /// <summary>Binds every synced component of the view to a new model holding the room's data (or fresh).</summary>
        private void Register(RealtimeView view, string key, bool isScene, ViewData data) {
            view.realtime = this; view.key = key; view.isSceneView = isScene;
            view.synced = view.FindSynced();
            _views[key] = view;
            if (data != null) {
                view.ownerIDSelf = data.owner;
                foreach (var kv in data.slotOwners) SetOwner(view, kv.Key, kv.Value);
            }
            var fresh = new List<int>();
            for (int i = 0; i < view.synced.Count; i++) {
                if (view.synced[i] is RealtimeTransform t) { t.view = view; t.slot = i; }
                byte[] roomData = null;
                data?.comps.TryGetValue(i, out roomData);
                if (roomData == null) fresh.Add(i);
                try { view.synced[i].Bind(roomData, ReadContext); } catch (Exception e) { Debug.LogException(e); }
            }
            // A scene view the room held no data for: send its full model so the room holds it.
            if (isScene)
                foreach (int i in fresh) {
                    byte[] full = FullModel(view.synced[i]);
                    if (full != null) SendUpdate(view, i, 0, 0, full);
                }
        }

        internal void Forget(RealtimeView view) {
            if (view.key != null && _views.TryGetValue(view.key, out var known) && known == view) _views.Remove(view.key);
            foreach (var s in view.synced ?? new List<ISyncedComponent>()) s.Unbind();
            view.realtime = null;
        }

        private static void SetOwner(RealtimeView view, int slot, int owner) {
            if (slot < 0) view.ownerIDSelf = owner;
            else if (slot < view.synced.Count && view.synced[slot] is RealtimeTransform t) t.ownerIDSelf = owner;
        }

        /// <summary>Applied at once when local knowledge allows it; the server decides and broadcasts.</summary>
        internal void RequestOwnership(RealtimeView view, int slot) {
            if (!connected || view.key == null) return;
            int self = slot < 0 ? view.ownerIDSelf : (view.synced[slot] as RealtimeTransform)?.ownerIDSelf ?? -1;
            if (self == clientID) return;
            int effective = self >= 0 ? self : view.ownerIDSelf;
            if (effective >= 0 && effective != clientID && view.preventOwnershipTakeover) return;
            SetOwner(view, slot, clientID);
            Send(w => { w.Write(Own); w.Write(view.key); w.Write(view.isSceneView ? FlagScene : (byte)0); w.Write(slot); w.Write(view.preventOwnershipTakeover); });
        }

        private byte[] FullModel(ISyncedComponent s) {
            try { return s.boundModel?.Serialize(new StreamContext(true, false, false, 0, _dispatcher)); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        /// <summary>Every bound model marked dirty sends its reliable delta (echoed) and its unreliable delta.</summary>
        private void SendDeltas() {
            if (!connected) return;
            foreach (var view in _views.Values.ToList()) {
                if (view == null || view.key == null) continue;
                for (int i = 0; i < view.synced.Count; i++) {
                    if (view.synced[i] is RealtimeTransform t && t.isOwnedLocallyInHierarchy) t.CapturePose();
                    var model = view.synced[i].boundModel;
                    if (model == null) continue;
                    try {
                        if (model.reliableDirty) {
                            uint updateID = ++_updateID;
                            byte[] delta = model.Serialize(new StreamContext(false, true, false, updateID, _dispatcher));
                            model.reliableDirty = false;
                            if (delta != null) SendUpdate(view, i, FlagEcho, updateID, delta);
                        }
                        if (model.unreliableDirty) {
                            byte[] delta = model.Serialize(new StreamContext(false, false, true, 0, _dispatcher));
                            model.unreliableDirty = false;
                            if (delta != null) SendUpdate(view, i, 0, 0, delta);
                        }
                    } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        private void SendUpdate(RealtimeView view, int comp, byte flags, uint updateID, byte[] data) {
            if (view.isSceneView) flags |= FlagScene;
            Send(w => { w.Write(Update_); w.Write(view.key); w.Write(flags); w.Write(comp); w.Write(updateID); w.Write(data.Length); w.Write(data); });
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, bool ownedByClient,
                                             bool preventOwnershipTakeover, bool destroyWhenOwnerOrLastClientLeaves, Realtime useInstance) {
            var realtime = useInstance != null ? useInstance : _instances.FirstOrDefault(r => r.connected);
            if (realtime == null || !realtime.connected) { Debug.LogError($"Realtime.Instantiate('{prefabName}'): not connected to a room"); return null; }
            var template = Resources.Load<GameObject>(prefabName);
            if (template == null) { Debug.LogError($"Realtime.Instantiate: no prefab named '{prefabName}'"); return null; }
            var go = UnityEngine.Object.Instantiate(template, position, rotation) as GameObject;
            var view = go.GetComponent<RealtimeView>();
            if (view == null) { Debug.LogError($"Realtime.Instantiate: prefab '{prefabName}' has no RealtimeView"); return go; }
            var data = new ViewData {
                key = $"{realtime.clientID}.{realtime._joinSerial}.{++realtime._viewCounter}", prefab = prefabName,
                pose = new[] { position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w },
                prevent = preventOwnershipTakeover, destroyWhenOwnerLeaves = destroyWhenOwnerOrLastClientLeaves,
                owner = ownedByClient ? realtime.clientID : -1,
            };
            view.preventOwnershipTakeover = preventOwnershipTakeover;
            view.destroyWhenOwnerOrLastClientLeaves = destroyWhenOwnerOrLastClientLeaves;
            view.ownerIDSelf = data.owner;
            realtime.Register(view, data.key, false, null);
            for (int i = 0; i < view.synced.Count; i++) data.comps[i] = realtime.FullModel(view.synced[i]) ?? new byte[0];
            realtime.Send(w => { w.Write(Instantiate_); data.Write(w); });
            return go;
        }

        /// <summary>Removes the object here and in every client of the room.</summary>
        public static void Destroy(GameObject gameObject) {
            if (gameObject == null) return;
            var view = gameObject.GetComponent<RealtimeView>();
            var realtime = view != null ? view.realtime : null;
            if (realtime != null && view.key != null) {
                realtime.Send(w => { w.Write(Destroy_); w.Write(view.key); });
                realtime.Forget(view);
            }
            UnityEngine.Object.Destroy(gameObject);
        }

        private void Send(Action<BinaryWriter> build) {
            if (_stream == null) return;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0);
            build(w);
            w.Flush();
            byte[] bytes = ms.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(bytes, 0, 4), bytes.Length - 4);
            try { _stream.Write(bytes, 0, bytes.Length); } catch (Exception) { _tcp?.Close(); } // the reader reports the loss
        }

        private static byte[] ReadMessage(Stream s) {
            byte[] header = ReadExactly(s, 4);
            return header == null ? null : ReadExactly(s, BitConverter.ToInt32(header, 0)) ?? throw new EndOfStreamException();
        }

        private static byte[] ReadExactly(Stream s, int count) {
            var buffer = new byte[count];
            for (int got = 0, n; got < count; got += n)
                if ((n = s.Read(buffer, got, count - got)) == 0) return null;
            return buffer;
        }

        /// <summary>A view as the room holds it (same encoding as in the room server).</summary>
        private class ViewData {
            public string key, prefab = "";
            public float[] pose = new float[7];
            public bool prevent, destroyWhenOwnerLeaves;
            public int owner = -1;
            public Dictionary<int, int> slotOwners = new Dictionary<int, int>();
            public Dictionary<int, byte[]> comps = new Dictionary<int, byte[]>();

            public static ViewData Read(BinaryReader r) {
                var v = new ViewData { key = r.ReadString(), prefab = r.ReadString() };
                for (int i = 0; i < 7; i++) v.pose[i] = r.ReadSingle();
                v.prevent = r.ReadBoolean(); v.destroyWhenOwnerLeaves = r.ReadBoolean(); v.owner = r.ReadInt32();
                for (int n = r.ReadInt32(); n > 0; n--) v.slotOwners[r.ReadInt32()] = r.ReadInt32();
                for (int n = r.ReadInt32(); n > 0; n--) { int comp = r.ReadInt32(); v.comps[comp] = r.ReadBytes(r.ReadInt32()); }
                return v;
            }

            public void Write(BinaryWriter w) {
                w.Write(key); w.Write(prefab);
                foreach (float f in pose) w.Write(f);
                w.Write(prevent); w.Write(destroyWhenOwnerLeaves); w.Write(owner);
                w.Write(slotOwners.Count);
                foreach (var kv in slotOwners) { w.Write(kv.Key); w.Write(kv.Value); }
                w.Write(comps.Count);
                foreach (var kv in comps) { w.Write(kv.Key); w.Write(kv.Value.Length); w.Write(kv.Value); }
            }
        }
    }
}
