/*
 * Loads a prefab from a named asset bundle through SAssetBundles.Load and places a copy under this
 * object. It then applies the configured local scale, local position and mesh renderer sorting
 * order, and can start a Spine animation. Instantiation can run from Awake, from Start, or from an
 * outside call.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using PlayFab;
using PlayFab.ClientModels;
using AssetBundles;
using DG.Tweening;

public class InstanciateFromAssetbundles : MonoBehaviour
{

    public string AssetBundleName;
    public string PrefabName;
    public Vector3 Scale = Vector3.one;
    public Vector3 Position = Vector3.zero;
    public int OrderInLayer;

    [Header("AnimConfig")]
    public string AnimName;
    public bool Loop;

    [Header("When To Instanciate")]
    public bool onAwake;
    public bool onStart;

    GameObject _instance;

    private void Awake()
    {
        if (onAwake)
        {
            Instanciate();
        }
    }

    private void Start()
    {
        if (onStart)
        {
            Instanciate();
        }
    }

    public GameObject Instanciate()
    {
        var baseObj = SAssetBundles.Load(AssetBundleName, PrefabName);
        _instance = Instantiate(baseObj, transform);
        _instance.transform.localScale = Scale;
        _instance.transform.localPosition = Position;
        // The loaded prefab must carry a MeshRenderer, and a SkeletonAnimation when AnimName is
        // set.
        _instance.GetComponent<MeshRenderer>().sortingOrder = OrderInLayer;
		if (!string.IsNullOrEmpty(AnimName))
		{
			_instance.GetComponent<SkeletonAnimation>().state.SetAnimation(0, AnimName, Loop);
		}
        return _instance;
    }

    /// <summary>
    /// Each Instanciate call overwrites _instance, so only the most recent copy is destroyed here.
    /// </summary>
    public void DeleteInstance()
    {
        if (_instance)
        {
            Destroy(_instance);
        }
    }
}
