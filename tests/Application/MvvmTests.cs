/*
 * Tests the MVVM helpers: Mediator messages starting and finishing a ProgressBarViewModel's
 * process, ContextCollection raising its change events through a given SynchronizationContext (or
 * directly when it has none), and RelayCommand running only while its predicate allows.
 * RecordingContext stands in for a UI context, running callbacks on the caller's thread and
 * flagging that they are inside Send.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Valmebex.MicroPhocus.Application;
using Valmebex.MicroPhocus.Application.ViewModels;
using Valmebex.MVVM;
using Valmebex.MVVM.Messaging;
using Xunit;

namespace MicroPhocus.Tests.Application
{
    public class MvvmTests
    {
        /// <summary>
        /// A UI context stand-in that records that it ran the callback.
        /// </summary>
        private class RecordingContext : SynchronizationContext
        {
            public int Sends;
            /// <summary>
            /// Thread-static because Send runs the callback on the caller's thread, so the flag is
            /// true only on that thread while the callback runs; finally clears it even if the
            /// callback throws.
            /// </summary>
            [ThreadStatic] public static bool Inside;
            public override void Send(SendOrPostCallback d, object state)
            {
                Sends++;
                Inside = true;
                try { d(state); } finally { Inside = false; }
            }
        }

        [Fact]
        public void MediatorMessagesReachTheProgressBarsSinks()
        {
            var bar = new ProgressBarViewModel(null);
            bool cancelled = false;

            // The cancel command later runs this posted Action; the asserts right after each post
            // need PostMessage to deliver the message before it returns.
            Mediator.PostMessage<Action>(MessageKeys.StartProcess, () => cancelled = true);
            Assert.True(bar.IsRunning);
            Assert.True(bar.IsIndeterminate);
            bar.CancelReadbackCommand.Execute(null);
            Assert.True(cancelled);

            Mediator.PostMessage(MessageKeys.FinishProcess, true);
            Assert.False(bar.IsRunning);
            Assert.Null(bar.CancelReadbackCommand);
        }

        [Fact]
        public void ContextCollectionRaisesThroughItsContext()
        {
            var context = new RecordingContext();
            var list = new ContextCollection<int>(context);
            bool raisedInside = false;
            list.CollectionChanged += (s, e) => raisedInside = RecordingContext.Inside;

            // AddRange runs on a pool thread, so the handler sees Inside true only if the
            // collection raised its event inside the context's Send; at least two sends are
            // required for the two items.
            Task.Run(() => list.AddRange(new[] { 1, 2 })).Wait();

            Assert.Equal(new[] { 1, 2 }, list);
            Assert.True(raisedInside);
            Assert.True(context.Sends >= 2);
        }

        [Fact]
        public void ContextCollectionWithoutContextRaisesDirectly()
        {
            var list = new ContextCollection<string>(null);
            NotifyCollectionChangedAction? action = null;
            list.CollectionChanged += (s, e) => action = e.Action;

            list.Add("a");

            Assert.Equal(NotifyCollectionChangedAction.Add, action);
        }

        [Fact]
        public void RelayCommandHonoursItsPredicate()
        {
            bool allowed = false;
            int runs = 0;
            var command = new RelayCommand(p => runs++, p => allowed);

            Assert.False(command.CanExecute(null));
            command.Execute(null);
            Assert.Equal(0, runs);

            // The predicate is read on each call, so changing allowed flips CanExecute with no new
            // command.
            allowed = true;
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.Equal(1, runs);
        }
    }
}
