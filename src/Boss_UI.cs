using UnityEngine;

public class Boss_UI : MonoBehaviour
{
	[HideInInspector]
	public float LifeLeft;
	[HideInInspector]
	public Sprite BossImage;

	private float _currentHp;
	private float _maxHp;

	private string _bossName;

	void OnEnable()
	{
		EnemyEvents.OnEnemyStatusChanged += EnemyHit;
	}

	void OnDisable()
	{
		EnemyEvents.OnEnemyStatusChanged -= EnemyHit;
	}

	public void ConfigBossUI(BaseLevelDTO dto)
	{
		// Get enemy boss name
		_bossName = dto.Enemies[0].Split(':')[0];
		// Load boss sprite
        this.BossImage = SAssetBundles.LoadEnemyIcon(_bossName);

		// init hp = 1
		LifeLeft = 1;
        
    }

	private void EnemyHit(EnemyStatusDTO statusDto)
	{
		if (statusDto.Name == _bossName)
		{
			// Life left = current life / max life
			LifeLeft = statusDto.CurrentValue / statusDto.TotalValue;
		}
	}

}
