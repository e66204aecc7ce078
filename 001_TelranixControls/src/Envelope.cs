using System;
using System.Collections.Generic;

namespace Telranix.Controls
{
    /// <summary>
    /// How an envelope runs from the previous key into a key.
    /// </summary>
    public enum EnvelopeShape
    {
        /// <summary>Kochanek-Bartels spline from Tension, Continuity and Bias.</summary>
        TCBSpline,
        /// <summary>Hermite spline from IncomingTangent and OutgoingTangent (value per unit of time).</summary>
        Hermite,
        /// <summary>Bezier curve from the handles IncomingTime/Value and OutgoingTime/Value (relative to the key).</summary>
        Bezier,
        Linear,
        /// <summary>Holds the previous key's value up to the key.</summary>
        Stepped
    }

    /// <summary>
    /// A curve of values over time.
    /// </summary>
    public interface IEnvelope
    {
        List<double> Eval(double time);
    }

    /// <summary>
    /// A curve through keys; each span takes the shape of the key it ends at. Before the first key and after the
    /// last the curve holds their value; with no key it is 0.
    /// </summary>
    public class Envelope : IEnvelope
    {
        private readonly List<EnvelopeKey> _keys = new List<EnvelopeKey>();

        public List<EnvelopeKey> Keys
        {
            get { return _keys; }
        }

        public List<double> Eval(double time)
        {
            return new List<double> { EvalValue(time) };
        }

        private double EvalValue(double time)
        {
            List<EnvelopeKey> keys = new List<EnvelopeKey>(_keys);
            keys.Sort();
            if (keys.Count == 0)
                return 0.0;
            if (time <= keys[0].Time)
                return keys[0].Value;
            if (time >= keys[keys.Count - 1].Time)
                return keys[keys.Count - 1].Value;

            int i = 1;
            while (keys[i].Time < time)
                i++;
            EnvelopeKey k0 = keys[i - 1], k1 = keys[i];
            double span = k1.Time - k0.Time;
            double t = (time - k0.Time) / span;

            switch (k1.Shape)
            {
                case EnvelopeShape.Stepped:
                    return k0.Value;
                case EnvelopeShape.Linear:
                    return k0.Value + (k1.Value - k0.Value) * t;
                case EnvelopeShape.Bezier:
                    return EvalBezier(k0, k1, time);
                case EnvelopeShape.Hermite:
                    return Hermite(t, k0.Value, k1.Value, k0.OutgoingTangent * span, k1.IncomingTangent * span);
                default:
                    double out0 = TcbTangent(keys, i - 1, true);
                    double in1 = TcbTangent(keys, i, false);
                    return Hermite(t, k0.Value, k1.Value, out0, in1);
            }
        }

        private static double Hermite(double t, double v0, double v1, double out0, double in1)
        {
            double t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * v0 + (-2 * t3 + 3 * t2) * v1 + (t3 - 2 * t2 + t) * out0 + (t3 - t2) * in1;
        }

        /// <summary>
        /// The Kochanek-Bartels tangent of key i for its outgoing (or incoming) span; an end key, having one
        /// neighbour, takes its one difference for both.
        /// </summary>
        private static double TcbTangent(List<EnvelopeKey> keys, int i, bool outgoing)
        {
            EnvelopeKey k = keys[i];
            double before = i > 0 ? k.Value - keys[i - 1].Value : double.NaN;
            double after = i < keys.Count - 1 ? keys[i + 1].Value - k.Value : double.NaN;
            if (double.IsNaN(before))
                before = after;
            if (double.IsNaN(after))
                after = before;
            double tension = k.Tension, continuity = k.Continuity, bias = k.Bias;
            double c = outgoing ? -continuity : continuity;
            return (1 - tension) * ((1 - c) * (1 + bias) * before + (1 + c) * (1 - bias) * after) / 2;
        }

        /// <summary>
        /// Finds the curve parameter whose time is the given time by bisection (the curve's time is taken to rise),
        /// then returns the value there.
        /// </summary>
        private static double EvalBezier(EnvelopeKey k0, EnvelopeKey k1, double time)
        {
            double x0 = k0.Time, x1 = k0.Time + k0.OutgoingTime, x2 = k1.Time + k1.IncomingTime, x3 = k1.Time;
            double y0 = k0.Value, y1 = k0.Value + k0.OutgoingValue, y2 = k1.Value + k1.IncomingValue, y3 = k1.Value;
            double lo = 0, hi = 1, s = 0.5;
            for (int n = 0; n < 50; n++)
            {
                s = (lo + hi) / 2;
                if (Bezier(s, x0, x1, x2, x3) < time)
                    lo = s;
                else
                    hi = s;
            }
            return Bezier(s, y0, y1, y2, y3);
        }

        private static double Bezier(double s, double p0, double p1, double p2, double p3)
        {
            double r = 1 - s;
            return r * r * r * p0 + 3 * r * r * s * p1 + 3 * r * s * s * p2 + s * s * s * p3;
        }
    }
}
