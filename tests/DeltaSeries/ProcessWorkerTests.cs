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

            Assert.True(worker.StartProcess("key", "Read", null, 21,
                (w, arg, o) => { w.MaxProgress = 4; w.Update(1); o.Output = (int)arg * 2; },
                (w, arg, o) => { output = o.Output; done.Set(); }));

            Assert.True(done.WaitOne(5000));
            Assert.Equal(42, output);
            Assert.Equal(25.0, percent);
            Assert.False(worker.IsProcessing);
        }
    }
}
