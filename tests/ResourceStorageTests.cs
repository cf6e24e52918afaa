/*
 * Checks the resource storage end to end over a fresh temporary folder per test, holding the
 * packages ui and sounds as folders of text files plus a listed package with no folder. Time moves
 * only when a test calls UpdateProvider.Instance.Update(), so work queued by a load or GetAsset
 * runs on that call. Handles, package unloading, counters, the package collection and the update
 * queue are checked in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Elravan.Common;
using Elravan.Common.Resources;
using UnityEngine;
using Xunit;

// The storage and the update provider are shared statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elravan.Resources.Tests
{
    /// <summary>
    /// The storage as a game uses it, over package folders written to a temporary folder and the
    /// built-in asset Resources/greeting.txt beside the tests.
    /// </summary>
    public class ResourceStorageTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp folder keeps every test's packages apart; Dispose deletes
        /// it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly ResourceStorage _storage;

        public ResourceStorageTests()
        {
            // Work queued by an earlier test runs before this storage exists.
            UpdateProvider.Instance.Update();
            WriteAsset("ui", "logo", "Logo");
            WriteAsset("ui", "title", "Title");
            WriteAsset("sounds", "click", "Click");
            // ui lists lost, which has no file; sounds also lists logo and is kept loaded; missing
            // has no folder, so it can't be opened.
            _storage = new ResourceStorage(new JsonBundleProvider(_root, new StringBuilder(
                "[{\"Name\": \"ui\", \"Url\": \"ui\", \"Version\": 1, \"Md5\": \"\", \"Size\": 2048, \"Resources\": [\"logo\", \"title\", \"lost\"]}," +
                " {\"Name\": \"sounds\", \"Url\": \"sounds\", \"Version\": 1, \"Md5\": \"\", \"Size\": 10, \"Resources\": [\"click\", \"logo\"], \"Options\": {\"KeepLoaded\": true}}," +
                " {\"Name\": \"missing\", \"Url\": \"missing\", \"Version\": 1, \"Md5\": \"\", \"Size\": 0, \"Resources\": [\"gone\"]}]")));
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void BuildsTheStorageFromThePackageList()
        {
            // The listing is expected to contain logo : ui, so logo, listed in both ui and sounds,
            // resolves to ui.
            Assert.Contains("logo : ui", _storage.ToString());
            Assert.Equal(new[] { "logo", "title", "lost" }, _storage.GetBundleResourcesList("ui"));
            Assert.Equal(2048, _storage.GetBundleSize("ui"));
            Assert.Equal(Path.Combine(_root, "ui"), _storage.GetBundleUrl("ui"));
            Assert.Equal("sounds", _storage.GetBundleByResourceName("click"));

            // Once another storage is built it becomes the Instance, and the first storage's
            // listing is then expected to be empty.
            var second = new ResourceStorage(new JsonBundleProvider(_root, new StringBuilder("[]")));
            Assert.Same(second, ResourceStorage.Instance);
            Assert.Equal(string.Empty, _storage.ToString());
        }

        [Fact]
        public void LoadsAPackageOnTheNextTickForBothCallers()
        {
            var loaded = new List<string>();
            var progress = new List<float>();
            // Two callers for one package: both loaded callbacks run on the same tick, and
            // progress 1 is reported once, for the only caller that passed a progress callback.
            _storage.LoadBundle("ui", loaded.Add, (name, value) => progress.Add(value));
            _storage.LoadBundle("ui", loaded.Add, null);
            Assert.Empty(loaded);

            UpdateProvider.Instance.Update();
            Assert.Equal(new[] { "ui", "ui" }, loaded);
            Assert.Equal(new[] { 1f }, progress);
        }

        [Fact]
        public void AnUnknownOrMissingPackageFails()
        {
            Bundle failed = null;
            var loaded = new List<string>();
            _storage.BundleLoadError += bundle => failed = bundle;
            // A package name that isn't listed is expected to throw NullReferenceException at
            // once.
            Assert.Throws<NullReferenceException>(() => _storage.LoadBundle("nope", loaded.Add, null));

            // Its folder is absent, so opening fails on the tick, the error event gets the package
            // and the loaded callback never runs.
            _storage.LoadBundle("missing", loaded.Add, null);
            UpdateProvider.Instance.Update();
            Assert.Equal("missing", failed.Name);
            Assert.Empty(loaded);
        }

        [Fact]
        public void HandsAnAssetOverOnTheNextTickThenAtOnce()
        {
            string text = null;
            // The first handle has no asset yet, so its callback runs only on the next tick.
            _storage.Get<TextAsset>("logo").GetAsset(asset => text = asset.text);
            Assert.Null(text);
            UpdateProvider.Instance.Update();
            Assert.Equal("Logo", text);

            var second = _storage.Get<TextAsset>("logo");
            Assert.Equal("Logo", second.Asset.text);
            second.GetAsset(asset => text = null);
            UpdateProvider.Instance.Update();
            Assert.Equal("Logo", text);
        }

        [Fact]
        public void AFailedOrDisposedHandleRefusesGetAsset()
        {
            // lost is listed in ui but has no file: a null callback is rejected, and once the load
            // fails on the tick the handle refuses further requests as disposed.
            var lost = _storage.Get<TextAsset>("lost");
            Assert.Throws<ArgumentException>(() => lost.GetAsset(null));
            lost.GetAsset(asset => { });
            UpdateProvider.Instance.Update();
            Assert.Equal("Try to load disposed object", Assert.Throws<Exception>(() => lost.GetAsset(asset => { })).Message);
        }

        [Fact]
        public void ReadsABuiltInAssetAndCachesItsHandle()
        {
            // greeting is in no package, so it is read at once from the built-in folder, and the
            // same handle comes back while it is alive.
            var greeting = _storage.Get<TextAsset>("greeting");
            Assert.IsType<LocalResource<TextAsset>>(greeting);
            Assert.Equal("Hello", greeting.Asset.text);
            Assert.Same(greeting, _storage.Get<TextAsset>("greeting"));
            // Asking for the base Object type still yields the TextAsset, because the file reader
            // accepts any type a TextAsset can be assigned to.
            Assert.IsType<TextAsset>(_storage.Get<UnityEngine.Object>("greeting").Asset);

            greeting.Dispose();
            Assert.NotSame(greeting, _storage.Get<TextAsset>("greeting"));
        }

        [Fact]
        public void TheLastHandleUnloadsItsPackageUnlessKeptLoaded()
        {
            // Disposing logo's only tracked handle is expected to unload ui, so a new handle finds
            // no asset; sounds is kept loaded, so click stays.
            LoadedHandle("logo").Dispose();
            LoadedHandle("click").Dispose();
            Assert.Null(_storage.Get<TextAsset>("logo").Asset);
            Assert.NotNull(_storage.Get<TextAsset>("click").Asset);
        }

        [Fact]
        public void UnLoadBundleDisposesItsHandlesEvenWhenKeptLoaded()
        {
            var click = LoadedHandle("click");
            // UnLoadBundle unloads sounds despite KeepLoaded and empties the live handle as well.
            _storage.UnLoadBundle("sounds");
            Assert.Null(click.Asset);
            Assert.Null(_storage.Get<TextAsset>("click").Asset);
        }

        [Fact]
        public void UnloadUnusedDropsAssetsOnceTheirCountersAreCleared()
        {
            var logo = LoadedHandle("logo");
            var click = LoadedHandle("click");
            var greeting = _storage.Get<TextAsset>("greeting");
            // While counters are set, UnloadUnused keeps the tracked assets and the built-in
            // handle.
            _storage.UnloadUnused();
            Assert.NotNull(logo.Asset);
            Assert.Same(greeting, _storage.Get<TextAsset>("greeting"));

            // After ClearCounters, logo and the greeting handle are dropped, while click stays
            // because of KeepLoaded; Uninit then drops click as well.
            _storage.ClearCounters();
            _storage.UnloadUnused();
            Assert.Null(logo.Asset);
            Assert.NotNull(click.Asset);
            Assert.NotSame(greeting, _storage.Get<TextAsset>("greeting"));

            _storage.Uninit();
            Assert.Null(click.Asset);
        }

        [Fact]
        public void CollectsPackagesAndTheirAssetNames()
        {
            var ui = new RemoteBundle("ui", "ui", 1, "", new List<string> { "logo", "title" });
            var sounds = new RemoteBundle("sounds", "sounds", 1, "", new List<string> { "click", "logo" });
            // ui added twice is kept once; enumerated as strings, the collection yields asset
            // names in order, with logo only for ui, where it came first.
            var collection = new BundleCollection { ui, sounds, ui };
            Assert.Equal(2, collection.Count);
            Assert.Equal(new[] { ui, sounds }, (IEnumerable<Bundle>) collection);
            Assert.Equal("logo title click", string.Join(" ", (IEnumerable<string>) collection));
            Assert.Contains("logo : ui", collection.ToString());
            Assert.Equal(new[] { "logo", "title", "click" }, new List<string>((IEnumerable<string>) collection));

            Assert.True(collection.Remove(sounds));
            Assert.False(collection.Remove(sounds));
            Assert.False(collection.Contains("click"));
            Assert.True(collection.Contains("title"));
        }

        [Fact]
        public void UpdateRunsAQueuedActionOnceAndActionsQueuedMeanwhileOnTheNextTick()
        {
            var runs = 0;
            Action action = null;
            // On its first run the action queues itself again. Queued twice before a tick, it runs
            // once, and the copy queued during that tick waits for the next one, so runs goes 1,
            // then 2.
            action = () =>
            {
                runs++;
                if (runs == 1)
                    UpdateProvider.Instance.SubscribeUpdate(action, false);
            };
            UpdateProvider.Instance.SubscribeUpdate(action, false);
            UpdateProvider.Instance.SubscribeUpdate(action, false);
            UpdateProvider.Instance.Update();
            Assert.Equal(1, runs);
            UpdateProvider.Instance.Update();
            Assert.Equal(2, runs);
        }

        /// <summary>
        /// A handle whose asset has arrived, so that the package tracks it.
        /// </summary>
        private IResource<TextAsset> LoadedHandle(string name)
        {
            var handle = _storage.Get<TextAsset>(name);
            // A GetAsset call followed by one tick makes the package load the asset and track the
            // handle.
            handle.GetAsset(asset => { });
            UpdateProvider.Instance.Update();
            return handle;
        }

        private void WriteAsset(string bundle, string name, string text)
        {
            // Each package is a folder of asset text files; CreateDirectory does nothing when the
            // folder already exists.
            Directory.CreateDirectory(Path.Combine(_root, bundle));
            File.WriteAllText(Path.Combine(_root, bundle, name + ".txt"), text);
        }
    }
}
