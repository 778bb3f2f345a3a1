/*
 * Checks ProcessWorker, which runs a work delegate in the background and then a completion
 * delegate that gets the same output object, and which refuses a second start made before the
 * first run begins.
 */
using System.Threading;
using Valmebex.Logger.DeltaSeries;
using Xunit;

namespace MicroPhocus.Tests.DeltaSeries
{
    public class ProcessWorkerTests
    {
        [Fact]
        public void Process_runs_in_the_background_and_hands_its_output_to_the_callback()
        {
            var worker = new ProcessWorker();
            var done = new ManualResetEvent(false);
            object output = null;
            double percent = 0;
            worker.ProgressChanged += w => percent = w.ProgressPercentage;

            // MaxProgress 4 with Update(1) gives 25 percent, and the argument 21 doubled gives 42.
            Assert.True(worker.StartProcess("key", "Read", null, 21,
                (w, arg, o) => { w.MaxProgress = 4; w.Update(1); o.Output = (int)arg * 2; },
                (w, arg, o) => { output = o.Output; done.Set(); }));

            Assert.True(done.WaitOne(5000));
            Assert.Equal(42, output);
            Assert.Equal(25.0, percent);
            Assert.False(worker.IsProcessing);
        }

        [Fact]
        public void A_second_start_before_the_first_run_begins_is_refused()
        {
            var worker = new ProcessWorker();
            var done = new ManualResetEvent(false);
            bool? secondStarted = null;
            // Name changes when the first start begins. secondStarted is set before the inner call
            // so that a nested Name change cannot start yet another attempt.
            worker.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Name" && secondStarted == null)
                {
                    secondStarted = false;
                    secondStarted = worker.StartProcess("second", "Second", null, null, (w, arg, o) => { }, null);
                }
            };

            Assert.True(worker.StartProcess("first", "First", null, null, (w, arg, o) => { }, (w, arg, o) => done.Set()));
            Assert.True(done.WaitOne(5000));
            Assert.False(secondStarted);
        }
    }
}
