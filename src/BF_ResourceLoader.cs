/*
 * Singleton cache over Resources.Load and Resources.LoadAll keyed by path: the first call for a
 * path loads and stores the result, and later calls return the stored value cast to the requested
 * type.
 */
using UnityEngine;

public class BF_ResourceLoader : Midelio.Singleton<BF_ResourceLoader>
{
    System.Collections.Hashtable _cache = new System.Collections.Hashtable();

    public T FetchResource<T>(string path) where T : Object 
    {
        if (_cache.ContainsKey(path)) 
        {
            return (T)_cache[path];
        }

        Object res = Resources.Load(path);

        // A path with no resource stores null, so later calls return null without trying to load
        // again.
        _cache.Add(path,res);

        return res as T;
    }

	public T[] FetchMultipleResource<T>(string path) where T : Object 
	{
		if (_cache.ContainsKey(path)) 
		{
			return (T[])_cache[path];
		}

		T[] res = Resources.LoadAll<T>(path);        
        
		_cache.Add(path,res);

		return res;
	}
}
