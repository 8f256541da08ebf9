// Stands in for the engine's packages the lobby calls: Addressables (assets load from the run's StreamingAssets folder), Playables and Timeline (hold their asset), Spine's skeleton graphic (a type only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Playables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<T> : IEnumerator
    {
        public T Result { get; internal set; }

        public AsyncOperationStatus Status { get; internal set; }

        /// <summary>
        /// Every handle is done when it is returned, so yielding one never waits; Addressables'
        /// handles can still be running.
        /// </summary>
        public bool IsDone => true;

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => false;

        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => false;

        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode { None, UseFirst, Union, Intersection }

        private static string PathOf(object key) => Path.Combine(Application.streamingAssetsPath, key.ToString());

        /// <summary>
        /// A text asset is the file of that key under StreamingAssets; a missing file fails.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            object asset = null;
            // Any type other than TextAsset fails even when the file exists, where Addressables
            // resolves the key through its catalog.
            if (typeof(T) == typeof(TextAsset) && File.Exists(PathOf(key)))
                asset = new TextAsset(File.ReadAllText(PathOf(key))) { name = key.ToString() };
            return new AsyncOperationHandle<T> { Result = (T)asset, Status = asset != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed };
        }

        /// <summary>
        /// The stand-in has no asset bundles: no location gives an asset, and the list comes back empty.
        /// </summary>
        public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(IEnumerable keys, Action<T> callback, MergeMode mode)
        {
            return new AsyncOperationHandle<IList<T>> { Result = new List<T>(), Status = AsyncOperationStatus.Succeeded };
        }

        /// <summary>
        /// Does nothing, where Addressables lowers the asset's reference count and unloads it at
        /// zero.
        /// </summary>
        public static void Release<T>(T obj)
        {
        }

        public static AsyncOperationHandle<bool> CleanBundleCache(IEnumerable<string> catalogsIds = null)
        {
            return new AsyncOperationHandle<bool> { Result = true, Status = AsyncOperationStatus.Succeeded };
        }
    }
}

namespace UnityEngine.Playables
{
    public partial class PlayableAsset : ScriptableObject
    {
    }

    public enum DirectorWrapMode { Hold, Loop, None }

    public partial class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset { get; set; }
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineClip
    {
        public PlayableAsset asset { get; set; }
    }

    public class TrackAsset : PlayableAsset
    {
        public List<TrackAsset> childTracks { get; } = new List<TrackAsset>();

        public List<TimelineClip> clips { get; } = new List<TimelineClip>();

        public IEnumerable<TrackAsset> GetChildTracks() => childTracks;

        public IEnumerable<TimelineClip> GetClips() => clips;
    }

    public class TimelineAsset : PlayableAsset
    {
        public List<TrackAsset> rootTracks { get; } = new List<TrackAsset>();

        public IEnumerable<TrackAsset> GetRootTracks() => rootTracks;
    }
}

namespace Spine.Unity
{
    public partial class SkeletonGraphic : UnityEngine.UI.Graphic
    {
    }
}
