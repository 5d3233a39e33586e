/*
 * Shows the turns left on turn-limited levels. Start hides both the turns and timer panels. For a
 * TurnsLimit level, it also writes the current count, remembers it and subscribes OnChange to the
 * controller's turn event. A rise in turns queues a turn effect, which Update releases one at a
 * time at least 0.05 seconds apart and which then sets the text. Drops, and changes to zero, are
 * written straight away. The timer panel is only ever hidden here.
 */
using System.Collections.Generic;
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
	public class TurnUIFormatter : MonoBehaviour
	{
		[Header("Turns fields")]
		[SerializeField] GameObject m_TurnsGO;
		[SerializeField] Text m_TurnsText;
		[SerializeField] Text m_TurnsTextOutline;

		[Header("Timer fields")]
		[SerializeField] GameObject m_TimerGO;
		[SerializeField] Text m_TimerText;
		[SerializeField] Text m_TimerTextOutline;

		int oldValue=0;
		[Tooltip("Root for score effect")]
        [SerializeField] Transform m_rootEffect;
        void Start()
		{
			m_TurnsGO.SetActive(false);
			m_TimerGO.SetActive(false);


			if(GameControllerBase.Instance.Type == GameObjectsFactory.LevelSettingsDescription.LevelType.TurnsLimit)
            {
				if(m_TurnsGO!=null)
				{
					if(m_TurnsText != null)
					{
						m_TurnsText.text = GameControllerBase.Instance.TurnsLeftLogic.ToString();
                        if(m_TurnsTextOutline != null)
                        {
                        	m_TurnsTextOutline.text = GameControllerBase.Instance.TurnsLeftLogic.ToString();
                        }

						// oldValue is the baseline OnChange compares against to tell a gain from a
						// loss.
						oldValue = GameControllerBase.Instance.TurnsLeftLogic;
                        GameControllerBase.Instance.OnTurnAction += OnChange;
						
                        m_TurnsGO.SetActive(true);
					}
				}
			}
		}
		

        void GenerateTurnEffect(int newValue){
	        var dustEffect = GameControllerBase.EffectController.CreateTurnEffect(m_rootEffect);

			// The queued effect keeps oldValue as it was when queued, but Update never reads it.
			var effect = new UIEffect.MagicEffect() {
				newValue = newValue,
				oldValue = oldValue,
				m_dustEffectGameObject = dustEffect.gameObject,
				UiEffect = dustEffect
			};
			
			
			effects.Enqueue(effect);
		}

		Queue<UIEffect.MagicEffect> effects = new Queue<UIEffect.MagicEffect>();


	    float timer;
        void Update() {
			
			if(effects.Count == 0)
				return;

			timer -= Time.deltaTime;

			if(timer >= 0)
				return;

			var item = effects.Dequeue();
			var uiEffect = item.UiEffect;

			item.m_dustEffectGameObject.SetActive(true);
			// Both values passed are newValue, so the effect shows the new total rather than the
			// number gained, unlike the dust counter.
			uiEffect.SetCountForPointEffect(item.newValue, item.newValue, m_TurnsTextOutline, m_TurnsText);

			timer = .05f;
		}
		
		void OnChange(int newValue)
		{
			if(GameControllerBase.Instance.Type == GameObjectsFactory.LevelSettingsDescription.LevelType.TurnsLimit)
            {
	            // For example, going from 3 to 8 turns queues an effect, while 8 to 7, or any
	            // change to 0, sets the text directly.
	            if (newValue != 0 && oldValue < newValue)
	            {
		            GenerateTurnEffect(newValue);
	            }
	            else
	            {
					m_TurnsText.text 		= newValue.ToString();
					if(m_TurnsTextOutline != null)
					{
						m_TurnsTextOutline.text 		= newValue.ToString();
					}
	            }
				
				// oldValue is updated on every change, including queued gains, so two quick gains
				// are each compared with the value just before them.
				oldValue                = newValue;
				
				
			}
		}
	}
}
