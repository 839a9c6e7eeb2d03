/*
 * Story-mode subclass of GameController that adds nothing of its own.
 */
using UnityEngine;

public class StoryGameController : GameController
{

}
