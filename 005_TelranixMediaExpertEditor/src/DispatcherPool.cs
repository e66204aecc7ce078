/*
 * Runs one background STA thread at below-normal priority that does nothing but run a WPF
 * dispatcher loop, and publishes that thread's dispatcher in a static field. The static
 * constructor blocks until the thread has captured its dispatcher, so readers never see null.
 */
namespace Telranix.MediaExpert.Editor
{
    using System.Threading;
    using System.Windows.Threading;

    internal static class DispatcherPool
    {
        internal static readonly Dispatcher Dispatcher;

        static DispatcherPool()
        {
            using (var mre = new ManualResetEvent(false))
            {
                Dispatcher dispatcher = null;

                var thread = new Thread(() =>
                                            {
                                                dispatcher = Dispatcher.CurrentDispatcher;
                                                // Signal before Run, since Run does not return until
                                                // the dispatcher loop shuts down.
                                                mre.Set();
                                                Dispatcher.Run();
                                            })
                                 {Priority = ThreadPriority.BelowNormal, IsBackground = true, Name = "DispatcherPool"};
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

                mre.WaitOne();

                Dispatcher = dispatcher;
            }
        }
    }
}
