/*
 * Turns a chain of linked enemies into a lightning link the player breaks by swiping. InitConfig
 * allocates one LinkFx per segment and AmountOfMiddleLinks collider objects per segment.
 * ConfigLinkController lays them out between the enemies' LinkStart points, and Update feeds touch
 * raycast hits into HandleLinkCollider. A segment breaks when its colliders are touched in order,
 * either upward from the chain start or downward from the chain end, and a pause of half a second
 * rolls unfinished progress back. When every segment is broken the link hides and raises the link
 * broken event; the survived event hides it without breaking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class LinkController : MonoBehaviour
{
	public int AmountOfMiddleLinks;
	public GameObject LinkColliderPrefab;

	public GameObject LinkFxPrefab;

	public ParticleSystem FingerElectricity;

	[Space]
	public GameObject EndFx;
	public GameObject StartFx;

	private List<GameObject> _linkColliders;
	private List<LinkFx> _linkFxs;

	int _colliderAmount;
	/// <summary>
	/// ConfigLinkController sets the number of segments here, and the link hides once
	/// _segmentsBroken reaches it.
	/// </summary>
	int _totalSegments;
	int _segmentsBroken = 0;

	/// <summary>
	/// Direction of the current stroke: 0 means none yet, 1 means walking collider orders upward
	/// from the chain start, and -1 means walking downward from the chain end.
	/// </summary>
	int _wayToGo = 0;

	/// <summary>
	/// These hold the next collider order expected from each end; the down value starts at the last
	/// collider.
	/// </summary>
	int _currentOrderUp = -1;
	int _currentOrderDown = -1;

	private Ray ray;
	private RaycastHit[] hits;

	private bool _enableFingerPFX = false;
	private bool _suscribed;

	private Coroutine _resetHandle;

	/// <summary>
	/// Checkpoint of both orders, taken when a new stroke begins or a segment completes;
	/// ResetHandle restores it.
	/// </summary>
	private int _prevOrderUp;
	private int _prevOrderDown;

	private Coroutine _turnOffParticlesCo;

	/// <summary>
	/// Rebuilds the pools from scratch. Old instances are destroyed, then each of the links - 1
	/// segments gets AmountOfMiddleLinks colliders and one LinkFx child. For 3 links and 5 middle
	/// links that is 10 colliders and 2 effects. The loops start at Count, which is zero after the
	/// clear.
	/// </summary>
	public void InitConfig(int links)
	{
	    _enableFingerPFX = false;
		if(_linkColliders == null)
		{
			_linkColliders = new List<GameObject>();
		}
		else
		{
			foreach(var link in _linkColliders)
			{
				Destroy(link);
			}
			_linkColliders.Clear();
		}
		
		_colliderAmount = AmountOfMiddleLinks * (links - 1);
		
		for(int i = _linkColliders.Count; i < _colliderAmount; i++)
		{
			_linkColliders.Add(GameObject.Instantiate(LinkColliderPrefab));
		}

		if(_linkFxs == null)
		{
			_linkFxs = new List<LinkFx>();
		}
		else
		{
			foreach(var linkFx in _linkFxs)
			{
				Destroy(linkFx.gameObject);
			}
			_linkFxs.Clear();
		}

		for(int i = _linkFxs.Count; i < links - 1; i++)
		{
			GameObject linkFxObj = GameObject.Instantiate(LinkFxPrefab);
			linkFxObj.transform.parent = transform;
			_linkFxs.Add(linkFxObj.GetComponent<LinkFx>());
		}
	}

	void OnEnable()
	{
	   GameEvents.OnGameEnded += HideLink;
	}


	void OnDisable()
	{
	   GameEvents.OnGameEnded -= HideLink;
	}

	void OnDestroy()
	{
		if(_suscribed)
		{
			EnemyEvents.OnLinkSurvived -= LinkSurvived;
			EnemyEvents.OnLinkBroken -= LinkBroken;
		}
	}

	/// <summary>
	/// InitConfig must have run with siblings.Count + 1 links. Segment i uses _linkFxs[i] and the
	/// colliders from i * AmountOfMiddleLinks onward, and EndFx goes to the last pooled effect.
	/// Segment 0 joins the master to the first sibling, and segment i joins sibling i - 1 to
	/// sibling i. The events are subscribed once, until a survived or broken event clears the flag.
	/// </summary>
	public void ConfigLinkController(LinkEnemy master, List<LinkEnemy> siblings)
	{
		StartFx.SetActive(false);
		EndFx.SetActive(false);

		_wayToGo = 0;

		if(!_suscribed)
		{
			EnemyEvents.OnLinkSurvived += LinkSurvived;
			EnemyEvents.OnLinkBroken += LinkBroken;
			_suscribed = true;
		}

		_colliderAmount = AmountOfMiddleLinks * siblings.Count;

		_currentOrderUp = 0;
		_currentOrderDown = _colliderAmount - 1;

		//link master
		_linkFxs[0].Setup(master.LinkStart, siblings[0].LinkStart, 0);
		_totalSegments = 1;
		_segmentsBroken = 0;

		// Positions become offsets from the controller because CreateLink assigns them as
		// localPosition after parenting the collider to it.
		CreateLink(master.LinkStart.position - transform.position, siblings[0].LinkStart.position - transform.position, 0);

		//link the rest
		for(int i = 0; i < siblings.Count - 1; i++)
		{
			_linkFxs[i + 1].Setup(siblings[i].LinkStart, siblings[i + 1].LinkStart, i + 1);
			++_totalSegments;
			CreateLink(siblings[i].LinkStart.position - transform.position, siblings[i + 1].LinkStart.position - transform.position, i + 1);
		}

		StartFx.transform.position = _linkFxs[0].StartPosition;
		EndFx.transform.position = _linkFxs[_linkFxs.Count - 1].EndPosition;
	}

	public void EnableLink()
	{
		StartFx.SetActive(true);
		EndFx.SetActive(true);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Survival ends the link without breaking it. Effects and colliders are hidden, both events
	/// are dropped and the controller deactivates, so Update and touch handling stop.
	/// </summary>
	void LinkSurvived()
	{
		CrashlyticsLogger.Log("link survived 1");
		if(StartFx != null)
		{
			StartFx.SetActive(false);
		}

		if(EndFx != null)
		{
			EndFx.SetActive(false);
		}
		CrashlyticsLogger.Log("link survived 2");
		for(int i = 0; i < _colliderAmount; i++)
		{
			if(_linkColliders[i] != null)
				_linkColliders[i].SetActive(false);
		}

		if(_suscribed)
		{
			EnemyEvents.OnLinkSurvived -= LinkSurvived;
			EnemyEvents.OnLinkBroken -= LinkBroken;
			_suscribed = false;
		}
		CrashlyticsLogger.Log("link survived 3");

		gameObject.SetActive(false);
	}

	/// <summary>
	/// This only drops the subscriptions, so a later survived event no longer reaches this
	/// controller.
	/// </summary>
	void LinkBroken()
	{
		if(_suscribed)
		{
			EnemyEvents.OnLinkSurvived -= LinkSurvived;
			EnemyEvents.OnLinkBroken -= LinkBroken;
			_suscribed = false;
		}
	}

	/// <summary>
	/// Spreads AmountOfMiddleLinks colliders evenly from startPos to endPos, both ends included.
	/// With 5 middle links, lerpTime runs 0, 0.25, 0.5, 0.75, 1, and segment index 1 gets orders 5
	/// to 9, which are the orders HandleLinkCollider walks through.
	/// </summary>
	void CreateLink(Vector3 startPos, Vector3 endPos, int index)
	{
		for(int i = 0; i < AmountOfMiddleLinks; i++)
		{
			float lerpTime = (1.0f / (AmountOfMiddleLinks - 1)) * i;

			Vector3 target = Vector3.Lerp(startPos, endPos, lerpTime); //posición intermedia entre end y start

			int linkIndex = index * AmountOfMiddleLinks + i;

			GameObject linkObject = _linkColliders[linkIndex];

			linkObject.transform.parent = transform;
			linkObject.transform.localPosition = target;
			linkObject.GetComponent<LinkCollider>().ConfigureLinkCollider(linkIndex, index);
			linkObject.SetActive(true);
		}
	}

	/// <summary>
	/// Runs after 0.5 s without progress. It clears the direction and rolls both orders back to the
	/// checkpoint, so a half-swiped segment must be started again. Completed segments stay broken
	/// because completion moved the checkpoint.
	/// </summary>
	IEnumerator ResetHandle()
	{
		yield return new WaitForSeconds(0.5f); //seconds

		_wayToGo = 0;
		_currentOrderUp = _prevOrderUp;
		_currentOrderDown = _prevOrderDown;
	}

	/// <summary>
	/// Each progress hit restarts the timer, so the rollback fires only half a second after the
	/// last hit.
	/// </summary>
	void ScheduleReset()
	{
		if(_resetHandle != null)
		{
			StopCoroutine(_resetHandle);
		}
		_resetHandle = StartCoroutine(ResetHandle());
	}

	/// <summary>
	/// Advances at most one collider per end per call, and only for the collider whose order is
	/// exactly the expected one, so skipping a collider stalls the swipe. The direction gates keep
	/// a stroke going one way until the reset clears it.
	/// </summary>
	void HandleLinkCollider(LinkCollider lc)
	{
		if(_wayToGo == 0) //reset save - new input
		{
			_prevOrderUp = _currentOrderUp;
			_prevOrderDown = _currentOrderDown;
		}

		if(_wayToGo != -1)
		{
			if(_currentOrderUp == lc.LinkOrder)
			{
				ScheduleReset();

				_wayToGo = 1;
				_currentOrderUp++;

				// Example with 5 middle links: touching orders 0 to 4 moves the up order to 5, and
				// 5 % 5 == 0, so segment 0 breaks and the start marker jumps to its end.
				if(_currentOrderUp % AmountOfMiddleLinks == 0)//hit end
				{
					_prevOrderUp = _currentOrderUp;
					_linkFxs[lc.LinkSegment].Stop();
					EnemyEvents.LinkPartialBroken(lc.LinkSegment, true);
					StartFx.transform.position = _linkFxs[lc.LinkSegment].EndPosition;
					++_segmentsBroken;
				}
			}
		}

		if(_wayToGo != 1)
		{
			if(_currentOrderDown == lc.LinkOrder)
			{
				ScheduleReset();
				
				_wayToGo = -1;
				_currentOrderDown--;
				// Adding AmountOfMiddleLinks keeps the left operand non-negative when the order
				// falls to -1. Example with 5 middle links and 2 segments: touching 9 down to 5
				// leaves 4, and (4 + 5) % 5 == 4, so segment 1 breaks. Continuing down to 0 leaves
				// -1, and (-1 + 5) % 5 == 4, so segment 0 breaks.
				if((_currentOrderDown + AmountOfMiddleLinks) % AmountOfMiddleLinks == AmountOfMiddleLinks - 1)//hit start
				{
					_prevOrderDown = _currentOrderDown;
					_linkFxs[lc.LinkSegment].Stop();
					EnemyEvents.LinkPartialBroken(lc.LinkSegment, false);
					EndFx.transform.position = _linkFxs[lc.LinkSegment].StartPosition;
					++_segmentsBroken;
				}
			}
		}

		if(_segmentsBroken == _totalSegments) //All broken
		{
			HideLink();
		}
	}

	/// <summary>
	/// Also bound to the game ended event, so the link is torn down and the broken event is raised
	/// when a game ends as well as when every segment breaks.
	/// </summary>
	void HideLink()
	{
		if(_resetHandle != null)
		{
			StopCoroutine(_resetHandle);
		}
		StartFx.SetActive(false);
		EndFx.SetActive(false);
		EnemyEvents.LinkBroken();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// An index past the last segment returns Vector3.zero instead of throwing.
	/// </summary>
	public Vector3 GetLinkSartPosition(int index)
	{
		if (index < _linkFxs.Count)
		{
			return _linkFxs[index].StartPosition;
		}
		return Vector3.zero;
	}

	public Vector3 GetLinkEndPosition(int index)
	{
		if (index < _linkFxs.Count)
		{
			return _linkFxs[index].EndPosition;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// When the first touch is over UI, touch handling is skipped and the finger effect is only
	/// scheduled to switch off.
	/// </summary>
	public void Update()
	{
		if (!IsTouchingUI())
		{
			HandleTouchInput();

			if (_enableFingerPFX)
			{
				FingerElectricity.gameObject.SetActive(true);
				// The effect follows the last raycast origin, which after HandleTouchInput belongs
				// to the last touch processed; z is fixed at 50.
				FingerElectricity.gameObject.transform.position = new Vector3(ray.origin.x, ray.origin.y, 50.0f);
			}
			else
			{
				FingerElectricity.gameObject.SetActive(false);
			}
		}
		else
		{
			TurnOffParticles();
		}
	}

	bool IsTouchingUI()
	{
		var isTouching = false;

		// Only the first touch is checked; with no touches, the pointer never counts as over UI.
		if (Input.touchCount > 0)
		{
			isTouching = EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId);
		}

		return isTouching;
	}

	private void HandleMouseInput()
	{
		ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		hits = Physics.RaycastAll(ray, 11.0f); //distancia hasta 11
		for (int i = 0; i < hits.Length; i++) {
			var target = hits [i];

			var linkScript = target.collider.gameObject.GetComponent<LinkCollider>();

			if (linkScript != null)
			{
				HandleLinkCollider(linkScript);
			}
		}
	}

	/// <summary>
	/// Every touch is raycast up to 11 units and each LinkCollider hit goes to HandleLinkCollider,
	/// so one touch can advance several colliders in a frame. A hit anywhere this frame cancels a
	/// pending switch-off and shows the finger effect; no hit schedules the switch-off.
	/// </summary>
	private void HandleTouchInput()
	{
		if (Input.touchCount > 0)
		{
			LinkCollider _lastCol = null;

			foreach (Touch touch in Input.touches)
			{
				ray = Camera.main.ScreenPointToRay(touch.position);
				hits = Physics.RaycastAll(ray, 11.0f); //distancia hasta 11

				for (var i = 0; i < hits.Length; i++)
				{
					var target = hits [i];

					var linkScript = target.collider.gameObject.GetComponent<LinkCollider>();

					if (linkScript != null)
					{
						_lastCol = linkScript;
						HandleLinkCollider(linkScript);
					}
				}

				if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
				{
					TurnOffParticles();
				}
			}

			if(_lastCol != null)
			{
				if(_turnOffParticlesCo != null)
				{
					StopCoroutine(_turnOffParticlesCo);
					_turnOffParticlesCo = null;
				}
				_enableFingerPFX = true;
			}
			else
			{
				TurnOffParticles();
			}
		}
	}

	/// <summary>
	/// Keeps at most one pending switch-off, so the effect goes off 0.25 s after the first call;
	/// later calls while one waits do nothing.
	/// </summary>
	void TurnOffParticles()
	{
		if(_turnOffParticlesCo == null)
		{
			_turnOffParticlesCo = StartCoroutine(TurnOffParticlesCo());
		}
	}

	/// <summary>
	/// Clears the handle when done so that TurnOffParticles can start a new one.
	/// </summary>
	IEnumerator TurnOffParticlesCo()
	{
		yield return new WaitForSeconds(0.25f);
		_enableFingerPFX = false;
		_turnOffParticlesCo = null;
		yield return null;
	} 
}
