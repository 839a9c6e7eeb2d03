/*
 * Fills a dialog with localized title and body text and stores the callbacks for its two buttons,
 * so Config must run before Yes or No is clicked. Both buttons play the click sound, call
 * BFEventsGameFlow.Back and only then run their stored callback, which may be null.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using DarkTonic.MasterAudio;

namespace Midelio
{
	public class SmartDialog : MonoBehaviour 
	{
		public TextMeshProUGUI Title;
		public TextMeshProUGUI Description;
		public TextMeshProUGUI YesLabel;

		public HorizontalLayoutGroup Grid;
		System.Action _yesCallback;
		System.Action _noCallback;
		GameObject _noBtn;

		public string ClickSound = "boton";

		public void Config(string titleKey, string descriptionKey, System.Action yesCallback = null, System.Action noCallback = null, bool isOk = false)
		{
			Title.text = Localization.Get(titleKey);
			Description.text = Localization.Get(descriptionKey);

			_yesCallback = yesCallback;
			_noCallback = noCallback;

			if(isOk)
			{
				// Grid's second child is cached as the no button, and a later yes/no Config can
				// only show it again once it has been cached here.
				_noBtn = Grid.transform.GetChild(1).gameObject;
				_noBtn.SetActive(false);

				YesLabel.text = Localization.Get("ok");
			}
			else 
			{
				YesLabel.text = Localization.Get("yes");
				if(_noBtn != null)
				{
					_noBtn.SetActive(true);
				}
			}
		}

		public void ChangeDescription(string desc) 
		{
			Description.text = desc;
		}

		public void ChangeTitle(string title) 
		{
			Title.text = title;
		}

		public void Yes()
		{
			MasterAudio.PlaySound(ClickSound);

			BFEventsGameFlow.Back();
			
			if(_yesCallback != null)
				_yesCallback();
		}

		public void No()
		{
			MasterAudio.PlaySound(ClickSound);

			BFEventsGameFlow.Back();

			if(_noCallback != null)
				_noCallback();
		}
	}
}
