/*
 * Updates the magic dust counter. A zero value is written straight to both texts, while any other
 * change creates a dust effect and queues it. Update releases queued effects one at a time, at
 * least 0.2 seconds apart, activating each one and passing it the new total, the gained amount and
 * the two counter texts.
 */
using System.Collections.Generic;
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


namespace MatchGame
{
	public class MagicDustUIFormatter : MonoBehaviour
	{

		[Tooltip("points text"),SerializeField] Text m_points;
		[Tooltip("bcg of points text"),SerializeField] Text m_pointsOutline;
		[Tooltip("Root for score effect")]
        [SerializeField] Transform m_rootEffect;

		public void UpdatePoints(int oldValue, int newValue)
		{
		    // Zero skips the queue, so a reset appears immediately.
		    if (newValue == 0)
		    {
				m_pointsOutline.text = newValue.ToString();
				m_points.text        = newValue.ToString();
		        return;
		    }
		        
		    GenerateDustEffect(oldValue, newValue);
		}

	    float timer;

		private void GenerateDustEffect(int oldValue, int newValue){
	        var dustEffect = GameControllerBase.EffectController.CreateDustEffect(m_rootEffect);

			var effect = new UIEffect.MagicEffect() {
				newValue = newValue,
				oldValue = oldValue,
				m_dustEffectGameObject = dustEffect.gameObject,
				UiEffect = dustEffect
			};
			
			
			effects.Enqueue(effect);
		}

		Queue<UIEffect.MagicEffect> effects = new Queue<UIEffect.MagicEffect>();

		void Update() {
			
			if(effects.Count == 0)
				return;

			timer -= Time.deltaTime;

			// The timer only counts down while effects are waiting, so the first effect after an
			// idle period still waits out the remaining gap.
			if(timer >= 0)
				return;

			var item = effects.Dequeue();
			var uiEffect = item.UiEffect;

			item.m_dustEffectGameObject.SetActive(true);
			// For example, going from 40 to 55 passes 55 as the end value and 15 as the amount
			// shown on the effect.
			uiEffect.SetCountForPointEffect(item.newValue, item.newValue - item.oldValue, m_pointsOutline, m_points);

			timer = .2f;
		}
	}
}
