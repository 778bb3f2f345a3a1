/*
 * Checks that BindableList changes its contents and raises CollectionChanged only for changes that
 * take effect. The first test records the Action of every event from a series of adds and removes.
 * The second test confirms that removals which find nothing raise no event and leave the list
 * unchanged.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Valmebex.UILibrary;
using Xunit;

namespace MicroPhocus.Tests.UILibrary
{
    public class BindableListTests
    {
        [Fact]
        public void AddAndRemove_ChangeTheListAndNotify()
        {
            var list = new BindableList<string>();
            var events = new List<NotifyCollectionChangedEventArgs>();
            list.CollectionChanged += (s, e) => events.Add(e);

            list.Add("a");
            list.AddRange(new[] { "b", "c" });
            list.Remove("b");
            list.RemoveAt(0);

            Assert.Equal(new[] { "c" }, list.ToArray());
            // Four calls give four events, so AddRange of two items raises a single Add.
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add,
                NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Remove },
                events.ConvertAll(e => e.Action).ToArray());
            // The list goes a, then a b c, then a c after Remove("b"), and c after RemoveAt(0)
            // removes "a".
            Assert.Equal("b", events[2].OldItems[0]);
            Assert.Equal("a", events[3].OldItems[0]);
        }

        [Fact]
        public void RemovingWhatIsNotThere_ChangesNothingAndDoesNotNotify()
        {
            var list = new BindableList<int>();
            list.Add(1);
            int count = 0;
            list.CollectionChanged += (s, e) => count++;

            list.Remove(2);
            // On a one-item list, index 1 is past the end and -1 is before the start, and neither
            // call may throw or notify.
            list.RemoveAt(1);
            list.RemoveAt(-1);

            Assert.Equal(0, count);
            Assert.Equal(1, list.Length);
            Assert.True(list.Contains(1));
            Assert.False(list.Contains(2));
        }
    }
}
