// Stand-in for the networking SDK's client library: models and the components that carry them
// (RealtimeModel, RealtimeComponent<TModel>, RealtimeView, RealtimeTransform).
using System.Collections.Generic;
using Normal.Realtime.Serialization;
using UnityEngine;

namespace Normal.Realtime {
    public abstract class RealtimeModel {
        private RealtimeModel _parent;
        internal bool reliableDirty, unreliableDirty;

        /// <summary>
        /// The metaModel argument is ignored in this stub; in Normcore the meta-model holds the
        /// model's ownership and lifetime settings.
        /// </summary>
        protected RealtimeModel(object metaModel, RealtimeModel parent) { _parent = parent; }

        /// <summary>True where the room held no data for this model when it was bound.</summary>
        public bool isFreshModel { get; internal set; } = true;

        protected void InvalidateReliableLength() { reliableDirty = true; }
        protected void InvalidateUnreliableLength() { unreliableDirty = true; }

        protected virtual void OnParentReplaced(RealtimeModel previousParent, RealtimeModel currentParent) { }

        protected abstract int WriteLength(StreamContext context);
        protected abstract void Write(WriteStream stream, StreamContext context);
        protected abstract void Read(ReadStream stream, StreamContext context);

        /// <summary>The model's data for the context; null for an empty delta.</summary>
        internal byte[] Serialize(StreamContext context) {
            int length = WriteLength(context);
            if (length == 0 && !context.fullModel) return null;
            var stream = new WriteStream(length);
            Write(stream, context);
            if (stream.length != length)
                Debug.LogError($"{GetType().Name}: WriteLength said {length} bytes but Write wrote {stream.length}");
            return stream.ToArray();
        }

        internal void Deserialize(byte[] data, StreamContext context) => Read(new ReadStream(data), context);

        /// <summary>The model leaves the room (view destroyed, disconnected or replaced).</summary>
        internal void Detach() {
            var previous = _parent;
            _parent = null;
            OnParentReplaced(previous, null);
        }
    }

    /// <summary>What Realtime needs of a synced component on a view: its model, bound to the room.</summary>
    internal interface ISyncedComponent {
        RealtimeModel boundModel { get; }
        /// <summary>Makes a new model, reads the room's data into it (none: fresh) and binds it.</summary>
        void Bind(byte[] roomData, StreamContext context);
        void Unbind();
    }

    public abstract class RealtimeComponent<TModel> : MonoBehaviour, ISyncedComponent where TModel : RealtimeModel, new() {
        private TModel _model;
        private bool _bound;

        /// <summary>Never null: a local model until the room's is bound.</summary>
        protected TModel model => _model ?? (_model = new TModel());

        protected virtual void OnRealtimeModelReplaced(TModel previousModel, TModel currentModel) { }

        RealtimeModel ISyncedComponent.boundModel => _bound ? _model : null;

        void ISyncedComponent.Bind(byte[] roomData, StreamContext context) {
            var current = new TModel();
            current.isFreshModel = roomData == null;
            if (roomData != null) current.Deserialize(roomData, context);
            var previous = _model;
            if (_bound) previous?.Detach();
            _model = current;
            _bound = true;
            OnRealtimeModelReplaced(previous, current);
        }

        void ISyncedComponent.Unbind() {
            if (_bound) _model.Detach();
            _bound = false;
        }
    }

    public class RealtimeView : MonoBehaviour {
        internal Realtime realtime;
        internal string key;                 // room-wide identity; null until registered
        internal List<ISyncedComponent> synced;

        public bool preventOwnershipTakeover { get; set; }
        public bool destroyWhenOwnerOrLastClientLeaves { get; internal set; }
        public int ownerIDSelf { get; internal set; } = -1;
        public bool isSceneView { get; internal set; } = true;
        public bool isOwnedLocallySelf => realtime != null && ownerIDSelf >= 0 && ownerIDSelf == realtime.clientID;

        /// <summary>Synced components on this object in GetComponents order; the index is the slot on the wire.</summary>
        internal List<ISyncedComponent> FindSynced() {
            var list = new List<ISyncedComponent>();
            foreach (var c in GetComponents<MonoBehaviour>()) if (c is ISyncedComponent s) list.Add(s);
            return list;
        }

        public void RequestOwnership() => realtime?.RequestOwnership(this, -1);

        private void OnDestroy() => realtime?.Forget(this);
    }

    /// <summary>Syncs position and rotation from the owner (ownerIDInHierarchy) to the others.</summary>
    public class RealtimeTransform : MonoBehaviour, ISyncedComponent {
        private TransformModel _model;
        internal RealtimeView view;
        internal int slot;

        public int ownerIDSelf { get; internal set; } = -1;
        public int ownerIDInHierarchy => ownerIDSelf >= 0 ? ownerIDSelf : view != null ? view.ownerIDSelf : -1;
        public bool isOwnedLocallySelf => view?.realtime != null && ownerIDSelf >= 0 && ownerIDSelf == view.realtime.clientID;
        internal bool isOwnedLocallyInHierarchy => view?.realtime != null && ownerIDInHierarchy >= 0 && ownerIDInHierarchy == view.realtime.clientID;

        public void RequestOwnership() => view?.realtime?.RequestOwnership(view, slot);

        RealtimeModel ISyncedComponent.boundModel => _model;

        void ISyncedComponent.Bind(byte[] roomData, StreamContext context) {
            _model = new TransformModel { isFreshModel = roomData == null };
            if (roomData != null) _model.Deserialize(roomData, context);
            else CapturePose();
        }

        void ISyncedComponent.Unbind() { _model?.Detach(); _model = null; }

        /// <summary>Owner side, before each send: copies the pose into the model (marks it dirty if changed).</summary>
        internal void CapturePose() {
            if (_model == null) return;
            _model.position = transform.position;
            _model.rotation = transform.rotation;
        }

        internal void ForgetReceivedPose() { if (_model != null) _model.received = false; }

        private void LateUpdate() {
            if (_model == null || !_model.received || ownerIDInHierarchy < 0 || isOwnedLocallyInHierarchy) return;
            transform.position = _model.position;
            transform.rotation = _model.rotation;
        }

        private class TransformModel : RealtimeModel {
            private Vector3 _position;
            private Quaternion _rotation = Quaternion.identity;
            private bool _positionShouldWrite, _rotationShouldWrite;
            internal bool received;

            public TransformModel() : base(null, null) { }

            public Vector3 position {
                get => _position;
                set { if (_position == value) return; _position = value; _positionShouldWrite = true; InvalidateUnreliableLength(); }
            }

            public Quaternion rotation {
                get => _rotation;
                set {
                    if (_rotation.x == value.x && _rotation.y == value.y && _rotation.z == value.z && _rotation.w == value.w) return;
                    _rotation = value; _rotationShouldWrite = true; InvalidateUnreliableLength();
                }
            }

            private static byte[] RotationBytes(Quaternion q) {
                var s = new System.IO.MemoryStream(16);
                WriteStream.WriteSingle(s, q.x); WriteStream.WriteSingle(s, q.y); WriteStream.WriteSingle(s, q.z); WriteStream.WriteSingle(s, q.w);
                return s.ToArray();
            }

            protected override int WriteLength(StreamContext context) {
                bool full = context.fullModel;
                int length = 0;
                if (full || context.unreliableChannel && _positionShouldWrite) length += WriteStream.WriteBytesLength(1, WriteStream.Vector3ToBytesLength());
                if (full || context.unreliableChannel && _rotationShouldWrite) length += WriteStream.WriteBytesLength(2, 16);
                return length;
            }

            protected override void Write(WriteStream stream, StreamContext context) {
                bool full = context.fullModel;
                if (full || context.unreliableChannel && _positionShouldWrite) { stream.WriteBytes(1, WriteStream.Vector3ToBytes(_position)); _positionShouldWrite = false; }
                if (full || context.unreliableChannel && _rotationShouldWrite) { stream.WriteBytes(2, RotationBytes(_rotation)); _rotationShouldWrite = false; }
            }

            protected override void Read(ReadStream stream, StreamContext context) {
                while (stream.ReadNextPropertyID(out uint id)) {
                    if (id == 1) { _position = ReadStream.Vector3FromBytes(stream.ReadBytes()); received = true; }
                    else if (id == 2) {
                        byte[] b = stream.ReadBytes();
                        _rotation = new Quaternion(ReadStream.ReadSingle(b, 0), ReadStream.ReadSingle(b, 4), ReadStream.ReadSingle(b, 8), ReadStream.ReadSingle(b, 12));
                        received = true;
                    } else stream.SkipProperty();
                }
            }
        }
    }
}
