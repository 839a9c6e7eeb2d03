/*
 * Flickers a black sprite over a layer: ConfigBlackOverlayFlash places it one sorting order below
 * the given one and scales it to 30. PlayShockAnim restarts a looping coroutine that, each
 * TotalTime, resets the sprite clear, waits, fades it to a random alpha and clears it again.
 * StopShockAnim halts both the loop and the tween and leaves the sprite clear.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BlackOverlayFlash : MonoBehaviour {

	public SpriteRenderer BlackLayer;
	private Coroutine _shockAnimCo;
	private Tweener _blackTween;

	[Space]
	public float TotalTime = .167F;
	public float DarkTime = .067F;
	public float MaxOpacity = 0.4F;
	public float MinOpacity = 0.2F;

	public void ConfigBlackOverlayFlash(string layerName, int layerOrder)
	{
		this.BlackLayer.sortingLayerName = layerName;
		this.BlackLayer.sortingOrder = layerOrder - 1;

		AdjustSizeToFill();
	}

	private void AdjustSizeToFill()
	{
		this.BlackLayer.transform.localScale = Vector3.one * 30;
	}

	public void PlayShockAnim()
	{
		StopShockAnim();

		_shockAnimCo = StartCoroutine(ShockAnimCo());
	}

	IEnumerator ShockAnimCo()
	{
		while (true)
		{
			// Killing the previous cycle's tween keeps two fades from driving the colour at once.
			if(_blackTween != null)
				_blackTween.Kill();

			this.BlackLayer.color = new Color(0, 0, 0, 0);
			float rnd = Random.Range(MinOpacity, MaxOpacity);

			// The fade waits TotalTime - DarkTime and then darkens over DarkTime, so it ends with
			// the cycle: with defaults, 0.1 s clear, then 0.067 s to an alpha in [0.2, 0.4].
			_blackTween = this.BlackLayer.DOColor(new Color(0, 0, 0, rnd), DarkTime)
												.SetDelay(TotalTime - DarkTime)
												.OnComplete(()=>{
													this.BlackLayer.color = new Color(0, 0, 0, 0);
												});


			yield return new WaitForSeconds(TotalTime);
		}		
	}

	public void StopShockAnim()
	{
		if(_shockAnimCo != null)
		{
			StopCoroutine(_shockAnimCo);
		}

		if(_blackTween != null)
			_blackTween.Kill();

		this.BlackLayer.color = new Color(0, 0, 0, 0);
	}
}
