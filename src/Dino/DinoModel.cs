/*
 * Holds a dinosaur's position, health and animation flag as a networked model and serializes them
 * by numbered property. Public setters store a changed value, mark it dirty and invalidate the
 * cached unreliable length. WriteLength and Write then emit every property for a full model, or
 * only the dirty ones on the unreliable channel, clearing flags as they go. Read applies incoming
 * values and clears their flags so they are not sent back out.
 */
namespace Dino {
	using Normal.Realtime;
	using Normal.Realtime.Serialization;

	[RealtimeModel(false)]
	public class DinoModel : RealtimeModel {
		[RealtimeProperty(1, false, false)]
		private UnityEngine.Vector3 _position;

		[RealtimeProperty(2, false, false)]
		private int _health;

		[RealtimeProperty(3, false, false)]
		private bool _animation;

		/// <summary>
		/// Dirty flags: set by a setter on a real change, cleared once the value is written or
		/// overwritten by Read.
		/// </summary>
		private bool _positionShouldWrite;
		private bool _healthShouldWrite;
		private bool _animationShouldWrite;

		public UnityEngine.Vector3 position {
			get {
				return _position;
			}
			set {
				// Assigning an equal value leaves the flag alone, so it adds nothing to the next
				// unreliable update.
				if (_position != value) {
					_positionShouldWrite = true;
					_position = value;
					InvalidateUnreliableLength();
				}
			}
		}

		public int health {
			get {
				return _health;
			}
			set {
				if (!_health.Equals(value)) {
					_healthShouldWrite = true;
					_health = value;
					InvalidateUnreliableLength();
				}
			}
		}

		public bool animation {
			get {
				return _animation;
			}
			set {
				if (!_animation.Equals(value)) {
					_animationShouldWrite = true;
					_animation = value;
					InvalidateUnreliableLength();
				}
			}
		}

		/// <summary>
		/// These numbers must match the RealtimeProperty IDs above, since Read dispatches on them.
		/// </summary>
		public enum PropertyID : uint {
			Position = 1,
			Health = 2,
			Animation = 3,
		}

		public DinoModel() : this(null) {
		}

		public DinoModel(RealtimeModel parent) : base(null, parent) {
		}

		protected override int WriteLength(StreamContext context) {
			var length = 0;

			// Must count exactly what Write emits for the same context; a context that is neither
			// full nor unreliable yields 0.
			if (context.fullModel) {
				length += WriteStream.WriteBytesLength(1, WriteStream.Vector3ToBytesLength());
				// A negative health is cast to a large uint, e.g. -1 becomes 4294967295, and
				// Read's cast back to int restores -1.
				length += WriteStream.WriteVarint32Length(2, (uint)_health);
				length += WriteStream.WriteVarint32Length(3, (uint)(_animation ? 1 : 0));
			} else if (context.unreliableChannel) {
				if (_positionShouldWrite) {
					length += WriteStream.WriteBytesLength(1, WriteStream.Vector3ToBytesLength());
				}
				if (_healthShouldWrite) {
					length += WriteStream.WriteVarint32Length(2, (uint)_health);
				}
				if (_animationShouldWrite) {
					length += WriteStream.WriteVarint32Length(3, (uint)(_animation ? 1 : 0));
				}
			}

			return length;
		}

		protected override void Write(WriteStream stream, StreamContext context) {
			var didWrite = false;

			if (context.fullModel) {
				stream.WriteBytes(1, WriteStream.Vector3ToBytes(_position));
				_positionShouldWrite = false;
				stream.WriteVarint32(2, (uint)_health);
				_healthShouldWrite = false;
				stream.WriteVarint32(3, (uint)(_animation ? 1 : 0));
				_animationShouldWrite = false;
				// All flags were just cleared, so the cached unreliable length is stale.
				InvalidateUnreliableLength();
			} else if (context.unreliableChannel) {
				if (_positionShouldWrite) {
					_positionShouldWrite = false;
					stream.WriteBytes(1, WriteStream.Vector3ToBytes(_position));
					didWrite = true;
				}
				if (_healthShouldWrite) {
					_healthShouldWrite = false;
					stream.WriteVarint32(2, (uint)_health);
					didWrite = true;
				}
				if (_animationShouldWrite) {
					_animationShouldWrite = false;
					stream.WriteVarint32(3, (uint)(_animation ? 1 : 0));
					didWrite = true;
				}
				if (didWrite) {
					InvalidateUnreliableLength();
				}
			}
		}

		protected override void Read(ReadStream stream, StreamContext context) {
			while (stream.ReadNextPropertyID(out uint propertyID)) {
				switch (propertyID) {
					case (uint)PropertyID.Position: {
						_position = ReadStream.Vector3FromBytes(stream.ReadBytes(), 0);
						_positionShouldWrite = false;
						break;
					}
					case (uint)PropertyID.Health: {
						_health = (int)stream.ReadVarint32();
						_healthShouldWrite = false;
						break;
					}
					case (uint)PropertyID.Animation: {
						_animation = (stream.ReadVarint32() != 0);
						_animationShouldWrite = false;
						break;
					}
					default: {
						// Unknown property IDs are skipped rather than failing the read.
						stream.SkipProperty();
						break;
					}
				}
			}
			// Cleared flags change the unreliable length too
			InvalidateUnreliableLength();
		}
	}
}
