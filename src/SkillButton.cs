/*
 * Skill button UI fed by Hammer_Damage.OnHammerIsReady. ConfigSkillUI keeps the player's hammer
 * and loads its active skill's icon. It hides the button instead in sheep-hunt events or when the
 * hammer has no active skill. The properties read cooldown state from the kept hammer, and clicks
 * forward to its UseSkill.
 */
using UnityEngine;

public class SkillButton : MonoBehaviour
{
    public float CooldownPercentage
    {
        get
        {
            // Reports 0 until a player hammer has been configured.
            if (_hammer != null)
            {
                return _hammer.GetSkillCooldownPercentage;             
            }
            return 0;
        }
    }

    public Color SkillIconColor
    {
        get
        {
            // Ready state returns full white; the flag makes AnimateSkillIcon run once per
            // transition off cooldown rather than on every read.
            if (_hammer != null && _hammer.GetSkillCooldownPercentage <= 0)
            {
                if(!_skillWentOffCdn){
                    AnimateSkillIcon();
                    _skillWentOffCdn = true;
                }
                return Color.white;
            }
            // Any read during cooldown re-arms the flag and returns white at half alpha.
            _skillWentOffCdn = false;
            Color c = Color.white;
            c.a = .5f;
            return c;
        }
    }

    [HideInInspector]
    public Sprite SkillSprite;

    private bool _skillWentOffCdn;
    private Hammer_Damage _hammer;

    private void AnimateSkillIcon()
    {
    }

    void OnEnable()
    {
        Hammer_Damage.OnHammerIsReady += ConfigSkillUI;
    }

    void OnDisable()
    {
        Hammer_Damage.OnHammerIsReady -= ConfigSkillUI;
    }

    /// <summary>
    /// Configs the skill, and only the player hammer has skill
    /// </summary>
    /// <param name="hammer">Hammer.</param>
    private void ConfigSkillUI(Hammer_Damage hammer)
    {
		var dto = GameController.Instance.Dto;
		
		// The cast to EventDTO only runs when LevelNumber is -1, because && short-circuits.
		if (dto.LevelNumber == -1 && ((EventDTO)dto).EventType==EventTypes.SHEEP_HUNT)
		{
			this.gameObject.SetActive(false);
			return;
		}
		
		// Non-player hammers raise the same event; they are ignored and leave the button as it is.
		if (!hammer.IsPlayerHammer) return;

        if (hammer.Active == null)
        {
            this.gameObject.SetActive(false);
            return;
        }

        _hammer = hammer;

        this.SkillSprite = SAssetBundles.LoadUIIcon(_hammer.Active.SkillModel.Img);
    }

    void OnClick()
    {
        UseSkill();
    }

    public void UseSkill()
    {
        _hammer.UseSkill();
    }
}
