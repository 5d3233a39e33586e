using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Менеджер корутин.
/// </summary>
public class CoroutineManager : MonoSingleton<CoroutineManager>
{
	#region Definition
	
	/*
		Устанавливается линкованная корутина, 
		т.е. к уникальному объекту-ссыдке 
		привязывается корутина, коотору можно остановить, или проверить.
	*/
	
    public Dictionary<object, Coroutine> _coroutineMap = new Dictionary<object, Coroutine>();

	#endregion

	/// <summary>
	/// При перезагруке уровня всё обрубаем.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		// This calls the class's own StopAllCoroutines, which stops only coroutines registered in
		// the map.
		StopAllCoroutines();
	}
#region Working
    
	/// <summary>
	/// Проверка наличия корутины.
	/// </summary>
	/// <returns><c>true</c>, если корутина существует, <c>false</c> в противном случае.</returns>
	/// <param name="link">Объект-ссылка.</param>
	public bool HasCoroutine(object link)
	{
		return _coroutineMap.ContainsKey(link);
	}

	/// <summary>
	/// Получение корутины.
	/// </summary>
	/// <returns>Корутина.</returns>
	/// <param name="link">Объект-ссылка.</param>
	public Coroutine GetCoroutine(object link)
	{
		// Unknown links give null instead of throwing.
		if (!HasCoroutine(link)) return null;
		return _coroutineMap[link];
	}
    
	/// <summary>
	/// Запуск корутины, привязанной к объекту.
	/// </summary>
	/// <returns>Корутина.</returns>
	/// <param name="link">Объект-ссылка.</param>
	public Coroutine SetCoroutine(object link, IEnumerator en)
	{
		// One link owns at most one coroutine. Keys compare with Equals, so equal strings or boxed
		// numbers share an entry.
		StopCoroutine(link);
		
        Coroutine routine = null;
        bool finished = false;
        // A finished coroutine leaves the map, unless the link was given another one meanwhile.
        routine = StartCoroutine(RunLinked(en, () =>
        {
            finished = true;
            Coroutine current;
            if (routine != null && _coroutineMap.TryGetValue(link, out current) && ReferenceEquals(current, routine)) _coroutineMap.Remove(link);
        }));
        if (!finished) _coroutineMap[link] = routine;

		return routine;
	}

	private IEnumerator RunLinked(IEnumerator en, Action onFinished)
	{
		while (en.MoveNext()) yield return en.Current;

		onFinished();
	}
	
	/// <summary>
	/// Устанавливает прогрессивный процесс.
	/// </summary>
	/// <returns>The progression.</returns>
	/// <param name="link">Link.</param>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="onProgress">On progress.</param>
	/// <param name="onComplete">On complete.</param>
	public Coroutine SetProgression (object link,
									 float start, 
									 float end, 
									 float duration, 
									 Action<float> onProgress,
									 Action onComplete)
	{
		return SetCoroutine(link, ProgressionCoroutine(start, end, duration, onProgress, onComplete));
	}
	
	/// <summary>
	/// Остановить все корутины.
	/// </summary>
	public void StopAllCoroutines ()
	{
		// Keys are copied first because StopCoroutine removes entries during the loop.
		foreach(var link in _coroutineMap.Keys.ToList()) StopCoroutine(link);
	}
    
	/// <summary>
	/// Остановить корутину.
	/// </summary>
	/// <returns>Корутина.</returns>
	/// <param name="link">Объект-ссылка.</param>
	public void StopCoroutine(object link)
	{
        // Unknown links are ignored.
        if (!_coroutineMap.ContainsKey(link)) return;

        base.StopCoroutine(_coroutineMap[link]);
        _coroutineMap.Remove(link);
	}
	
	/// <summary>
	/// Остановка корутины.
	/// </summary>
	/// <param name="coroutine">Coroutine.</param>
	public void StopCoroutine(Coroutine coroutine)
	{
		// Linear search by value. Coroutines that are not registered are ignored.
		var link = _coroutineMap.Where(e => e.Value == coroutine)
					 			.Select(e => e.Key)
					 			.FirstOrDefault();

		if (link == null) return;
		
		StopCoroutine(link);
	}
	
#endregion

	#region Defaults
	
	/// <summary>
	/// Установка функции задержки.
	/// </summary>
	/// <returns>The delay.</returns>
	/// <param name="duration">Duration.</param>
	/// <param name="onComplete">On complete.</param>
	public Coroutine SetDelay (float duration, Action onComplete)
	{
	    // The completion removes the key before onComplete runs, so finished delays leave no
	    // entry. The cast explicitly picks the link overload.
	    string key = "Delay_" + UnityEngine.Random.value;

		return SetCoroutine(key, DelayCoroutine(duration, () => {
            StopCoroutine((object)key);
            onComplete();
        }));
	}
	
	#region Coroutine core
	
	/// <summary>
	/// Корутина задержки.
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="duration">Duration.</param>
	/// <param name="onComplete">On complete.</param>
	protected IEnumerator DelayCoroutine (float duration, Action onComplete)
	{
		// WaitForSeconds runs on scaled time.
		yield return new WaitForSeconds(duration);
		
		onComplete();
	}
	/// <summary>
	/// Корутина прогресса.
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="start">Start.</param>
	/// <param name="end">End.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="onProgress">On progress.</param>
	/// <param name="onComplete">On complete.</param>
	protected IEnumerator ProgressionCoroutine (float start, 
												float end, 
												float duration, 
												Action<float> onProgress,
												Action onComplete)
	{
		float progress = start;
		
		// Progress grows by 1 per duration, whatever end - start is. With start 0, end 2 and
		// duration 1, it takes 2 seconds.
		while (progress < end) 
		{
			onProgress(progress);
			
			progress += Time.deltaTime / duration;
			
			yield return null;
		}
		
		// Values below end are reported each frame, and then end is reported exactly once.
		onProgress(end);
		
		onComplete();
		
		// The coroutine ends one frame after onComplete.
		yield return null;
	}
	
	#endregion
	
	#endregion
}
