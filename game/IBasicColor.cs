/*
 * Exposes a read-only base color for implementers.
 */
using UnityEngine;

public interface IBasicColor
{
	Color BasicColor { get; }
}
