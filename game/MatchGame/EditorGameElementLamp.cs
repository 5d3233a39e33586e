/*
 * An editor lamp view whose Initialize only stores the model and marks the lamp initialized,
 * without calling the base Initialize.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
	public class EditorGameElementLamp : GameElementLampView
	{
		public override void Initialize(GameElementLamp lampModel)
		{
			m_ElementModel        = lampModel;

            m_isLampInitialized = true;
		}

	}
}
