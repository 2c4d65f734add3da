// Stand-in for the networking SDK's hosted room server: rooms by name on loopback TCP,
// client IDs (lowest free from 0), relay of model updates (reliable ones echoed to their
// sender), the merged model data kept for later joiners, prefab instances, ownership and leave
// handling. Messages are length-prefixed (4-byte little-endian length, then the payload).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RoomServer {
    public class Server {
        // Client -> server
        internal const byte Join = 1, Update = 2, Instantiate = 3, Destroy = 4, Own = 5;
        // Server -> client
        internal const byte Welcome = 101, Updated = 102, Instantiated = 103, Destroyed = 104, Owner = 105;
        internal const byte FlagEcho = 1, FlagScene = 2;

        private readonly int _requestedPort;
        private TcpListener _listener;
        private readonly object _gate = new object();
        private readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>();
        private readonly List<Conn> _conns = new List<Conn>();

        public Server(int port) { _requestedPort = port; }

        public int Port { get; private set; }

        public void Start() {
            // This stub accepts connections only on the loopback interface, on the port given or,
            // for 0, on a free port the system picks and that Port then reports. The hosted
            // service is reached over the network instead.
            _listener = new TcpListener(IPAddress.Loopback, _requestedPort);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "RoomServer accept" }.Start();
        }

        public void Stop() {
            _listener?.Stop();
            lock (_gate) foreach (var c in _conns.ToList()) c.tcp.Close();
        }

        private void AcceptLoop() {
            try {
                while (true) {
                    var tcp = _listener.AcceptTcpClient();
                    tcp.NoDelay = true;
                    var conn = new Conn { tcp = tcp, stream = tcp.GetStream() };
                    lock (_gate) _conns.Add(conn);
                    new Thread(() => ReadLoop(conn)) { IsBackground = true, Name = "RoomServer client" }.Start();
                }
            } catch (Exception) { /* listener stopped */ }
        }

        private void ReadLoop(Conn conn) {
            try {
                while (true) {
                    byte[] msg = ReadMessage(conn.stream);
                    if (msg == null) break;
                    lock (_gate) Handle(conn, new BinaryReader(new MemoryStream(msg)));
                }
            } catch (Exception e) when (e is IOException || e is ObjectDisposedException) {
            } catch (Exception e) {
                Console.WriteLine("dropping client: " + e);
            } finally {
                lock (_gate) { Leave(conn); _conns.Remove(conn); }
                conn.tcp.Close();
            }
        }

        private void Handle(Conn conn, BinaryReader r) {
            byte type = r.ReadByte();
            if (type == Join) { JoinRoom(conn, r.ReadString()); return; }
            Room room = conn.room;
            if (room == null) throw new InvalidDataException("message before join");
            switch (type) {
                case Update: {
                    string key = r.ReadString(); byte flags = r.ReadByte(); int comp = r.ReadInt32();
                    uint updateID = r.ReadUInt32(); byte[] data = r.ReadBytes(r.ReadInt32());
                    View view = FindView(room, key, (flags & FlagScene) != 0);
                    if (view != null) {
                        Merge(view, comp, data);
                        byte[] relay = Msg(w => { w.Write(Updated); w.Write(key); w.Write(comp); w.Write(false); w.Write(updateID); w.Write(data.Length); w.Write(data); });
                        foreach (var other in room.clients.Values) if (other != conn) Send(other, relay);
                    }
                    if ((flags & FlagEcho) != 0)
                        Send(conn, Msg(w => { w.Write(Updated); w.Write(key); w.Write(comp); w.Write(true); w.Write(updateID); w.Write(data.Length); w.Write(data); }));
                    break;
                }
                case Instantiate: {
                    View view = ReadView(r);
                    view.seq = ++room.viewSeq;
                    room.views[view.key] = view;
                    byte[] relay = Msg(w => { w.Write(Instantiated); WriteView(w, view); });
                    foreach (var other in room.clients.Values) if (other != conn) Send(other, relay);
                    break;
                }
                case Destroy: {
                    string key = r.ReadString();
                    if (room.views.Remove(key)) {
                        byte[] relay = Msg(w => { w.Write(Destroyed); w.Write(key); });
                        foreach (var other in room.clients.Values) if (other != conn) Send(other, relay);
                    }
                    break;
                }
                case Own: {
                    string key = r.ReadString(); byte flags = r.ReadByte(); int slot = r.ReadInt32(); bool prevent = r.ReadBoolean();
                    View view = FindView(room, key, (flags & FlagScene) != 0);
                    if (view == null) break;
                    int self = slot < 0 ? view.owner : view.slotOwners.GetValueOrDefault(slot, -1);
                    int effective = self >= 0 ? self : view.owner;
                    if (effective >= 0 && effective != conn.id && (prevent || view.prevent)) {
                        Send(conn, OwnerMsg(key, slot, self)); // refused: the requester reverts
                    } else {
                        SetOwner(view, slot, conn.id);
                        byte[] msg = OwnerMsg(key, slot, conn.id);
                        foreach (var c in room.clients.Values) Send(c, msg);
                    }
                    break;
                }
                default: throw new InvalidDataException("unknown message " + type);
            }
        }

        /// <summary>
        /// Joining here takes only a room name and checks nothing else, whereas the hosted service
        /// is reached with an app key.
        /// </summary>
        private void JoinRoom(Conn conn, string roomName) {
            if (conn.room != null) throw new InvalidDataException("joined twice");
            if (!_rooms.TryGetValue(roomName, out Room room)) _rooms[roomName] = room = new Room { name = roomName };
            int id = 0;
            while (room.clients.ContainsKey(id)) id++;
            conn.id = id; conn.room = room;
            room.clients[id] = conn;
            int serial = ++room.joinSerial;
            Send(conn, Msg(w => {
                w.Write(Welcome); w.Write(id); w.Write(serial);
                var views = room.views.Values.OrderBy(v => v.seq).ToList();
                w.Write(views.Count);
                foreach (var v in views) WriteView(w, v);
            }));
            Console.WriteLine($"join room '{roomName}' client {id}");
        }

        private void Leave(Conn conn) {
            Room room = conn.room;
            if (room == null) return;
            conn.room = null;
            room.clients.Remove(conn.id);
            Console.WriteLine($"leave room '{room.name}' client {conn.id}");
            if (room.clients.Count == 0) { _rooms.Remove(room.name); return; }
            foreach (var view in room.views.Values.ToList()) {
                if (view.prefab != null && view.destroyWhenOwnerLeaves && view.owner == conn.id) {
                    room.views.Remove(view.key);
                    byte[] msg = Msg(w => { w.Write(Destroyed); w.Write(view.key); });
                    foreach (var c in room.clients.Values) Send(c, msg);
                    continue;
                }
                // Whatever the leaver owned is owned by nobody now.
                foreach (int slot in new[] { -1 }.Concat(view.slotOwners.Keys.ToList())) {
                    if ((slot < 0 ? view.owner : view.slotOwners[slot]) != conn.id) continue;
                    SetOwner(view, slot, -1);
                    byte[] msg = OwnerMsg(view.key, slot, -1);
                    foreach (var c in room.clients.Values) Send(c, msg);
                }
            }
        }

        private static View FindView(Room room, string key, bool scene) {
            if (room.views.TryGetValue(key, out View view)) return view;
            if (!scene) return null; // a prefab instance that is gone
            view = new View { key = key, seq = ++room.viewSeq };
            room.views[key] = view;
            return view;
        }

        private static void SetOwner(View view, int slot, int owner) {
            if (slot < 0) view.owner = owner; else view.slotOwners[slot] = owner;
        }

        private static byte[] OwnerMsg(string key, int slot, int owner) =>
            Msg(w => { w.Write(Owner); w.Write(key); w.Write(slot); w.Write(owner); });

        /// <summary>Keeps the last value per property ID, so a joiner gets the state, not the history.</summary>
        private static void Merge(View view, int comp, byte[] data) {
            if (!view.comps.TryGetValue(comp, out var props)) view.comps[comp] = props = new SortedDictionary<uint, byte[]>();
            int pos = 0;
            while (pos < data.Length) {
                int start = pos;
                uint key = Varint(data, ref pos);
                switch (key & 7) {
                    case 0: Varint(data, ref pos); break;
                    case 1: pos += 4; break;
                    case 2: { int n = (int)Varint(data, ref pos); pos += n; break; }
                    case 3: { int n = (int)Varint(data, ref pos); pos += n == 0 ? 0 : n - 1; break; }
                    default: throw new InvalidDataException("unknown wire type");
                }
                if (pos > data.Length) throw new InvalidDataException("truncated property");
                props[key >> 3] = data.Skip(start).Take(pos - start).ToArray();
            }
        }

        private static uint Varint(byte[] data, ref int pos) {
            uint value = 0;
            for (int shift = 0; shift < 35 && pos < data.Length; shift += 7) {
                byte b = data[pos++];
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
            }
            throw new InvalidDataException("bad varint");
        }

        // View encoding (same on the client): key, prefab ("" for a scene view), pose (7 floats),
        // prevent, destroyWhenOwnerLeaves, owner, slot owners, component data.
        private static void WriteView(BinaryWriter w, View v) {
            w.Write(v.key); w.Write(v.prefab ?? "");
            foreach (float f in v.pose) w.Write(f);
            w.Write(v.prevent); w.Write(v.destroyWhenOwnerLeaves); w.Write(v.owner);
            w.Write(v.slotOwners.Count);
            foreach (var kv in v.slotOwners) { w.Write(kv.Key); w.Write(kv.Value); }
            w.Write(v.comps.Count);
            foreach (var kv in v.comps) {
                byte[] data = kv.Value.Values.SelectMany(b => b).ToArray();
                w.Write(kv.Key); w.Write(data.Length); w.Write(data);
            }
        }

        private static View ReadView(BinaryReader r) {
            var v = new View { key = r.ReadString(), prefab = r.ReadString() };
            if (v.prefab == "") v.prefab = null;
            for (int i = 0; i < 7; i++) v.pose[i] = r.ReadSingle();
            v.prevent = r.ReadBoolean(); v.destroyWhenOwnerLeaves = r.ReadBoolean(); v.owner = r.ReadInt32();
            for (int n = r.ReadInt32(); n > 0; n--) v.slotOwners[r.ReadInt32()] = r.ReadInt32();
            for (int n = r.ReadInt32(); n > 0; n--) { int comp = r.ReadInt32(); Merge(v, comp, r.ReadBytes(r.ReadInt32())); }
            return v;
        }

        private static byte[] Msg(Action<BinaryWriter> build) {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0);
            build(w);
            w.Flush();
            byte[] bytes = ms.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(bytes, 0, 4), bytes.Length - 4);
            return bytes;
        }

        private static void Send(Conn conn, byte[] framed) {
            try { conn.stream.Write(framed, 0, framed.Length); } catch (Exception) { conn.tcp.Close(); }
        }

        private static byte[] ReadMessage(Stream s) {
            byte[] header = ReadExactly(s, 4);
            if (header == null) return null;
            int length = BitConverter.ToInt32(header, 0);
            if (length < 0 || length > 64 << 20) throw new InvalidDataException("bad length");
            return ReadExactly(s, length) ?? throw new EndOfStreamException();
        }

        private static byte[] ReadExactly(Stream s, int count) {
            var buffer = new byte[count];
            for (int got = 0; got < count;) {
                int n = s.Read(buffer, got, count - got);
                if (n == 0) return null;
                got += n;
            }
            return buffer;
        }

        private class Conn { public TcpClient tcp; public NetworkStream stream; public Room room; public int id = -1; }

        private class Room {
            public string name; public int joinSerial, viewSeq;
            public readonly SortedDictionary<int, Conn> clients = new SortedDictionary<int, Conn>();
            public readonly Dictionary<string, View> views = new Dictionary<string, View>();
        }

        private class View {
            public string key, prefab; public int seq, owner = -1;
            public float[] pose = new float[7];
            public bool prevent, destroyWhenOwnerLeaves;
            public readonly SortedDictionary<int, int> slotOwners = new SortedDictionary<int, int>();
            public readonly SortedDictionary<int, SortedDictionary<uint, byte[]>> comps = new SortedDictionary<int, SortedDictionary<uint, byte[]>>();
        }
    }
}
