/*
 * Spawn hole drawn as a Spine trapdoor. Start places it and shows the first frame of the open
 * animation. Spawn events play open_ or close_ plus animationType and hold the last frame, and
 * only TrapdoorAnim is needed, not the splash skeletons.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class TrapdoorSpawnPosition : SpawnPosition
{
	public SkeletonAnimation TrapdoorAnim;
	
	public Vector3 TrapdoorLocalPosition = new Vector3(0, -2.68f, 0);

	public string animationType = "side";
    
    /// <summary>
    /// Unity calls this Start instead of SpawnPosition's, so the splash event hooks and water
    /// particle setup there do not run.
    /// </summary>
    void Start () 
	{
		TrapdoorAnim.transform.localPosition = TrapdoorLocalPosition;
		// Time 0 poses the skeleton at the first frame of the open animation.
		TrapdoorAnim.skeleton.PoseWithAnimation("open_"+animationType, 0);
	}

	public override void EnemySpawning(bool isAppearing, int holeId)
	{
		if (holeId == this.GetInstanceID() && TrapdoorAnim != null)
		{
			HoleAnimation(isAppearing);
		}
	}

	public override void HoleAnimation(bool isAppearing)
	{
		if(isAppearing)
		{
			var openTrack = TrapdoorAnim.state.SetAnimation(0, "open_"+animationType, false);			
			openTrack.TrackEnd = float.PositiveInfinity;

		} else {

			var closeTrack = TrapdoorAnim.state.SetAnimation(0, "close_"+animationType, false);
			closeTrack.TrackEnd = float.PositiveInfinity;

		}

	}

	public override void UpdateOrder()
	{
		// Same formula as the base: at order 979 the trapdoor gets 979, between mask 978 and front
		// splash 981, with the front splash at +2 rather than +3.
		int order = (int)(1000 + this.transform.localPosition.y * -10 - this.transform.localPosition.x);
		Mask.gameObject.GetComponent<SpriteRenderer>().sortingOrder = order - 1;        
		if (SplashFront != null) SplashFront.gameObject.GetComponent<MeshRenderer>().sortingOrder = order + 2;
		if (SplashBack != null) SplashBack.gameObject.GetComponent<MeshRenderer>().sortingOrder = order - 2;
		TrapdoorAnim.GetComponent<MeshRenderer>().sortingOrder = order;
	}
}
