/*
 * Wraps an enumerator in a coroutine started on the owner and exposes the last value it yielded.
 */
using System.Collections;
using UnityEngine;

public class CoroutineWithData {
	public UnityEngine.Coroutine coroutine { get; private set; }
	public object result;
	private IEnumerator target;
	public CoroutineWithData(MonoBehaviour owner, IEnumerator target) {
		this.target = target;
		this.coroutine = owner.StartCoroutine(Run());
	}
	
	private IEnumerator Run() {
		while(target.MoveNext()) {
			// Saved before re-yielding, so result ends as the last yielded value.
			result = target.Current;
			yield return result;
		}
	}
}
