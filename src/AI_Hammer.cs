/*
 * Drives a computer-controlled hammer. It builds its hammer stats from JSON in the level data
 * instead of the player's inventory, and it moves itself next to the target enemy before passing
 * each smash or hold to the Hammer base. ConfigAI must store the level data before ConfigureHammer
 * runs, because GetAIHammer reads its ExtraData.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class AI_Hammer : Hammer
{
    private BaseLevelDTO _dto;
    
    public override void Smash(Enemy e)
    {
        // Reposition hammer near enemy before smash
        transform.position = new Vector3(e.transform.position.x + HammerOffset.x * transform.localScale.x, e.transform.position.y + HammerOffset.y, 0);
        
        base.Smash(e);
    }

    public override void Hold(Enemy e, Vector2 pos)
    {
        // Reposition hammer near enemy before hold
        transform.position = new Vector3(e.transform.position.x + HammerOffset.x * transform.localScale.x, e.transform.position.y + HammerOffset.y, 0);
        
        base.Hold(e,pos);
    }
    
    public void ConfigAI(BaseLevelDTO dto)
    {
        _dto = dto;
    }

    protected override void ConfigureHammer()
    {
        Hammer_Instance h = GetAIHammer(_dto);
        _currentHammer = h;
        _hammerIsEnabled = true;
        HammerDmg.ConfigureHammer(h, false);
        ConfigHammerSkeleton();
    }

    private Hammer_Instance GetAIHammer(BaseLevelDTO dto)
    {
        AIData aiData = JsonUtility.FromJson<AIData>(dto.ExtraData);
        Hammer_Instance hamm = new Hammer_Instance();
        hamm.ItemId = aiData.HammerId;
        hamm.EarnedStars = aiData.EarnedStars;
        hamm.Level = aiData.Level;
        hamm.Awaken = aiData.Awaken;

        return hamm;
    }

    public void StartAlpha()
    {
        StartCoroutine(ApplyAlpha(TimeBeforeHide));
    }
    
}

[Serializable]
public class AIData
{
    public string HammerId;
    public int EarnedStars;
    public int Level;
    public bool Awaken;
}
