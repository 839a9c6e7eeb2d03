/*
 * Moves a pooled object that shows a part icon from a start position to an end position, then
 * returns it to its pool. ConfigFlyingPartsAnimation must run first, because it supplies the
 * positions, delay, icon and pool that the coroutine and AnimationEnded read. StartAnimation waits
 * for the delay, replays the animator from its first frame and moves the object over one second.
 */
using System.Collections;
using System.Collections.Generic;
using Midelio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FlyingPartsAnimation : MonoBehaviour {

	public SpriteRenderer[] Parts;
    public Animator Anim;

    Vector3 _startPos;
    Vector3 _endPos;

    ObjectPool _pool;
    float _startDelay;

    public void ConfigFlyingPartsAnimation(Vector3 start, Vector3 end, float startDelay, string partName, ObjectPool pool) {
        transform.localScale = Vector3.one;
        _startDelay = startDelay;
        _pool = pool;
        _startPos = start;
        _endPos = end;

        Sprite partIcon = SAssetBundles.LoadPartIcon(partName, true);
        foreach (var item in Parts)
        {
            item.sprite = partIcon;
        }
    }

    Coroutine _startAnimationCo;
    public void StartAnimation() {
        // The stored coroutine handle blocks a second start until AnimationEnded clears it.
        if(_startAnimationCo == null)
            _startAnimationCo = StartCoroutine(StartAnimationCo());
    }

    IEnumerator StartAnimationCo() {
        yield return new WaitForSeconds(_startDelay);
        Debug.Log("<color=white>Flying parts: STARTED</color>");
        float animDuration = 1.0f;

        Anim.enabled = true;
        Anim.Play("FlyingPartsAnimation", 0, 0f);

        transform.position = _startPos;
        transform.DOMove(_endPos, animDuration).OnComplete(delegate {
            AnimationEnded();
        });
    }

    void AnimationEnded() {
        Debug.Log("<color=white>Flying parts: ENDED</color>");
        _startAnimationCo = null;
        _pool.PoolObject(gameObject, true);
    }
}
