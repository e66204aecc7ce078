/*
 * Stores one envelope key: a time, a value, a curve shape and five float parameters. Two groups of
 * named properties are views onto the same parameter array, so they overlap in slots 0 to 3.
 * Equals compares every field, while CompareTo orders keys by time alone.
 */
using System;

namespace Telranix.Controls
{
    public class EnvelopeKey : IEquatable<EnvelopeKey>, IComparable<EnvelopeKey>
    {
        private float _time;
        public float Time
        {
            get { return _time; }
            set { _time = value; }
        }

        private float _value;
        public float Value
        {
            get { return _value; }
            set { _value = value; }
        }

        private EnvelopeShape _shape = EnvelopeShape.TCBSpline;
        public EnvelopeShape Shape
        {
            get { return _shape; }
            set { _shape = value; }
        }

        /// <summary>
        /// The tension/tangent properties and the incoming/outgoing time/value properties share
        /// this storage. For example, Tension and IncomingTime are both slot 0, so setting one
        /// changes the other.
        /// </summary>
        private float[] _parameters = new float[5];

        public float Tension
        {
            get { return _parameters[0]; }
            set { _parameters[0] = value; }
        }

        public float Continuity
        {
            get { return _parameters[1]; }
            set { _parameters[1] = value; }
        }

        public float Bias
        {
            get { return _parameters[2]; }
            set { _parameters[2] = value; }
        }

        public float IncomingTangent
        {
            get { return _parameters[3]; }
            set { _parameters[3] = value; }
        }

        public float OutgoingTangent
        {
            get { return _parameters[4]; }
            set { _parameters[4] = value; }
        }

        /// <summary>
        /// Slots 0 to 3 here match Tension, Continuity, Bias and IncomingTangent in that order.
        /// </summary>
        public float IncomingTime
        {
            get { return _parameters[0]; }
            set { _parameters[0] = value; }
        }

        public float IncomingValue
        {
            get { return _parameters[1]; }
            set { _parameters[1] = value; }
        }

        public float OutgoingTime
        {
            get { return _parameters[2]; }
            set { _parameters[2] = value; }
        }

        public float OutgoingValue
        {
            get { return _parameters[3]; }
            set { _parameters[3] = value; }
        }

        /// <summary>
        /// Returns the array itself, so writes through it change this key.
        /// </summary>
        public float[] Parameters
        {
            get { return _parameters; }
        }

        public EnvelopeKey()
        { }

        public EnvelopeKey(float time, float value)
        {
            this._time = time;
            this._value = value;
        }

        public EnvelopeKey(float time, float value, EnvelopeShape shape)
        {
            this._time = time;
            this._value = value;
            this._shape = shape;
        }

        /// <summary>
        /// Keeps the given array rather than copying it, so later changes by the caller show up in
        /// this key. The array needs at least five elements because the properties and Equals read
        /// indices 0 to 4.
        /// </summary>
        public EnvelopeKey(float time, float value, EnvelopeShape shape, float[] parameters)
        {
            this._time = time;
            this._value = value;
            this._shape = shape;
            this._parameters = parameters;
        }

        /// <summary>
        /// Compares each of the five parameter slots, whichever property group set them.
        /// </summary>
        public bool Equals(EnvelopeKey other)
        {
            return other != null
                && other._time == this._time
                && other._value == this._value
                && other._shape == this._shape
                && other._parameters[0] == this._parameters[0]
                && other._parameters[1] == this._parameters[1]
                && other._parameters[2] == this._parameters[2]
                && other._parameters[3] == this._parameters[3]
                && other._parameters[4] == this._parameters[4];
        }

        /// <summary>
        /// Looks only at time, so keys at the same time compare as 0 even when their values or
        /// shapes differ and Equals is false. For example, times 1.0 and 2.0 give -1.
        /// </summary>
        public int CompareTo(EnvelopeKey other)
        {
            if (this._time == other._time)
                return 0;
            return (this._time >= other._time) ? 1 : -1;
        }
    }
}
