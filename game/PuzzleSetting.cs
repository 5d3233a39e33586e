/*
 * Extends the outline component with what a visible piece needs. It adds a RawImage background and
 * a SettingRoot that the controller hides while the piece's quest is incomplete. It also adds two
 * more sets of sides, corners and inner shapes, for bevels and for a mask. The CreateMask methods
 * mirror the base class's Create methods on the mask set, with the same flags in the same order,
 * and ApplyBackgroundMap shows one grid cell's share of a texture widened by the tab overhang.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleSetting : PuzzleEmptySettings
{
	/// <summary>
	/// Receives the shared screenshot texture; only its uvRect differs per piece.
	/// </summary>
	public RawImage Background;

	/// <summary>
	/// Bevel parts; the controller's CreateBevels switches these objects directly instead of going
	/// through methods here.
	/// </summary>
	[System.Serializable]
	public struct BevelSettings
	{
		[SerializeField]
		public PuzzleEmptySettings.Inner Inner;
		[SerializeField]
		public PuzzleEmptySettings.Side Side;
		[SerializeField]
		public PuzzleEmptySettings.Corner Corner;
	}

	/// <summary>
	/// Mask parts, switched on by the CreateMask methods below and by the controller's CreateMasks.
	/// </summary>
	[System.Serializable]
	public struct MaskSettings
	{
		[SerializeField]
		public PuzzleEmptySettings.Inner Inner;
		[SerializeField]
		public PuzzleEmptySettings.Side Side;
		[SerializeField]
		public PuzzleEmptySettings.Corner Corner;
	}

	[SerializeField]
	public BevelSettings BevelSetting;
	/// <summary>
	/// Toggled by the controller for quest completion; InitPuzzleMask and the neighbours' inner
	/// bevels read its active state.
	/// </summary>
	[SerializeField]
	public GameObject SettingRoot;
	[SerializeField]
	public MaskSettings MaskSetting;
	
	/// <summary>
	/// Corner mask: the corner object plus the two inner shapes, with true choosing Bungle.
	/// </summary>
	public void CreateMaskTopLeftAngle(bool right, bool bottom)
	{
		MaskSetting.Corner.TopLeft.SetActive(true);
		if (right)
		{
			MaskSetting.Inner.Right.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Right.Hollow.SetActive(true);
		}

		if (bottom)
		{
			MaskSetting.Inner.Bottom.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Bottom.Hollow.SetActive(true);
		}
	}

	public void CreateMaskTopRightAngle(bool left, bool bottom)
	{
		MaskSetting.Corner.TopRight.SetActive(true);
		if (left)
		{
			MaskSetting.Inner.Left.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Left.Hollow.SetActive(true);
		}

		if (bottom)
		{
			MaskSetting.Inner.Bottom.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Bottom.Hollow.SetActive(true);
		}
	}

	public void CreateMaskBottomRightAngle(bool left, bool top)
	{
		MaskSetting.Corner.BottomRight.SetActive(true);
		if (left)
		{
			MaskSetting.Inner.Left.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Left.Hollow.SetActive(true);
		}

		if (top)
		{
			MaskSetting.Inner.Top.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Top.Hollow.SetActive(true);
		}
	}

	public void CreateMaskBottomLeftAngle(bool right, bool top)
	{
		MaskSetting.Corner.BottomLeft.SetActive(true);
		if (right)
		{
			MaskSetting.Inner.Right.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Right.Hollow.SetActive(true);
		}

		if (top)
		{
			MaskSetting.Inner.Top.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Top.Hollow.SetActive(true);
		}
	}

	/// <summary>
	/// Interior mask with a shape on all four edges and no corner or side object.
	/// </summary>
	public void CreateMask(bool right, bool left, bool top, bool bottom)
	{
		if (top)
		{
			MaskSetting.Inner.Top.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Top.Hollow.SetActive(true);
		}

		if (bottom)
		{
			MaskSetting.Inner.Bottom.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Bottom.Hollow.SetActive(true);
		}

		if (right)
		{
			MaskSetting.Inner.Right.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Right.Hollow.SetActive(true);
		}

		if (left)
		{
			MaskSetting.Inner.Left.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Left.Hollow.SetActive(true);
		}
	} 
	
	/// <summary>
	/// Side masks: the side object plus three inner shapes; CreateMaskWithBottomSide takes right,
	/// top, left in that order.
	/// </summary>
	public void CreateMaskWithLeftSide(bool right, bool top, bool bottom)
	{
		MaskSetting.Side.Left.SetActive(true);
		if (top)
		{
			MaskSetting.Inner.Top.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Top.Hollow.SetActive(true);
		}

		if (bottom)
		{
			MaskSetting.Inner.Bottom.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Bottom.Hollow.SetActive(true);
		}

		if (right)
		{
			MaskSetting.Inner.Right.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Right.Hollow.SetActive(true);
		}
	}

	public void CreateMaskWithRightSide(bool left, bool top, bool bottom)
	{
		MaskSetting.Side.Right.SetActive(true);
		if (top)
		{
			MaskSetting.Inner.Top.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Top.Hollow.SetActive(true);
		}

		if (bottom)
		{
			MaskSetting.Inner.Bottom.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Bottom.Hollow.SetActive(true);
		}

		if (left)
		{
			MaskSetting.Inner.Left.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Left.Hollow.SetActive(true);
		}
	}

	public void CreateMaskWithTopSide(bool right, bool left, bool bottom)
	{
		MaskSetting.Side.Top.SetActive(true);
		if (left)
		{
			MaskSetting.Inner.Left.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Left.Hollow.SetActive(true);
		}

		if (bottom)
		{
			MaskSetting.Inner.Bottom.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Bottom.Hollow.SetActive(true);
		}

		if (right)
		{
			MaskSetting.Inner.Right.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Right.Hollow.SetActive(true);
		}
	}

	public void CreateMaskWithBottomSide(bool right, bool top, bool left)
	{
		MaskSetting.Side.Bottom.SetActive(true);

		if (top)
		{
			MaskSetting.Inner.Top.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Top.Hollow.SetActive(true);
		}

		if (left)
		{
			MaskSetting.Inner.Left.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Left.Hollow.SetActive(true);
		}

		if (right)
		{
			MaskSetting.Inner.Right.Bungle.SetActive(true);
		}
		else
		{
			MaskSetting.Inner.Right.Hollow.SetActive(true);
		}
	}
	
	/// <summary>
	/// Texture coordinates start at the bottom-left, so row 0 maps to the lowest strip and, because
	/// x is taken from the right, column 0 maps to the rightmost strip. The rect grows by the ear
	/// fraction on every side so the area under the tabs shows the adjacent part of the picture,
	/// which reaches past 0 or 1 at the grid border. Example: 4 rows, 5 columns, row 1, column 2,
	/// ears 0.02: x = 1 - 0.6 - 0.02 = 0.38, y = 0.25 - 0.02 = 0.23, size 0.24 x 0.29.
	/// </summary>
	public void ApplyBackgroundMap(Texture2D map, int row, int col, int maxRow, int maxCol, float puzzleEarUVWidth, float puzzleEarUVHeight)
	{
		var heightStep = 1f / maxRow;
		var widthStep = 1f / maxCol;
		Background.texture = map;
		var startPosX = 1f - widthStep * (col + 1) - puzzleEarUVWidth;
		var startPosY = row * heightStep - puzzleEarUVHeight;
		var width = widthStep + 2f * puzzleEarUVWidth;
		var height = heightStep + 2f * puzzleEarUVHeight;
		var uvRect = new Rect(startPosX, startPosY, width, height);
		Background.uvRect = uvRect;
	}
}
