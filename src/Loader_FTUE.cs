/*
 * Loads tutorial progression, then runs the inherited bundle and sprite atlas loading.
 */
using AssetBundles;
using Midelio;
using PlayFab;
using PlayFab.ClientModels;

public class Loader_FTUE : Loader_AssetBundles
{
    public override void StartLoading()
    {
        Singleton<MidelioTutorial>.Instance.LoadTutorialProgression();
        base.StartLoading();
    }
}
