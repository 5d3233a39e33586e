/*
 * Fades a tk2d sprite's alpha from LowAlpha to HightAlpha, repeating until currentCount reaches
 * MaxCount. After each completed fade, Reset draws a new duration and delay from RandomTime and
 * RandomDelay and restarts through OnEnable. OnDisable resets the count and timing and stops
 * tweens on the sprite.
 */
using UnityEngine;

public class tk2dTweenAlpha : MonoBehaviour {


	public tk2dSprite sprite;
	public Vector2 RandomTime; 
	public Vector2 RandomDelay; 

	private float time;
	private float delay;

	public float LowAlpha;
	public float HightAlpha;

	public int MaxCount; 

	private int currentCount;

	void Awake()
	{
		tk2dTools.SetAlpha(sprite, 0);
	}

	public void Reset()
	{
		time = Random.Range(RandomTime.x, RandomTime.y);
		delay = Random.Range(RandomDelay.x, RandomDelay.y);

		tk2dTools.SetAlpha(sprite, LowAlpha);
	}

    void OnEnable()
    {
        // Uses != rather than <. With MaxCount 3, counts 0, 1 and 2 each start a fade, and count 3
        // stops.
        if(currentCount != MaxCount)
        Tween.Value(time, delay).From(LowAlpha).To(HightAlpha).OnUpdate((v) => {
            tk2dTools.SetAlpha(sprite, v);
            })
        .OnComplete(()=>{
            currentCount++;
            Reset();
            OnEnable();
            
        }).Start();
        
    }

    void OnDisable()
    {
        time = 1;
        delay = 0;
        currentCount = 0;
        Tween.Stop(sprite);
    }

}
