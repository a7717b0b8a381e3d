// Stand-in of the Space Graphics Toolkit's cached search: all active components of a type, searched
// again once the cached list is older than the given seconds.
using UnityEngine;

public static class SGT_CachedFind<T> where T : Component
{
	static T[] cached;
	static float searchedAt;

	public static T[] All(float maxAge)
	{
		if (cached == null || Time.time - searchedAt >= maxAge || System.Array.Exists(cached, delegate(T c) { return !c; }))
		{
			cached = Object.FindObjectsOfType<T>();
			searchedAt = Time.time;
		}
		return cached;
	}
}
