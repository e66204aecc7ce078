using System.Collections.Generic;
using Telranix.Controls;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part001EnvelopeTests
    {
        static Envelope Make(params EnvelopeKey[] keys)
        {
            var envelope = new Envelope();
            envelope.Keys.AddRange(keys);
            return envelope;
        }

        [Fact]
        public void ChannelFollowerReadsItsChannelLaggedAndScaledInsideItsWindow()
        {
            var channel = Make(new EnvelopeKey(0, 0, EnvelopeShape.Linear), new EnvelopeKey(10, 20, EnvelopeShape.Linear));
            var follower = new ChannelFollower { Channel = channel, StartTime = 2, EndTime = 8, TimeLag = 2, Scale = 0.5 };

            Assert.Equal(new List<double> { 3.0 }, follower.Eval(5));   // channel at 3 is 6, scaled by 0.5
            Assert.Equal(new List<double> { 0.0 }, follower.Eval(9));   // outside the window
            Assert.Equal(new List<double> { 0.0 }, new ChannelFollower().Eval(0));
        }

        [Fact]
        public void EnvelopeHoldsEndValuesAndFollowsTheShapeOfTheKeyASpanEndsAt()
        {
            Assert.Equal(0.0, Make().Eval(3)[0]);

            // Keys given out of order are sorted by time.
            var envelope = Make(new EnvelopeKey(4, 8, EnvelopeShape.Stepped), new EnvelopeKey(0, 2, EnvelopeShape.Linear), new EnvelopeKey(2, 6, EnvelopeShape.Linear));
            Assert.Equal(2.0, envelope.Eval(-1)[0]);
            Assert.Equal(4.0, envelope.Eval(1)[0]);
            Assert.Equal(6.0, envelope.Eval(3)[0]);   // stepped span keeps the previous key's value
            Assert.Equal(8.0, envelope.Eval(9)[0]);

            // A TCB spline with zero tension, continuity and bias through evenly rising keys is a straight line.
            var spline = Make(new EnvelopeKey(0, 0), new EnvelopeKey(1, 1), new EnvelopeKey(2, 2));
            Assert.Equal(0.5, spline.Eval(0.5)[0], 9);
            Assert.Equal(1.25, spline.Eval(1.25)[0], 9);

            // A Bezier span with handles on the chord is a straight line too.
            var bezier = Make(new EnvelopeKey(0, 0, EnvelopeShape.Bezier, new float[] { 0, 0, 1, 1, 0 }),
                              new EnvelopeKey(3, 3, EnvelopeShape.Bezier, new float[] { -1, -1, 0, 0, 0 }));
            Assert.Equal(1.5, bezier.Eval(1.5)[0], 6);
        }

        [Fact]
        public void EnvelopeKeysOrderByTimeAndCompareEveryParameter()
        {
            var a = new EnvelopeKey(1, 5);
            var b = new EnvelopeKey(1, 5);
            Assert.True(a.Equals(b));
            Assert.Equal(0, a.CompareTo(new EnvelopeKey(1, 9)));
            Assert.Equal(-1, a.CompareTo(new EnvelopeKey(2, 0)));
            Assert.Equal(1, new EnvelopeKey(3, 0).CompareTo(a));

            // Bezier handles share the TCB slots: setting one changes its twin, and Equals sees it.
            b.OutgoingTime = 0.25f;
            Assert.Equal(0.25f, b.Bias);
            Assert.False(a.Equals(b));
            Assert.False(a.Equals(null));
        }
    }
}
