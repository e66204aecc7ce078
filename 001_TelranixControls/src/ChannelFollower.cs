/*
 * Wraps another envelope so its values are replayed only inside a time window, delayed by a lag
 * and multiplied by a scale factor.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.Controls
{
    public class ChannelFollower : IEnvelope
    {
        #region Properties

        public Envelope Channel { get { return _channel; } set { _channel = value; } }
        public double StartTime { get { return _startTime; } set { _startTime = value; } }
        public double EndTime { get { return _endTime; } set { _endTime = value; } }
        public double TimeLag { get { return _timeLag; } set { _timeLag = value; } }
        public double Scale { get { return _scale; } set { _scale = value; } }

        
        #endregion

        #region Methods

        public List<double> Eval(double time)
        {
            List<double> vals = new List<double>();

            // Outside the inclusive window [StartTime, EndTime], or with no channel, the result is
            // a single zero; with both default times of 0.0, only time 0 passes.
            if (_channel == null || time < _startTime || time > _endTime)
            {
                vals.Add(0.0);
            }
            else
            {
                // The source is read earlier by the lag: with TimeLag 2 and time 5, it is sampled
                // at 3.
                List<double> haslag = _channel.Eval(time - _timeLag);
                foreach (double d in haslag)
                {
                    double val = (double)d;
                    vals.Add(val * _scale);
                }
            }
            return vals;
        }
        #endregion

        #region Fields

        private Envelope _channel = null;
        private double _startTime = 0.0;
        private double _endTime = 0.0;
        private double _timeLag = 0.0;
        /// <summary>
        /// Scale defaults to 0.0, so every value is zero until it is set.
        /// </summary>
        private double _scale = 0.0;

        #endregion
    }

}
