/*
 * Holds a jigsaw piece's outline parts as inspector-assigned objects: for each side a Bungle and a
 * Hollow shape, plus straight sides and corners. The controller picks a Create method from the
 * piece's grid position. Corner and side methods turn on one corner or side object, and every
 * method turns on one of the two shapes on each remaining edge, with true choosing Bungle. Nothing
 * here switches an object off, so successive calls add to what is already active.
 */
using UnityEngine;

public class PuzzleEmptySettings : MonoBehaviour
{
	/// <summary>
	/// One shape pair per edge, addressed by the side it sits on.
	/// </summary>
	[System.Serializable]
	public struct Inner
	{
		[UnityEngine.SerializeField]
		public InnerRotation Bottom;
		[UnityEngine.SerializeField]

		public InnerRotation Top;
		[UnityEngine.SerializeField]

		public InnerRotation Right;
		
		[UnityEngine.SerializeField]
		public InnerRotation Left;
	}

	/// <summary>
	/// The two alternative shapes of an edge; each method below turns on one of them per edge it
	/// handles.
	/// </summary>
	[System.Serializable]
	public struct InnerRotation
	{
		[UnityEngine.SerializeField]
		public GameObject Hollow;
		[UnityEngine.SerializeField]
		public GameObject Bungle;
	}

	/// <summary>
	/// Outline objects for a slot where two edges lie on the grid border.
	/// </summary>
	[System.Serializable]
	public struct Corner
	{
		[UnityEngine.SerializeField]
		public GameObject BottomRight;
		[UnityEngine.SerializeField]
		public GameObject BottomLeft;
		[UnityEngine.SerializeField]
		public GameObject TopRight;
		[UnityEngine.SerializeField]
		public GameObject TopLeft;
	} [System.Serializable]
	public struct Side
	{
		[UnityEngine.SerializeField]
		public GameObject Bottom;
		[UnityEngine.SerializeField]
		public GameObject Top;
		[UnityEngine.SerializeField]
		public GameObject Right;
		[UnityEngine.SerializeField]
		public GameObject Left;
	}
	
	/// <summary>
	/// Groups the inner shapes, sides and corners; PuzzleSetting reuses the same three structs for
	/// its bevel and mask sets.
	/// </summary>
	[System.Serializable]
	public struct PuzzleSettings
	{
		[UnityEngine.SerializeField]
		public PuzzleEmptySettings.Inner Inner;
		[UnityEngine.SerializeField]
		public PuzzleEmptySettings.Side Side;
		[UnityEngine.SerializeField]
		public PuzzleEmptySettings.Corner Corner;
	}

	public PuzzleEmptySettings.PuzzleSettings Settings;

	/// <summary>
	/// Corner piece: the corner object covers two edges and the other two get shapes. Example:
	/// (true, false) turns on Corner.TopLeft, Inner.Right.Bungle and Inner.Bottom.Hollow.
	/// </summary>
	public void CreateTopLeftAngle(bool right, bool bottom)
	{
		Settings.Corner.TopLeft.SetActive(true);
		
		if(right)
		{
			Settings.Inner.Right.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Right.Hollow.SetActive(true);
		}

		if(bottom)
		{
			Settings.Inner.Bottom.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Bottom.Hollow.SetActive(true);
		}
	}
	
	/// <summary>
	/// The controller passes the negated flag of the quest at the next column as left, and of the
	/// quest at the previous row as bottom.
	/// </summary>
	public void CreateTopRightAngle(bool left, bool bottom)
	{
		Settings.Corner.TopRight.SetActive(true);
		
		if(left)
		{
			Settings.Inner.Left.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Left.Hollow.SetActive(true);
		}
		if(bottom)
		{
			Settings.Inner.Bottom.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Bottom.Hollow.SetActive(true);
		}
	}
	
	public void CreateBottomRightAngle(bool left, bool top)
	{
		Settings.Corner.BottomRight.SetActive(true);
		
		if(left)
		{
			Settings.Inner.Left.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Left.Hollow.SetActive(true);
		}
		if(top)
		{
			Settings.Inner.Top.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Top.Hollow.SetActive(true);
		}
	}
	
	public void CreateBottomLeftAngle(bool right, bool top)
	{
		Settings.Corner.BottomLeft.SetActive(true);
		
		if(right)
		{
			Settings.Inner.Right.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Right.Hollow.SetActive(true);
		}
		if(top)
		{
			Settings.Inner.Top.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Top.Hollow.SetActive(true);
		}
	}
	

	/// <summary>
	/// Interior piece: no corner or side object, one shape on each of the four edges.
	/// </summary>
	public void CreatePuzzle(bool right, bool left, bool top, bool bottom)
	{
		if(top)
		{
			Settings.Inner.Top.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Top.Hollow.SetActive(true);
		}
		if(bottom)
		{
			Settings.Inner.Bottom.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Bottom.Hollow.SetActive(true);
		}
		if(right)
		{
			Settings.Inner.Right.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Right.Hollow.SetActive(true);
		}
		if(left)
		{
			Settings.Inner.Left.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Left.Hollow.SetActive(true);
		}
	}
	/// <summary>
	/// Edge pieces: the side object plus shapes on the other three edges.
	/// </summary>
	public void CreatePuzzleWithLeftSide(bool right, bool top, bool bottom)
	{
		Settings.Side.Left.SetActive(true);
		if(top)
		{
			Settings.Inner.Top.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Top.Hollow.SetActive(true);
		}
		if(bottom)
		{
			Settings.Inner.Bottom.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Bottom.Hollow.SetActive(true);
		}
		if(right)
		{
			Settings.Inner.Right.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Right.Hollow.SetActive(true);
		}
	}
	public void CreatePuzzleWithRightSide(bool left, bool top, bool bottom)
	{
		Settings.Side.Right.SetActive(true);
		if(top)
		{
			Settings.Inner.Top.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Top.Hollow.SetActive(true);
		}
		if(bottom)
		{
			Settings.Inner.Bottom.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Bottom.Hollow.SetActive(true);
		}
		if(left)
		{
			Settings.Inner.Left.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Left.Hollow.SetActive(true);
		}
	}
	public void CreatePuzzleWithTopSide(bool right, bool left, bool bottom)
	{
		Settings.Side.Top.SetActive(true);
		if(left)
		{
			Settings.Inner.Left.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Left.Hollow.SetActive(true);
		}
		if(bottom)
		{
			Settings.Inner.Bottom.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Bottom.Hollow.SetActive(true);
		}
		if(right)
		{
			Settings.Inner.Right.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Right.Hollow.SetActive(true);
		}
	}
	/// <summary>
	/// Parameter order here is right, top, left; the controller passes the negated flag of the
	/// quest at the next column third.
	/// </summary>
	public void CreatePuzzleWithBottomSide(bool right, bool top, bool left)
	{
		Settings.Side.Bottom.SetActive(true);
		
		if(top)
		{
			Settings.Inner.Top.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Top.Hollow.SetActive(true);
		}
		if(left)
		{
			Settings.Inner.Left.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Left.Hollow.SetActive(true);
		}
		if(right)
		{
			Settings.Inner.Right.Bungle.SetActive(true);
		} else
		{
			Settings.Inner.Right.Hollow.SetActive(true);
		}
	}
}
