/*
 * Drives a storage built from the package list bundles.json in the folder args[0]: it loads every
 * listed package, asks for each package's assets as text and prints them, reads the built-in asset
 * args[1], and finally hands every handle back and unloads what is unused. Each
 * UpdateProvider.Instance.Update() call stands for one frame, and callbacks queued by LoadBundle
 * and GetAsset fire on the next such call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Elravan.Common;
using Elravan.Common.Resources;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Elravan.Resources.Example
{
    /// <summary>
    /// Plays the engine, each UpdateProvider.Instance.Update() standing for a frame, and the game,
    /// which asks the storage for the assets of the package list in the folder given first and
    /// for the built-in asset named second.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The same StringBuilder feeds the provider and the list of package names read below.
            var content = new StringBuilder(File.ReadAllText(Path.Combine(args[0], "bundles.json")));
            var storage = new ResourceStorage(new JsonBundleProvider(args[0], content));
            Console.Write(storage);
            // Subscribed before any LoadBundle, so a package whose folder is missing is reported
            // on the first tick.
            storage.BundleLoadError += bundle => Console.WriteLine("Package " + bundle.Name + " can't be loaded");

            var bundleNames = new List<string>();
            foreach (var info in JArray.Parse(content.ToString()))
            {
                bundleNames.Add((string) info["Name"]);
            }
            foreach (var bundleName in bundleNames)
            {
                storage.LoadBundle(bundleName, name => Console.WriteLine(name + " loaded"),
                    (name, progress) => Console.WriteLine(name + " progress " + progress));
            }
            // Runs the package loads queued above; their loaded and progress callbacks print here.
            UpdateProvider.Instance.Update();

            var handles = new List<IResource<TextAsset>>();
            foreach (var bundleName in bundleNames)
            {
                foreach (var assetName in storage.GetBundleResourcesList(bundleName))
                {
                    var handle = storage.Get<TextAsset>(assetName);
                    handles.Add(handle);
                    if (handle.Asset != null)
                    {
                        Print(assetName, handle.Asset);
                    }
                    else
                    {
                        // The asset isn't loaded yet, so the callback waits for the tick at the
                        // next Update call.
                        handle.GetAsset(asset => Print(assetName, asset));
                    }
                }
            }
            UpdateProvider.Instance.Update();

            var builtIn = storage.Get<TextAsset>(args[1]);
            handles.Add(builtIn);
            Print(args[1], builtIn.Asset);

            foreach (var handle in handles)
            {
                handle.Dispose();
            }
            storage.ClearCounters();
            storage.UnloadUnused();
        }

        private static void Print(string name, TextAsset asset)
        {
            Console.WriteLine(name + ": " + asset.text);
        }
    }
}
