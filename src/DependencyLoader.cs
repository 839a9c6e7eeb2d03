/*
 * Runs loading steps in dependency order, with at most ThingsToLoadAtTheSameTime running at once,
 * then leaves the loading scene. Start scans ThingsToLoad for steps whose dependency ids all
 * appear in ThingsDoneLoading. Each finished step reports back through OnFinishedLoading, moves to
 * the done list and queues its Triggers, and then another scan follows. When nothing is left,
 * either the first tutorial level plays or SceneToLoad opens.
 */
using System.Collections.Generic;
using System.Linq;
using Midelio;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DependencyLoader : MonoBehaviour
{
    public string SceneToLoad;
    public List<ILoadable> ThingsToLoad;

    public List<ILoadable> ThingsDoneLoading;

    /// <summary>
    /// With the default of 1, steps run strictly one after another.
    /// </summary>
    public int ThingsToLoadAtTheSameTime = 1;
    private int _thingsLoading;
    private bool _changingScene;

    // Use this for initialization
    private void Start()
    {
        _thingsLoading = 0;
        SeeIfThingsReadyToLoad();
    }

    /// <summary>
    /// Starts steps in list order and returns as soon as the cap is reached. Example: cap 2 with A,
    /// B and C all ready starts A and B, then returns at C.
    /// </summary>
    private void SeeIfThingsReadyToLoad()
    {
        for (var i = 0; i < ThingsToLoad.Count; i++)
        {
            if (_thingsLoading < ThingsToLoadAtTheSameTime)
            {
                var t = ThingsToLoad[i];

                if (AllDependenciesLoaded(t) && !t.IsLoading)
                {
                    // The loader subscribes before calling StartLoading, so the step's completion
                    // report is not missed.
                    t.OnFinishedLoading += SomethingFinished;
                    t.IsLoading = true;
                    t.StartLoading();

                    _thingsLoading++;
                }
            }
            else
            {
                return;
            }

        }

    }

    /// <summary>
    /// The id is matched against ThingsToLoad; the step is recorded as done, its Triggers are
    /// queued, and then it is removed.
    /// </summary>
    private void SomethingFinished(string id)
    {
        _thingsLoading--;
        var ld = ThingsToLoad.Where(il => il.Id == id).FirstOrDefault();
        ThingsDoneLoading.Add(ld);

        if(ld.Triggers != null && ld.Triggers.Count > 0)
        {
            AddDependenciesToThingsToLoad(ld);
        }


        ThingsToLoad.Remove(ld);
        // The rescan runs before the end check, so triggered steps just queued keep the list
        // non-empty and the scene change waits for them.
        SeeIfThingsReadyToLoad();
        CheckIfFinished();
    }

    private void AddDependenciesToThingsToLoad(ILoadable lodeable)
    {
        for(var i = 0; i < lodeable.Triggers.Count; i++)
        {
            var newTriggered = lodeable.Triggers[i];

            // A step triggered by several others is queued only once.
            if (!ThingsDoneLoading.Contains(newTriggered) && !ThingsToLoad.Contains(newTriggered))
            {
                //IT'S NOT LOADING
                newTriggered.IsLoading = false;
                ThingsToLoad.Add(newTriggered);
            }
        }
    }

    private void CheckIfFinished()
    {
        if (ThingsToLoad.Count == 0 && !_changingScene)
        {
            // This guard keeps the level or scene load from starting twice.
            _changingScene = true;

            // Until FTUE is completed, the tutorial level is played instead of SceneToLoad.
            if (!Singleton<MidelioTutorial>.Instance.IsCompleted("FTUE"))
            {
                BaseLevelDTO LevelInfo = Singleton<CLevels>.Instance.GetLevelForWorld(2, LevelDifficulty.FTUE, GameMode.TIME);
                // 40 IS THE ID OF THE FIRST TUTORIAL LEVEL
                LevelInfo.LevelIndex = 40;
                SPlayfab.PlayLevel(LevelInfo);

            }
            else
            {
                Singleton<BFHelpers>.Instance.LoadLevel(SceneToLoad, true);

            }
        }
    }

    /// <summary>
    /// Returns true only when every id in Dependencies matches the Id of a finished step; a step
    /// with no dependencies is ready at once.
    /// </summary>
    private bool AllDependenciesLoaded(ILoadable thingToLoad)
    {
        for (var i = 0; i < thingToLoad.Dependencies.Count; i++)
        {
            var d = ThingsDoneLoading.Where(il => il.Id == thingToLoad.Dependencies[i]).FirstOrDefault();

            if (d == null)
            {
                return false;
            }
        }

        return true;
    }

}
