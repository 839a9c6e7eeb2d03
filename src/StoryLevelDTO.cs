using System;
using UnityEngine;
using Midelio;


[Serializable]
public class StoryLevelDTO : ISceneDTO
{
	public string[] Enemies;
    public float SecondsBetweenSpawns = 2F; // Time between whacks
	public float WhackStayMultiplier = 1; 
	public float WhackAppearTime = 0.3F; // Time that the whack takes to appear out of the hole
	public float WhackDisappearTime = 0.3F; // Time that the whack takes to disappear into the hole
	public int MaxWhacksAtSameTime = 3; // Max amount of whacks at same time
    public float SecondsBetweenSpecial = 10F;
}
