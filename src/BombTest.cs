/*
 * Standalone loop for previewing the bomb effects: idle for 2 s, then play Explode with both
 * particle effects. The skeleton is hidden 0.167 s later, and the loop waits 2 s and repeats.
 */
using System.Collections;
using Midelio;
using DarkTonic.MasterAudio;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class BombTest : MonoBehaviour
{
	public SkeletonAnimation Anim;
	public BlowFishExplosion Explosion;
	public ParticleSystem Tiers;
	
	private void Start()
	{
		StartCoroutine(Test());
	}

	private IEnumerator Test()
	{
		// Runs until the object is disabled or destroyed, which stops its coroutines.
		while (true)
		{
			Anim.gameObject.SetActive(true);
			Explosion.gameObject.SetActive(false);
			Anim.state.SetAnimation(0, "Idle", true);
			yield return new WaitForSeconds(2);
			Anim.state.SetAnimation(0, "Explode", false);
			Tiers.Play();
			Explosion.gameObject.SetActive(true);
			Explosion.EmitParticles();
			yield return new WaitForSeconds(0.167f);
			Anim.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(2);
		}
	}
}
