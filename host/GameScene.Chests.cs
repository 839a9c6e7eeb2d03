// "03 Game", the chests after a level: the game over's chests to pick from and the level up's chest
// (each a button that opens it), the panels that show what a chest holds, a chest won after the
// level (stored, opened, or opened for hard currency) and the questions asked on the way.
using System.Linq;
using Midelio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScene
    {
        /// <summary>The panels of the chests won after a level.</summary>
        private static void ChestPanels(PanelController panels)
        {
            panels.Panels.Add(Panel(IXTERELPanelNames.ChestOpenUI, EngineLoop.Prefab("ChestOpenUI", go =>
            {
                go.AddComponent<RectTransform>();
                Scenes.Ui(go.AddComponent<ChestOpen>()).TitleLabel.rectTransform.anchoredPosition = new Vector2(0f, 400f);
            })));
            panels.Panels.Add(Panel(IXTERELPanelNames.ChestFound, EngineLoop.Prefab("ChestFound", MapScene.ChestFound)));
            panels.Panels.Add(Panel(IXTERELPanelNames.AreYouSure, EngineLoop.Prefab("AreYouSure", go =>
            {
                go.AddComponent<RectTransform>();
                var dialog = Scenes.Ui(go.AddComponent<SmartDialog>());
                dialog.Grid.transform.localPosition = new Vector3(-150f, -400f, 0f);
                MapScene.ButtonAt(dialog.Grid.transform, "Yes", Vector2.zero, dialog.Yes);
                MapScene.ButtonAt(dialog.Grid.transform, "No", Vector2.zero, dialog.No);
                dialog.YesLabel.transform.SetParent(dialog.Grid.transform.GetChild(0), false);
            })));
        }

        /// <summary>The game over's three chests: a tap on one opens the level's chest.</summary>
        private static void GameOverChests(GameOver_UI gameOver)
        {
            var taps = new UnityAction[] { gameOver.OpenChest0, gameOver.OpenChest1, gameOver.OpenChest2 };
            gameOver.ChestsImages = taps.Select((tap, i) =>
                MapScene.ButtonAt(gameOver.WonPanel.transform, "Chest" + i, new Vector2((i - 1) * 300f, -200f), tap).GetComponent<Image>()).ToArray();
        }

        // The buttons' OpenChest(int) with the chest's number, as the inspector sets an argument (aimed at the panel's script).
        private static void OpenChest0(this GameOver_UI gameOver) => gameOver.OpenChest(0);
        private static void OpenChest1(this GameOver_UI gameOver) => gameOver.OpenChest(1);
        private static void OpenChest2(this GameOver_UI gameOver) => gameOver.OpenChest(2);

        /// <summary>The level up's chest: a tap opens it.</summary>
        private static void LevelUpChests(LevelUpPanel levelUp)
        {
            levelUp.ChestsImages = new[] { MapScene.ButtonAt(levelUp.PrizesPanel.transform, "Chest", new Vector2(0f, -200f), levelUp.OpenChest).GetComponent<Image>() };
        }
    }
}
