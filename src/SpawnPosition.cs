/*
 * Enemy spawn hole. Awake picks a random mask and matching hole sprite, and sets sorting orders
 * for holes that stay put. Start hooks the Spine splash events and caches the water particle
 * module. GameEvents.OnEnemySpawning drives HoleAnimation only for the hole whose instance ID is
 * sent, and subclasses override the spawn handler, the animation and the ordering.
 */
using UnityEngine;
using Spine.Unity;
using Midelio;
using Spine;
public class SpawnPosition : MonoBehaviour
{
    public Sprite[] Masks;
    public Sprite[] Holes;
    public Transform Mask;
    public SpriteMask MaskSprite;
    
    public SpriteRenderer HoleSprite;

    [HideInInspector]
    public ScreenDivision Division;
    [HideInInspector]
    public AutoScale AutoScale;

    public bool WillMove;

    public ParticleSystem Particles;
    public SkeletonAnimation SplashFront;
    public SkeletonAnimation SplashBack;

	private ParticleSystem _waterParticle;
	private ParticleSystem.MainModule _waterParticleMain;

	public GameObject WaterAnimPfx;

    private void OnEnable()
    {
        GameEvents.OnEnemySpawning += EnemySpawning;
    }

    private void OnDisable()
    {
        GameEvents.OnEnemySpawning -= EnemySpawning;
    }



	void Start()
	{
		if(SplashFront != null){
			SplashFront.state.Start += SplashStarts;
			SplashFront.state.End += SplashEnds;
		}

		if(WaterAnimPfx)
		{
			_waterParticle = WaterAnimPfx.GetComponent<ParticleSystem>();
			// MainModule is a handle into the particle system, so writes through this cached value
			// change the live system.
			_waterParticleMain = _waterParticle.main;
		}
	}

	void SplashStarts(TrackEntry anim)
	{
		// Resetting to the setup pose at start and end clears bone state left by the previous
		// splash.
		SplashFront.skeleton.SetToSetupPose();
	}

	void SplashEnds(TrackEntry anim)
	{
		SplashFront.skeleton.SetToSetupPose();
	}

    public virtual void EnemySpawning(bool isAppearing, int holeId)
    {
        // holeId must equal this component's GetInstanceID, and both splash skeletons must be
        // assigned.
        if (holeId == this.GetInstanceID() && SplashFront != null && SplashBack !=null)
        {
			HoleAnimation(isAppearing);
        }
    }

    public virtual void HoleAnimation(bool isAppearing)
    {
		if(isAppearing)
		{			
			if(WaterAnimPfx != null)
			{
				// Both sizes follow the hole's X scale, so at scale 0.5 the splash is 3.5 by 0.65.
				_waterParticleMain.startSizeX = 7f * this.transform.lossyScale.x;
				_waterParticleMain.startSizeY = 1.3f * this.transform.lossyScale.x;

				WaterAnimPfx.SetActive (true);
			}

			SplashFront.gameObject.SetActive(true);
			var track = SplashFront.state.SetAnimation(0, "splash front", false);
			track.TimeScale = 0.5f;
			// TimeScale 0.5 plays at half speed; an infinite TrackEnd keeps the track from ending,
			// so its last frame holds.
			track.TrackEnd = float.PositiveInfinity;

			SplashBack.gameObject.SetActive(true);
			var track2 = SplashBack.state.SetAnimation(0, "splash back", false);
			track2.TimeScale = 0.5f;
			track2.TrackEnd = float.PositiveInfinity;

		} else {
			if(WaterAnimPfx != null)
			{
				
				WaterAnimPfx.SetActive (false);
			}

			// Splash out!
			SplashFront.gameObject.SetActive(true);
			// Leaving plays only the front splash; SplashBack is left as it was.
			var track = SplashFront.state.SetAnimation(0, "Hide splash", false);
			track.TimeScale = 0.5f;
			track.TrackEnd = float.PositiveInfinity;
		}

    }


    private void HoleParticles(bool isAppearing)
    {
        if (Particles == null) return;

        if (isAppearing)
        {
            Particles.gameObject.SetActive(false);
            Particles.gameObject.SetActive(true);
        }
        else
        {
            Particles.gameObject.SetActive(false);
            Particles.gameObject.SetActive(true); 

        }
    }

    private void Awake()
    {
        if (Particles != null)
            Particles.gameObject.SetActive(false);
        
        AutoScale = this.GetComponent<AutoScale>();
        // Only holes that stay put get their sorting order set here.
        if (!WillMove)
        {
           UpdateOrder();
        }

            // One index picks both sprites, so Holes needs at least as many entries as Masks.
            int r = Random.Range(0, Masks.Length);
            MaskSprite.sprite = Masks[r];

            if (HoleSprite != null)
            {
                HoleSprite.sprite = Holes[r];
            }

      
    }

    public virtual void UpdateOrder()
    {
        // Lower and further-left holes sort in front: y = 2 and x = 1 give 979, so the mask gets
        // 978, the back splash 977 and the front splash 982.
        int order = (int)(1000 + this.transform.localPosition.y * -10 - this.transform.localPosition.x);
        Mask.gameObject.GetComponent<SpriteRenderer>().sortingOrder = order - 1;        
        if (SplashFront != null) SplashFront.gameObject.GetComponent<MeshRenderer>().sortingOrder = order + 3;
        if (SplashBack != null) SplashBack.gameObject.GetComponent<MeshRenderer>().sortingOrder = order - 2;
    }
}
