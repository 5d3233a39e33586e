/*
 * Unity-serializable description of a finisher: an identifier and text keys, a camera position,
 * dialog lists for the start and the finish, a list of levels, a character number and a reward.
 * Nested types hold each part. Most reference-typed accessors replace a null field with an empty
 * array or a new object on first read and store it, so serialized data missing those parts still
 * yields usable values. FinisherId, TitleId, InfoId and CameraSetting are returned exactly as
 * stored.
 */
using System;
using UnityEngine;

namespace Game
{

	[Serializable]
	public class GameFinisherModel
	{
		[SerializeField] string _finisherId;
		[SerializeField] string _titleId;
		[SerializeField] string _infoId;
		[SerializeField] CameraPositionSetting _cameraSetting;
		[SerializeField] FinisherMinionDialog[] _finishDialog;
		[SerializeField] FinisherMinionDialog[] _startDialog;
		[SerializeField] FinisherLevel[] _finisherLevels;
		[SerializeField] int _character;
		[SerializeField] FinisherReward _finisherReward;
		/// <summary>
		/// The assignment happens inside the getter, so the first read of a missing reward stores a
		/// new FinisherReward, and later edits made through it persist.
		/// </summary>
		public FinisherReward Reward { get { return _finisherReward = _finisherReward ?? new FinisherReward(); } set { _finisherReward = value; } }

		public string FinisherId { get { return _finisherId; } set { _finisherId = value; } }
		public string TitleId { get { return _titleId; } set { _titleId = value; } }
		public string InfoId { get { return _infoId; } set { _infoId = value; } }
		public CameraPositionSetting CameraSetting { get { return _cameraSetting; } set { _cameraSetting = value; } }
		/// <summary>
		/// An absent dialog list reads as a stored zero-length array, so loops over it need no null
		/// check.
		/// </summary>
		public FinisherMinionDialog[] FinishDialog { get { return _finishDialog = _finishDialog ?? new FinisherMinionDialog[0]; } set { _finishDialog = value; } }
		public FinisherMinionDialog[] StartDialog { get { return _startDialog = _startDialog ?? new FinisherMinionDialog[0]; } set { _startDialog = value; } }
		public FinisherLevel[] FinisherLevels { get { return _finisherLevels = _finisherLevels ?? new FinisherLevel[0]; } set { _finisherLevels = value; } }
		public int Character { get { return _character; } set { _character = value; } }

		[Serializable]
		public class FinisherMinionDialog
		{
			[SerializeField] int _character;
			[SerializeField] string _localizationDialogId;

			public int Character { get { return _character; } set { _character = value; } }
			public string LocalizationDialogId { get { return _localizationDialogId; } set { _localizationDialogId = value; } }
		}

		[Serializable]
		public class FinisherLevel
		{
			[SerializeField] string _levelName;
			/// <summary>
			/// Null and empty names both come back as string.Empty; the field itself is left
			/// unchanged.
			/// </summary>
			public string LevelName { get { return string.IsNullOrEmpty(_levelName) ? string.Empty : _levelName; } set { _levelName = value; } }
		}

		/// <summary>
		/// Reward for the finisher: hammer, coin and start-bonus counts plus a decoration and a
		/// camera setting, the last two created on first read.
		/// </summary>
		[Serializable]
		public class FinisherReward
		{
			[SerializeField] DecorationSetting _decoration;
			[SerializeField] CameraSetting _camera;

			[SerializeField] int _hummerCount;
			public int HummerCount { get { return _hummerCount; } set { _hummerCount = value; } }

			[SerializeField] int _coinsCount;
			public int CoinsCount { get { return _coinsCount; } set { _coinsCount = value; } }

			[SerializeField] int _startBonusCount;
			public int StartBonusCount { get { return _startBonusCount; } set { _startBonusCount = value; } }

			public DecorationSetting Decoration { get { return _decoration ?? (_decoration = new DecorationSetting()); } set { _decoration = value; } }

			public CameraSetting Camera { get { return _camera ?? (_camera = new CameraSetting()); } set { _camera = value; } }

			/// <summary>
			/// Integer camera values; this is a separate type from CameraPositionSetting, which
			/// uses a float zoom and duration.
			/// </summary>
			[Serializable]
			public class CameraSetting
			{
				[SerializeField] int _positionX;
				[SerializeField] int _positionY;
				[SerializeField] int _pinch;
				[SerializeField] int _zoom;

				public int PositionX { get { return _positionX; } set { _positionX = value; } }
				public int PositionY { get { return _positionY; } set { _positionY = value; } }
				public int Pinch { get { return _pinch; } set { _pinch = value; } }
				public int Zoom { get { return _zoom; } set { _zoom = value; } }
			}

			[Serializable]
			public class DecorationSetting
			{
				[SerializeField] string _id;
				[SerializeField] float _scale;
				[SerializeField] float _shiftPositionX;
				[SerializeField] float _shiftPositionY;

				public float Scale { get { return _scale; } set { _scale = value; } }
				public string Id { get { return _id; } set { _id = value; } }
				public float ShiftPositionX { get { return _shiftPositionX; } set { _shiftPositionX = value; } }
				public float ShiftPositionY { get { return _shiftPositionY; } set { _shiftPositionY = value; } }
			}
		}

		/// <summary>
		/// Because this is a struct, CameraSetting returns a copy, and a default instance has every
		/// field zero; its fields are private and have no accessors in this type.
		/// </summary>
		[Serializable]
		public struct CameraPositionSetting
		{
			[SerializeField] int _cameraPositionX;

			[SerializeField] int _cameraPositionY;

			[SerializeField] float _cameraZoom;

			[SerializeField] float _cameraDuration;
		}
	}
}
