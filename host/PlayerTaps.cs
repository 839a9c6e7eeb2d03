// The player's part of a run: taps each of the given buttons once, after it has been on screen
// for a moment (as a player taps "continue" when the story shows it). In a level and on the map it
// also plays: it taps what a shown tutorial stage offers to tap (its button, the cell its hand points
// at and Yes to the dialog that opens), after a moment, plays the level the map tutorial goes on in,
// breaks a link between enemies with a swipe, and otherwise smashes the enemies standing out of their
// holes (all but the good ones). Every tap is a finger on the screen where the object shows
// (down one frame, up the next), fed through the input stand-in.
using System.Collections.Generic;
using System.Linq;
using Midelio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class PlayerTaps : MonoBehaviour
    {
        public Button[] Buttons = new Button[0];
        public float SecondsBeforeTap = 0.5f;
        public bool PlaysTheLevel;

        private float?[] _shownSince;
        private readonly Dictionary<Component, float> _tutorialShownSince = new Dictionary<Component, float>();
        private readonly Queue<Touch[]> _finger = new Queue<Touch[]>();
        private bool _levelPlayed;

        private void Update()
        {
            if (_finger.Count > 0)
            {
                var touches = _finger.Dequeue();
                EngineLoop.Post(() => Input.SetTouches(touches));
                return;
            }
            if (_shownSince == null) _shownSince = new float?[Buttons.Length];
            for (var i = 0; i < Buttons.Length; i++)
            {
                var button = Buttons[i];
                if (button == null || !button.isActiveAndEnabled || !button.interactable)
                {
                    _shownSince[i] = null;
                    continue;
                }
                if (_shownSince[i] == null) _shownSince[i] = Time.time;
                if (Time.time - _shownSince[i].Value < SecondsBeforeTap) continue;
                Tap(button);
                Buttons[i] = null;
                return;
            }
            if (PlaysTheLevel) PlayLevel();
        }

        /// <summary>Where the object shows on the screen: the centre of a UI graphic's rectangle, else its position through the main camera.</summary>
        public static Vector2 ScreenPoint(GameObject target)
        {
            if (target.transform is RectTransform rect && target.GetComponent<Graphic>() != null && rect.GetComponentInParent<Canvas>() != null)
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                return (corners[0] + corners[2]) / 2f;
            }
            return Camera.main.WorldToScreenPoint(target.transform.position);
        }

        /// <summary>A finger taps the object where it shows: down one frame, up the next.</summary>
        private void Tap(Component target)
        {
            Debug.Log("[player] taps " + target.name);
            var at = ScreenPoint(target.gameObject);
            _finger.Enqueue(new[] { new Touch { position = at, phase = TouchPhase.Began } });
            _finger.Enqueue(new[] { new Touch { position = at, phase = TouchPhase.Ended } });
            _finger.Enqueue(new Touch[0]);
        }

        private void PlayLevel()
        {
            // What a shown tutorial stage asks to tap: the player reads it, then taps it.
            var targets = FindObjectsOfType<BFTutorialTrigger>().Where(t => (t.GetComponentInParent<BFTutorialStage>() != null || t.GetComponentInParent<FTUECharacters>() != null)
                && t.GetComponent<Graphic>() != null && t.TriggerConfigs.Any(c => c.Trigger == TutorialTriggers.OnClick)).Cast<Component>()
                // On the map: the cell a stage's hand points at, and Yes to the dialog it opens.
                .Concat(FindObjectsOfType<BuyCellState>().Where(stage => stage.Hand.activeInHierarchy).Select(stage => stage.Hand.GetComponent<Graphic>()))
                .Concat(FindObjectsOfType<SmartDialog>().Where(d => Singleton<MidelioTutorial>.Instance.IsAnyTutorialRunning).Select(d => d.Grid.transform.Find("Yes")))
                .ToList();
            // The map tutorial goes on in a level: the player plays the first world's first cell, once.
            var map = FindObjectOfType<CMap>();
            var level = map != null && !_levelPlayed && Singleton<MidelioTutorial>.Instance.Tutorials.Any(t => t.TutorialID == "MapFTUE" && t.CurrentStage == "FirstLinkFTUE")
                ? map.Worlds[0].Levels[0] : null;
            if (level != null) targets.Add(level);
            foreach (var gone in _tutorialShownSince.Keys.Where(k => !targets.Contains(k)).ToList()) _tutorialShownSince.Remove(gone);
            if (targets.Count > 0)
            {
                var target = targets[0];
                if (!_tutorialShownSince.ContainsKey(target)) _tutorialShownSince[target] = Time.time;
                if (Time.time - _tutorialShownSince[target] >= SecondsBeforeTap)
                {
                    _tutorialShownSince.Remove(target);
                    _levelPlayed |= target == level;
                    Tap(target);
                }
                return;
            }
            // A link between enemies is broken by a finger drawn along it.
            var link = FindObjectsOfType<LinkCollider>().Where(l => l.gameObject.activeInHierarchy).OrderBy(l => l.LinkOrder).ToList();
            if (link.Count > 0 && Time.timeScale > 0f)
            {
                Debug.Log("[player] swipes the link");
                var phase = TouchPhase.Began;
                foreach (var part in link)
                {
                    _finger.Enqueue(new[] { new Touch { position = ScreenPoint(part.gameObject), phase = phase } });
                    phase = TouchPhase.Moved;
                }
                _finger.Enqueue(new Touch[0]);
                return;
            }
            var soldier = FindObjectsOfType<Enemy>().FirstOrDefault(e => e.State == Enemy.EnemyState.STAYING && e.GetCurrentHealth() > 0f && e.Config != null && e.Config.Type != EnemyType.GOOD);
            if (soldier == null || Camera.main == null) return;
            Debug.Log("[player] smashes " + soldier.name);
            Tap(soldier);
        }
    }
}
