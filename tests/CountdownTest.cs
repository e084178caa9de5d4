/*
 * Checks Countdown on hand-set arrays of points dated relative to now: no data, all points ahead,
 * one point passed, and all points passed.
 */
using System;
using Xunit;

namespace Signal.Tests
{
    public class CountdownTest
    {
        private static SequenceCities At(int minutes) => new SequenceCities { Date = DateTime.Now.AddMinutes(minutes) };

        [Fact]
        public void FollowsThePoints()
        {
            var helpers = new Helpers();
            // A Helpers never initialized has a null array, so Countdown returns null.
            Assert.Null(helpers.Countdown());

            SequenceCities passed = At(-10), next = At(10), later = At(20);
            helpers.sequenceCities = new[] { next, later };
            var view = helpers.Countdown();
            Assert.Same(next, view.PointCur);
            Assert.Same(next, view.PointNext);
            // Ten minutes is 600 seconds, but time passes between At and Countdown and the cast
            // truncates, so 598 or 599 is expected.
            Assert.InRange(view.Seconds, 598, 599);

            helpers.sequenceCities = new[] { passed, next, later };
            view = helpers.Countdown();
            Assert.Same(passed, view.PointCur);
            Assert.Same(next, view.PointNext);

            // With every point passed, the last one is current and there is no next point.
            helpers.sequenceCities = new[] { At(-20), passed };
            view = helpers.Countdown();
            Assert.Same(passed, view.PointCur);
            Assert.Null(view.PointNext);
            Assert.Equal(0, view.Seconds);
        }
    }
}
