/*
 * Base component for one loading step: subclasses do their work in StartLoading and then call
 * FinishedLoading, which passes Id to the subscribed loader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class ILoadable : MonoBehaviour
{
    public string Id;
    public List<string> Dependencies;
    public List<ILoadable> Triggers;
    public Action<string> OnFinishedLoading;

    [HideInInspector]
    public bool IsLoading;

    public abstract void StartLoading();

    protected void FinishedLoading()
    {
        // With no subscriber, the completion report goes nowhere.
        if (OnFinishedLoading != null) OnFinishedLoading(Id);
    }
}
