/*
 * Lets static code run coroutines on the instance set in Awake, calling an optional callback after
 * the coroutine finishes. An instance must already have woken in the scene.
 */
using UnityEngine;
using System.Collections;
using System;

public class StaticCoroutine : MonoBehaviour
{
	public static StaticCoroutine instance;

	private void Awake()
	{
		instance = this;
	}

	IEnumerator Perform(IEnumerator coroutine, Action onComplete = null)
	{

		onComplete = onComplete ?? delegate
		{
		};

		yield return StartCoroutine(coroutine);

		onComplete();
	}

	public static void DoCoroutine(IEnumerator coroutine, Action onComplete = null)
	{
		instance.StartCoroutine(instance.Perform(coroutine, onComplete));
	}
}
