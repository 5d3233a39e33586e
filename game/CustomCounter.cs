/*
 * Feeds the counter a number pushed in from outside via SetValue.
 */
using Map;
using UnityEngine;

public class CustomCounter : Counter
{
	private int _newValue; 
	
	public void SetValue(int v)
	{
		_newValue = v;
	}

	protected override int GetValue()
	{
		return _newValue;
	}
}
