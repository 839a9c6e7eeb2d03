/*
 * Links scene objects to tutorial flow. Each BFTutorialTriggerConfig pairs a trigger moment
 * (enable, start, click, hover, panel shown or hidden, disable, destroy) with an action (start a
 * step, advance, skip) sent through BFEventsTutorial. TryTriggerAction can delay the action by
 * seconds or frames. Configs with ListenForRetriggers also run again when a stage is reported
 * ready or any tutorial completes, so a step requested too early can still start once the
 * controller reaches it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Midelio
{
	[System.Serializable]
	public class BFTutorialTriggerConfig
	{
		public string TutorialId;
		public string StepName;

		public TutorialTriggers Trigger;
		public TutorialAction Action;

		/// <summary>
		/// Seconds take priority over frames when both are non-zero.
		/// </summary>
		public float TriggerAfterSeconds;
		public int TriggerAfterFrames;

		/// <summary>
		/// Makes the component also re-fire this config on stage-ready and tutorial-completed
		/// events.
		/// </summary>
		public bool ListenForRetriggers = true;
	}

	public class BFTutorialTrigger : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler
	{

		public List<BFTutorialTriggerConfig> TriggerConfigs;

		/// <summary>
		/// Ensures the retrigger handlers are added at most once, however many configs ask for
		/// them.
		/// </summary>
		protected bool _suscribed;


		protected virtual void OnEnable()
		{
			BFEventsGameFlow.OnPanelHidden += PanelHidden;
			BFEventsGameFlow.OnPanelShown += PanelShown;

			if(TriggerConfigs != null)
			{
				foreach(var t in TriggerConfigs)
				{
					if(t.Trigger == TutorialTriggers.OnEnable)
					{
						TryTriggerAction(t);
					}

					if(t.ListenForRetriggers)
					{
						if(_suscribed == false)
						{
							BFEventsTutorial.OnStageIsReadyToStart += Retrigger;
							BFEventsTutorial.OnTutorialCompleted += OtherTutorialCompleted;
							_suscribed = true;
						}
					}
				}
			}
		}


		IEnumerator TriggerAfterSeconds(BFTutorialTriggerConfig cfg)
		{
			yield return new WaitForSeconds(cfg.TriggerAfterSeconds);
			TriggerAction(cfg);
		}


		/// <summary>
		/// Waits one frame per count, e.g. 2 runs the action two frames later.
		/// </summary>
		IEnumerator TriggerAfterFrames(BFTutorialTriggerConfig cfg)
		{
			for(int frames = 0; frames < cfg.TriggerAfterFrames; frames++)
			{
				yield return null;
			}
			TriggerAction(cfg);
		}

		protected virtual void OnDisable()
		{
			BFEventsGameFlow.OnPanelHidden -= PanelHidden;
			BFEventsGameFlow.OnPanelShown -= PanelShown;

			foreach(var t in TriggerConfigs)
			{
				if(t.Trigger == TutorialTriggers.OnDisable)
				{
					TryTriggerAction(t);
				}

				if(t.ListenForRetriggers)
				{
					// The guard lets the first retrigger config remove both handlers, matching the
					// single subscription made in OnEnable.
					if(_suscribed == true)
					{
						BFEventsTutorial.OnStageIsReadyToStart -= Retrigger;
						BFEventsTutorial.OnTutorialCompleted -= OtherTutorialCompleted;
						_suscribed = false;
					}
				}
			}
		}

		protected virtual void Retrigger(string tutorialId, string stepName)
		{
			int i = 0;
			foreach(var t in TriggerConfigs)
			{
				// Only configs for the exact tutorial and step that became ready run again.
				if(tutorialId.Equals(t.TutorialId) && stepName.Equals(t.StepName) && t.ListenForRetriggers)
				{
					TryTriggerAction(t);
				}
				i++;
			}
		}

		protected virtual void OtherTutorialCompleted(string tutorialId)
		{
			int i = 0;
			foreach(var t in TriggerConfigs)
			{
				// Runs every retrigger config whatever its tutorial ID; for StartStage the
				// controller still shows only the step it is currently on.
				if(t.ListenForRetriggers)
				{
					TryTriggerAction(t);
				}
				i++;
			}
		}

		protected virtual void OnDestroy()
		{
			foreach(var t in TriggerConfigs)
			{
				if(t.Trigger == TutorialTriggers.OnDestroy)
				{
					TryTriggerAction(t);
				}
			}
		}


		protected void PanelHidden(Panel panel, int panelId)
		{
			foreach(var t in TriggerConfigs)
			{
				// Only the panel whose PanelGO is this object counts.
				if(t.Trigger == TutorialTriggers.OnPanelHidden && panel.PanelGO == this.gameObject)
				{
					TryTriggerAction(t);
				}
			}
		}

		protected void PanelShown(Panel panel, int panelId)
		{
			foreach(var t in TriggerConfigs)
			{
				if(t.Trigger == TutorialTriggers.OnPanelShown && panel.PanelGO == this.gameObject)
				{
					TryTriggerAction(t);
				}
			}
		}

		protected virtual void Start()
		{
			
			foreach(var t in TriggerConfigs)
			{
				if(t.Trigger == TutorialTriggers.OnStart)
				{
					TryTriggerAction(t);
				}
			}
		}



		public virtual void TryTriggerAction(BFTutorialTriggerConfig cfg)
		{
			// Delays apply only to these trigger kinds; OnDisable, OnDestroy and OnEnter configs
			// run at once, ignoring the delay fields.
			if(cfg.Trigger == TutorialTriggers.OnClick || cfg.Trigger == TutorialTriggers.OnEnable || cfg.Trigger == TutorialTriggers.OnStart || cfg.Trigger == TutorialTriggers.OnPanelShown || cfg.Trigger == TutorialTriggers.OnPanelHidden)
			{
				if(cfg.TriggerAfterSeconds != 0f)
				{
					StartCoroutine(TriggerAfterSeconds(cfg));
					return;
				}
				if(cfg.TriggerAfterFrames != 0)
				{
					StartCoroutine(TriggerAfterFrames(cfg));
					return;
				}
			}
			TriggerAction(cfg);						
		}

		public virtual void TriggerAction(BFTutorialTriggerConfig cfg)
		{
			switch(cfg.Action)
			{
				case TutorialAction.StartStage:
				BFEventsTutorial.StartStage(cfg.TutorialId, cfg.StepName, this.gameObject);
				break;
				case TutorialAction.Next:
				BFEventsTutorial.Next(cfg.TutorialId, cfg.StepName);
				break;
				case TutorialAction.SkipTutorial:
				BFEventsTutorial.SkipTutorial(cfg.TutorialId);
				break;
			}
		}

		bool _mouseIn = false;

		/// <summary>
		/// OnMouseUp fires wherever the button is released, so the flag restricts clicks to
		/// releases while the pointer is over this object.
		/// </summary>
		void OnMouseUp()
		{
			if(_mouseIn)
			{
				foreach(var cfg in TriggerConfigs)
				{
					if(cfg.Trigger == TutorialTriggers.OnClick)
					{
						TryTriggerAction(cfg);
					}
				}
				_mouseIn = false;
			}
		}
			
		void OnMouseDown()
		{
			_mouseIn = true;
		}

		void OnMouseEnter()
		{
			_mouseIn = true;
		}

		void OnMouseExit()
		{
			_mouseIn = false;
		}

		public void OnPointerClick (PointerEventData eventData)
		{

			foreach(var cfg in TriggerConfigs)
			{
				if(cfg.Trigger == TutorialTriggers.OnClick)
				{
					TryTriggerAction(cfg);
				}
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			foreach(var cfg in TriggerConfigs)
			{
				if(cfg.Trigger == TutorialTriggers.OnEnter)
				{
					TryTriggerAction(cfg);
				}
			}
		}
	}
}
