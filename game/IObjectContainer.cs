/*
 * Grid of RectTransforms indexed by x and y, with its width, height and step size.
 */
using UnityEngine;

public interface IObjectContainer
{
	RectTransform this[int x, int y] { get; }
	int Width { get; }
	int Height { get; }    
	float Step { get; }
}
