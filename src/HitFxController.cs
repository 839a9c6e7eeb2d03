/*
 * Tints a skeleton slot for a short time when it is hit. It gives the slot its own copy of Mat
 * through the skeleton's custom slot materials, and caches one copy per slot name so that repeated
 * hits reuse it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

public class HitFxData {
    public Material Mat;
    public Slot Slot;
    public string Name;
}

public class HitFxController : MonoBehaviour {
    [SerializeField] public Color HitColor = new Color(0.5F, 0.5F, 0.5F, 1F);
    [SerializeField] public Color NormalColor = new Color(0F, 0F, 0F, 1F);
    [SerializeField] public float HitFXDuration = 0.2F;
    public Material DefaultMat;
    public Material Mat;
    private List<HitFxData> _cache;
    private SkeletonAnimation _anim;
    private Texture _tex;

    void Awake() {
        _cache = new List<HitFxData>();
        _anim = GetComponentInChildren<SkeletonAnimation>();
        _tex = GetComponentInChildren<MeshRenderer>().material.mainTexture;
    }

    /// <summary>
    /// Each call starts its own coroutine, so hits that overlap on the same slot share one material
    /// and each one sets the color in turn.
    /// </summary>
    public void AnimateHitFX(string slotName) {
        StartCoroutine(AnimateFX(slotName));
    }

    /// <summary>
    /// Clears the whole animation state. The slot name is not used.
    /// </summary>
    public void ResetSlot(string slotName) {
        _anim.ClearState();
    }

    private IEnumerator AnimateFX(string slotName) {
        HitFxData cache = FindCache(slotName);
        if (cache == null) {
            cache = SetUpSlot(slotName);
        }

        if (cache != null) {
            // The override stays in place after the flash, and later hits only change the copy's
            // color.
            _anim.CustomSlotMaterials[cache.Slot] = cache.Mat;
            cache.Mat.SetTexture("_MainTex", _tex);
            cache.Mat.SetColor("_AddColor", HitColor);
            yield return new WaitForSeconds(HitFXDuration);
            cache.Mat.SetTexture("_MainTex", _tex);
            cache.Mat.SetColor("_AddColor", NormalColor);
        }
    }

    /// <summary>
    /// Finds the slot by data name and clones Mat for it. When no slot has that name, it returns
    /// null and AnimateFX does nothing.
    /// </summary>
    private HitFxData SetUpSlot(string slotName) {
        foreach (Slot slot in _anim.skeleton.Slots) {
            if (slotName.Equals(slot.Data.Name)) {
                Material mat = new Material(Mat);
                HitFxData data = new HitFxData() { Name = slotName, Mat = mat, Slot = slot };
                _cache.Add(data);
                return data;
            }
        }
        return null;
    }

    private HitFxData FindCache(string name) {
        return _cache.Where(x => x.Name == name).FirstOrDefault();
    }
}
