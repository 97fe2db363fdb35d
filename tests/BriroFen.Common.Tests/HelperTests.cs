/*
 * Checks the small shared helpers one behaviour per test. It covers the concurrent list and
 * dictionaries, the async auto-reset event, RunTask cancellation, LINQ and enum extensions,
 * SetProperty change notification, Disposable and the object-id comparers. Each test builds its
 * own objects, so no state is shared between tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BriroFen.Common.BaseClasses;
using BriroFen.Common.Collections;
using BriroFen.Common.Helpers;
using BriroFen.Common.Wpf.ViewModels;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class HelperTests
    {
        [Fact]
        public void ConcurrentListSwapsOnlyValidDistinctIndexes()
        {
            var list = new ConcurrentList<int>();
            list.AddRange(new[] { 1, 2, 3 });

            // Only this first swap takes effect, giving 3,2,1; the out-of-range, negative and
            // same-index swaps after it leave the list unchanged, and Execute(null) does not
            // throw.
            list.Swap(0, 2);
            list.Swap(0, 3);
            list.Swap(-1, 1);
            list.Swap(1, 1);
            list.Execute(null);

            Assert.Equal(new[] { 3, 2, 1 }, list.ToArray());
            Assert.Equal(3, list.FirstOrDefault());
            // Of 3,2,1 the items above 1 are 3 and 2, and the last of those is 2.
            Assert.Equal(2, list.LastOrDefault(x => x > 1));
            Assert.False(list.Any(x => x > 3));
        }

        [Fact]
        public void DictionaryAddsAndRemovesNeverThrow()
        {
            var custom = new CustomConcurrentDictionary<string, int>();
            custom.Add("a", 1);
            // A repeated Add keeps the first value, so "a" stays 1, while the indexer overwrites,
            // so "b" ends as 4.
            custom.Add("a", 2);
            custom["b"] = 3;
            custom["b"] = 4;
            // Update also adds a key that is missing, and Remove of an absent key does nothing.
            custom.Update("c", 5);
            custom.Remove("missing");

            var plain = new ConcurrentDictionary<string, int>();
            // The same keep-first Add and overwriting AddOrUpdate rules hold for a plain
            // ConcurrentDictionary, and Get of an absent key yields default(int), 0.
            ConcurrentDictionaryExtensions.Add(plain, "a", 1);
            ConcurrentDictionaryExtensions.Add(plain, "a", 2);
            ConcurrentDictionaryExtensions.AddOrUpdate(plain, "b", 3);
            ConcurrentDictionaryExtensions.AddOrUpdate(plain, "b", 4);
            ConcurrentDictionaryExtensions.Remove(plain, "missing");

            Assert.Equal(new[] { 1, 4, 5, 0 }, new[] { custom.Get("a"), custom["b"], custom.Get("c"), custom.Get("missing") });
            Assert.Equal(new[] { 1, 4, 0 }, new[] { plain.Get("a"), plain.Get("b"), plain.Get("missing") });
        }

        [Fact]
        public async Task AutoResetEventReleasesOneWaiterPerSetAndKeepsOneSignal()
        {
            var resetEvent = new AsyncAutoResetEvent();
            var first = resetEvent.WaitAsync();
            var second = resetEvent.WaitAsync();

            // Waiters are released one per Set in the order they waited, so second stays pending
            // until the next Set.
            resetEvent.Set();
            await first;
            Assert.False(second.IsCompleted);
            resetEvent.Set();
            await second;

            // With no waiter queued, two Sets leave only one stored signal: the next WaitAsync
            // completes at once and the one after it does not.
            resetEvent.Set();
            resetEvent.Set();
            Assert.True(resetEvent.WaitAsync().IsCompleted);
            Assert.False(resetEvent.WaitAsync().IsCompleted);
        }

        [Fact]
        public async Task RunTaskCancelsARunningActionAndCallsTheCancelAction()
        {
            var cancelled = 0;
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            using (var runTask = new RunTask(() => cancelled++))
            {
                // Cancelling before anything has run does not invoke the cancel action.
                runTask.Cancel();
                Assert.Equal(0, cancelled);

                var run = runTask.RunAndGet(() => { started.Set(); release.Wait(); });
                started.Wait();
                // The action is blocked on release here, so the cancel lands mid-run; the run
                // still ends in OperationCanceledException even though the action itself returns
                // normally.
                runTask.Cancel();
                release.Set();

                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => run);
                Assert.Equal(1, cancelled);
                // After a cancel, the token stays cancelled, so CancelationCheck keeps throwing.
                Assert.Throws<OperationCanceledException>(() => runTask.CancelationCheck());
            }

            // The same events are reused, so they must be cleared before the second run waits on
            // them.
            started.Reset();
            release.Reset();
            var disposedWhileRunning = new RunTask();
            var disposedRun = disposedWhileRunning.RunAndGet(() => { started.Set(); release.Wait(); });
            started.Wait();
            // Disposing a RunTask whose action is still running cancels that run, just as Cancel
            // does.
            disposedWhileRunning.Dispose();
            release.Set();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => disposedRun);

            using (var failing = new RunTask())
            {
                // An exception from the action reaches the awaiter as its own type, not wrapped.
                await Assert.ThrowsAsync<InvalidOperationException>(() => failing.RunAndGet(() => throw new InvalidOperationException()));
            }
        }

        private enum Sample
        {
            [Description("First value")]
            First,
            Second,
        }

        private class Node
        {
            public int Value;
            public List<Node> Children = new List<Node>();
        }

        [Fact]
        public void ExtensionRules()
        {
            // Two roots: 1 with child 2, whose child is 3, and 4 with no children.
            var tree = new[] { new Node { Value = 1, Children = { new Node { Value = 2, Children = { new Node { Value = 3 } } } } }, new Node { Value = 4 } };
            var dictionary = new Dictionary<string, int> { { "a", 1 } };
            dictionary.AddOrOverride("a", 2);
            dictionary.AddOrOverride("b", 3);

            // Items keep their first-seen order and the first item per key wins: "ab" and "ac"
            // share 'a', so only "ab" is kept.
            Assert.Equal(new[] { "ab", "b" }, new[] { "ab", "ac", "b" }.DistinctBy(text => text[0]));
            Assert.Equal("First value", Sample.First.GetDescription());
            Assert.Equal("Second", Sample.Second.GetDescription());
            // A value with no enum member falls back to its number as text.
            Assert.Equal("5", ((Sample)5).GetDescription());
            // Roots come first, then deeper levels, giving 1,4,2,3; SelectManyRecursive on the
            // next line leaves the roots out.
            Assert.Equal(new[] { 1, 4, 2, 3 }, tree.Flatten(node => node.Children).Select(node => node.Value));
            Assert.Equal(new[] { 2, 3 }, tree.SelectManyRecursive(node => node.Children).Select(node => node.Value));
            Assert.True("Camera One".ContainsExtended("camera", StringComparison.OrdinalIgnoreCase));
            // A null receiver yields false instead of throwing.
            Assert.False(((string)null).ContainsExtended("camera", StringComparison.OrdinalIgnoreCase));
            Assert.Equal(new[] { 2, 3 }, new[] { dictionary["a"], dictionary["b"] });
        }

        /// <summary>
        /// Name and Nickname share one backing field; Name passes a callback to SetProperty, and
        /// Nickname passes true, which raises UserConfigurationSaveNeeded.
        /// </summary>
        private class Person : BaseViewModel
        {
            private string name;
            public int Changes;

            public string Name
            {
                get => name;
                set => SetProperty(ref name, value, () => Changes++);
            }

            public string Nickname
            {
                get => name;
                set => SetProperty(ref name, value, true);
            }

            protected override void Dispose(bool disposing) { }
        }

        [Fact]
        public void SetPropertyRaisesOnlyOnChange()
        {
            var person = new Person();
            var raised = new List<string>();
            var saveNeeded = new List<string>();
            person.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            person.UserConfigurationSaveNeeded += (s, e) => saveNeeded.Add(e.PropertyName);

            person.Name = "Ann";
            // Assigning the same value again raises no event and skips the callback, so Changes
            // ends at 1.
            person.Name = "Ann";
            // Nickname writes the shared field, whose value differs, so it raises PropertyChanged
            // and, through its flag, the save-needed event.
            person.Nickname = "Annie";

            Assert.Equal(new[] { "Name", "Nickname" }, raised);
            Assert.Equal(new[] { "Nickname" }, saveNeeded);
            Assert.Equal(1, person.Changes);
        }

        private class Counted : Disposable
        {
            public int Disposals;

            protected override void Dispose(bool disposing)
            {
                // Counts only managed disposal, then lets the base class run its own dispose
                // logic.
                if (disposing) Disposals++;
                base.Dispose(disposing);
            }
        }

        [Fact]
        public void DisposeReleasesManagedResources()
        {
            var counted = new Counted();
            counted.Dispose();
            Assert.Equal(1, counted.Disposals);
        }

        [Fact]
        public void ComparersMatchByObjectId()
        {
            var id = Guid.NewGuid();
            // Builds ids that differ only in ObjectId, so the comparers are exercised on that
            // field alone.
            FQID Fqid(Guid objectId) => new FQID(EnvironmentManager.Instance.MasterSite.ServerId, Guid.Empty, null, FolderType.No, Kind.Camera) { ObjectId = objectId };
            var items = new[] { new Item(Fqid(id), "a"), new Item(Fqid(id), "b"), new Item(Fqid(Guid.NewGuid()), "c") };
            var addOns = new[] { new ImageViewerAddOn { CameraFQID = Fqid(id) }, new ImageViewerAddOn { CameraFQID = Fqid(id) } };

            // Items "a" and "b" share an ObjectId, so they count as one despite their different
            // names.
            Assert.Equal(2, items.Distinct(new ItemEqualityComparer()).Count());
            Assert.Single(addOns.Distinct(new ImageViewerAddOnEqualityComparer()));
        }
    }
}
