/*
 * Counts a seconds value down in unscaled time, so it keeps running when the game's time scale is
 * changed or zero, and shows it on a label with an icon that can be swapped. SetEventValue arms
 * the countdown and stores a completion callback. Update refreshes the label once per interval
 * and, at a refresh where the value has reached zero, fires the callback once and stops.
 */
using System;
using Map;
using UnityEngine;
using UnityEngine.UI;
//**************************************************************************************************
// class EventCounter - счётчик для таймера в эвентик с картинкой
//**************************************************************************************************


public class EventCounter : MonoBehaviour
{
	private float _eventValue;
    /// <summary>
    /// Where to broadcast the value
    /// </summary>
    [SerializeField]
    [Tooltip("Where to broadcast the value")]
    private Text m_label;

    [SerializeField] 
    private Image m_icon;

    private Action _eventCompleted;
    private float nextTime;
    private int interval = 1;
    private bool _startEvent = true;
    
    void Update()
    {
        if (!_startEvent) return;
	    
        _eventValue -= Time.unscaledDeltaTime;
        
        if (Time.unscaledTime >= nextTime)
        {
            m_label.text = Misc.GetTime(_eventValue);
            nextTime += interval;

            if (_eventValue > 0) 
				return;
            
            if(_eventCompleted != null)
                _eventCompleted();
            
            _startEvent = false;
        }
    }

    public void SetEventValue(int seconds, Action complete)
    {
        _eventValue = seconds;
        m_label.text = Misc.GetTime(_eventValue);
        // Zero lets the first Update after arming refresh the label at once.
        nextTime = 0;
        _eventCompleted = complete;
        _startEvent = true;
    }
    
	public void SetEventIcon(Sprite _icon)
    {
        m_icon.overrideSprite = _icon;
    }
}
