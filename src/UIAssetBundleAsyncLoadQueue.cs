/*
 * Loads UI prefabs from asset bundles one at a time. EnqueueLoad queues a path with a callback,
 * and a coroutine started by the static constructor dequeues each entry, waits for its load and
 * passes the result to the callback.
 */
using System.Collections;
using System.Collections.Generic;

internal class UIAssetBundleAsyncLoadQueue
{
	public static bool IsLoading { get; private set; }

	private static Queue<KeyValuePair<string, System.Action<UnityEngine.GameObject>>> preloadQueue = new Queue<KeyValuePair<string, System.Action<UnityEngine.GameObject>>>();

	static UIAssetBundleAsyncLoadQueue()
	{
		CoroutineScheduler.RunCoroutine(PreloadQueueCoroutine());
	}

	public static void EnqueueLoad(string path, System.Action<UnityEngine.GameObject> callback)
	{
		KeyValuePair<string, System.Action<UnityEngine.GameObject>> pair = new KeyValuePair<string, System.Action<UnityEngine.GameObject>>(path, callback);
		preloadQueue.Enqueue(pair);
		IsLoading = true;
	}
	private static IEnumerator PreloadQueueCoroutine()
	{
		while (true)
		{
			// Each load waits while nothing is queued or while another bundle or level load is
			// running.
			while (preloadQueue.Count == 0 || GameAssetBundleManager.DoingAsyncLoad || GameLevelManager.IsLoading)
				yield return 0;
			KeyValuePair<string, System.Action<UnityEngine.GameObject>> toPreload = preloadQueue.Dequeue();
			AssetBundleLoadAssetOperation request = GameAssetBundleManager.LoadAsync<UnityEngine.GameObject>(AssetCategory.UI, toPreload.Key);
			yield return request;
			toPreload.Value(request.asset as UnityEngine.GameObject);
			// IsLoading clears only when the queue is empty after a callback.
			if (preloadQueue.Count == 0)
				IsLoading = false;
		}
	}
}
