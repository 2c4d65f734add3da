// Stand-in for the networking SDK's client library: the model serialization layer
// (Normal.Realtime.Serialization). Wire format of one property: a key varint
// ((propertyID << 3) | wireType), then the value: 0 varint (uint32, 1-5 bytes), 1 float
// (4 bytes, little endian), 2 bytes (varint length, then the bytes), 3 UTF-8 string (varint
// byteCount + 1, then the bytes; 0 stands for null). A model's data is its properties back to back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Normal.Realtime.Serialization {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RealtimeModelAttribute : Attribute {
        public RealtimeModelAttribute(bool createMetaModel = false) { }
    }

    /// <summary>Marks a model field; the generated code carries the ID and channel, so nothing reads it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RealtimePropertyAttribute : Attribute {
        public RealtimePropertyAttribute(uint propertyID, bool reliable, bool createDidChangeEvent) { }
    }

    public class WriteStream {
        internal const uint Varint = 0, Float = 1, Bytes = 2, String = 3;
        private readonly MemoryStream _buffer;

        public WriteStream(int capacity) { _buffer = new MemoryStream(capacity); }

        internal int length => (int)_buffer.Length;
        internal byte[] ToArray() => _buffer.ToArray();

        internal static int VarintLength(uint value) {
            int n = 1;
            while (value >= 0x80) { value >>= 7; n++; }
            return n;
        }
        private static int KeyLength(uint propertyID, uint wireType) => VarintLength((propertyID << 3) | wireType);

        public static int WriteVarint32Length(uint propertyID, uint value) => KeyLength(propertyID, Varint) + VarintLength(value);
        public static int WriteFloatLength(uint propertyID) => KeyLength(propertyID, Float) + 4;
        public static int WriteBytesLength(uint propertyID, int bytesLength) =>
            KeyLength(propertyID, Bytes) + VarintLength((uint)bytesLength) + bytesLength;
        public static int WriteStringLength(uint propertyID, string value) {
            if (value == null) return KeyLength(propertyID, String) + 1;
            int n = Encoding.UTF8.GetByteCount(value);
            return KeyLength(propertyID, String) + VarintLength((uint)n + 1) + n;
        }

        private void RawVarint(uint value) {
            while (value >= 0x80) { _buffer.WriteByte((byte)(value | 0x80)); value >>= 7; }
            _buffer.WriteByte((byte)value);
        }
        private void Key(uint propertyID, uint wireType) => RawVarint((propertyID << 3) | wireType);

        public void WriteVarint32(uint propertyID, uint value) { Key(propertyID, Varint); RawVarint(value); }

        public void WriteFloat(uint propertyID, float value) {
            Key(propertyID, Float);
            WriteSingle(_buffer, value);
        }

        public void WriteBytes(uint propertyID, byte[] value) {
            value = value ?? new byte[0];
            Key(propertyID, Bytes); RawVarint((uint)value.Length); _buffer.Write(value, 0, value.Length);
        }

        public void WriteString(uint propertyID, string value) {
            Key(propertyID, String);
            if (value == null) { RawVarint(0); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            RawVarint((uint)bytes.Length + 1); _buffer.Write(bytes, 0, bytes.Length);
        }

        public static int Vector3ToBytesLength() => 12;

        public static byte[] Vector3ToBytes(Vector3 value) {
            var s = new MemoryStream(12);
            WriteSingle(s, value.x); WriteSingle(s, value.y); WriteSingle(s, value.z);
            return s.ToArray();
        }

        internal static void WriteSingle(Stream s, float value) {
            uint bits = (uint)BitConverter.SingleToInt32Bits(value);
            for (int i = 0; i < 4; i++) s.WriteByte((byte)(bits >> (8 * i)));
        }
    }

    public class ReadStream {
        private readonly byte[] _data;
        private int _position;
        private readonly int _end;
        private uint _wireType;

        public ReadStream(byte[] data) : this(data, 0, data.Length) { }
        public ReadStream(byte[] data, int offset, int length) { _data = data; _position = offset; _end = offset + length; }

        /// <summary>Reads the next key; false at the end of the model's data.</summary>
        public bool ReadNextPropertyID(out uint propertyID) {
            if (_position >= _end) { propertyID = 0; return false; }
            uint key = RawVarint();
            propertyID = key >> 3;
            _wireType = key & 7;
            return true;
        }

        private byte Next() {
            if (_position >= _end) throw new EndOfStreamException("model data ends inside a property");
            return _data[_position++];
        }

        private uint RawVarint() {
            uint value = 0;
            for (int shift = 0; ; shift += 7) {
                byte b = Next();
                value |= (uint)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return value;
                if (shift >= 28) throw new InvalidDataException("varint longer than 5 bytes");
            }
        }

        private byte[] Take(int count) {
            if (count < 0 || _position + count > _end) throw new EndOfStreamException("model data ends inside a property");
            var bytes = new byte[count];
            Array.Copy(_data, _position, bytes, 0, count);
            _position += count;
            return bytes;
        }

        public uint ReadVarint32() => RawVarint();
        public float ReadFloat() => ReadSingle(Take(4), 0);
        public byte[] ReadBytes() => Take((int)RawVarint());

        public string ReadString() {
            uint n = RawVarint();
            return n == 0 ? null : Encoding.UTF8.GetString(Take((int)n - 1));
        }

        /// <summary>Skips the value of the property whose key was read last, by its wire type.</summary>
        public void SkipProperty() {
            switch (_wireType) {
                case WriteStream.Varint: RawVarint(); break;
                case WriteStream.Float: Take(4); break;
                case WriteStream.Bytes: ReadBytes(); break;
                case WriteStream.String: ReadString(); break;
                default: throw new InvalidDataException("unknown wire type " + _wireType);
            }
        }

        public static Vector3 Vector3FromBytes(byte[] bytes, int offset = 0) =>
            new Vector3(ReadSingle(bytes, offset), ReadSingle(bytes, offset + 4), ReadSingle(bytes, offset + 8));

        internal static float ReadSingle(byte[] bytes, int offset) {
            uint bits = 0;
            for (int i = 0; i < 4; i++) bits |= (uint)bytes[offset + i] << (8 * i);
            return BitConverter.Int32BitsToSingle((int)bits);
        }
    }

    public class StreamContext {
        public bool fullModel { get; }
        public bool reliableChannel { get; }
        public bool unreliableChannel { get; }
        public uint updateID { get; }
        public StreamEventDispatcher dispatcher { get; }

        public StreamContext(bool fullModel, bool reliableChannel, bool unreliableChannel, uint updateID, StreamEventDispatcher dispatcher) {
            this.fullModel = fullModel; this.reliableChannel = reliableChannel; this.unreliableChannel = unreliableChannel;
            this.updateID = updateID; this.dispatcher = dispatcher;
        }
    }

    /// <summary>Callbacks per updateID, fired once the room server has echoed that reliable update.</summary>
    public sealed class StreamEventDispatcher {
        private readonly Dictionary<uint, List<Action<uint>>> _callbacks = new Dictionary<uint, List<Action<uint>>>();

        public void AddStreamCallback(uint updateID, Action<uint> callback) {
            if (!_callbacks.TryGetValue(updateID, out var list)) _callbacks[updateID] = list = new List<Action<uint>>();
            list.Add(callback);
        }

        public void RemoveStreamCallback(Action<uint> callback) {
            foreach (var list in _callbacks.Values) list.RemoveAll(c => c == callback);
        }

        internal void Fire(uint updateID) {
            if (!_callbacks.TryGetValue(updateID, out var list)) return;
            _callbacks.Remove(updateID);
            foreach (var callback in list) {
                try { callback(updateID); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>
    /// Local changes not yet confirmed by the room: one pending entry (changed since the last send)
    /// and the in-flight entries by updateID (sent, echo not yet read). Getters prefer the newest.
    /// </summary>
    public sealed class LocalChangeCache<T> where T : struct {
        private T _pending;
        private bool _hasPending;
        private readonly List<KeyValuePair<uint, T>> _inflight = new List<KeyValuePair<uint, T>>();

        public T localCache => _pending;

        public void UpdateLocalCache(Func<T, T> update) { _pending = update(_pending); _hasPending = true; }

        public void PushLocalCacheToInflight(uint updateID) {
            if (!_hasPending) return;
            _inflight.Add(new KeyValuePair<uint, T>(updateID, _pending));
            _pending = default; _hasPending = false;
        }

        public void RemoveUpdateFromInflight(uint updateID) => _inflight.RemoveAll(e => e.Key == updateID);

        public void Clear() { _pending = default; _hasPending = false; _inflight.Clear(); }

        public TValue LookForValueInCache<TValue>(TValue fallback, Func<T, bool> isSet, Func<T, TValue> getValue) {
            if (_hasPending && isSet(_pending)) return getValue(_pending);
            for (int i = _inflight.Count - 1; i >= 0; i--)
                if (isSet(_inflight[i].Value)) return getValue(_inflight[i].Value);
            return fallback;
        }

        /// <summary>
        /// True if a local change of the property is in flight, or (includePending) pending.
        /// Realtime sends pending changes before it applies incoming data, so when a model Reads,
        /// every local change is in flight and both forms give the same answer.
        /// </summary>
        public bool ValueExistsInCache(Func<T, bool> isSet, bool includePending = true) {
            if (includePending && _hasPending && isSet(_pending)) return true;
            foreach (var entry in _inflight) if (isSet(entry.Value)) return true;
            return false;
        }
    }
}
