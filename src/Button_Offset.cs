using UnityEngine;
using UnityEngine.EventSystems;


public class Button_Offset : MonoBehaviour
{
	public Transform Target;
	public GameObject ThingToDisable;
    public float Offset;

    private bool _isHoldingDown;
	private bool _clicked;

	private bool _playSound = true;
	private EventTrigger.Entry _exitEntry;

	void OnPress(bool pressedDown)
	{
		if (pressedDown)
		{			
			Fix_Position_Click();
			_isHoldingDown = true;
		}
		else if(_isHoldingDown)
		{
			_playSound = true;
			Fix_Position_Release();
			_isHoldingDown = false;
		}		
	}

	// exit button off the button thing.
	// made this because the normal OnPress didn't detect when the mouse button was released and dragged somewhere else.
	void OnDragOut()
	{
		if (_isHoldingDown)
		{
			_playSound = false;
			Fix_Position_Release();
			_isHoldingDown = false;
		}
	}

	void OnEnable()
    {
        AddPointerExit();

    }

    private void AddPointerExit()
    {
        //connecting the pointer exit once; the trigger keeps it while the button is disabled
        if (_exitEntry != null) return;
        EventTrigger trigger = GetComponentInParent<EventTrigger>();
        
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerExit;
        entry.callback.AddListener((eventData) => { Fix_Position_Release(); });
        trigger.triggers.Add(entry);
        _exitEntry = entry;
    }


    public void Fix_Position_Click()
	{
		if(!_clicked){
			
			_clicked = true;

			if(Target != null)
				Target.localPosition = new Vector3 (Target.localPosition.x, Target.localPosition.y - Offset, Target.localPosition.z);

            if(ThingToDisable != null)
                ThingToDisable.SetActive(false);
		}
	}

	public void Fix_Position_Release()
	{
		if(_clicked){

            if (Target != null)
                Target.localPosition = new Vector3(Target.localPosition.x, Target.localPosition.y + Offset, Target.localPosition.z);

            if (ThingToDisable != null)
                ThingToDisable.SetActive(true);

			_playSound = true;
			_clicked = false;
		}
	}
}
