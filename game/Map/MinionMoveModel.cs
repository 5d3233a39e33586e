/*
 * Unity component holding one minion's inspector settings and the runtime movement state that the
 * move states read and change. The states change Minion's Row and Column in place, set State,
 * TouchLock and NumberObjectsPassed, and call UpdateDirection before each step. Direction,
 * PreviousFrame, the sprite prefix, the frame counts and the frame speed are kept here for
 * drawing. Minion and Target start at cell (0, 0), and State starts as Sleep.
 */
using UnityEngine;

namespace Map
{
	public class MinionMoveModel : MonoBehaviour
	{
		[Header("Minion main settings")]
		[SerializeField, Tooltip("Minion sprite")] private tk2dSprite _sprite;
		[SerializeField, Tooltip("Minion shadow sprite")] private tk2dSprite _shadow;

		[Space, Header("Minion move settings")]
		[SerializeField, Tooltip("Minion center deviation")] private Vector2 _deltaPosition;
		/// <summary>
		/// Range attributes only limit the inspector sliders. The states pass the min and max
		/// values to Random.Range as they are.
		/// </summary>
		[SerializeField, Tooltip("Maximum sleep time"), Range(0, 5)] private float _sleepMaxTime;
		[SerializeField, Tooltip("Minimum sleep time"), Range(0, 5)] private float _sleepMinTime;
		[SerializeField, Tooltip("Maximum sleep time"), Range(0, 1)] private float _workMaxTime;
		[SerializeField, Tooltip("Minimum sleep time"), Range(0, 1)] private float _workMinTime;
		[SerializeField, Tooltip("Maximum exit from house time"), Range(0, 1)] private float _exitMaxTime;
		[SerializeField, Tooltip("Minimum exit from house time"), Range(0, 1)] private float _exitMinTime;
		[SerializeField, Tooltip("Minion Travel speed"), Range(0, 1)] private float _travelSpeed;
		[SerializeField, Tooltip("Minion entry to the city speed"), Range(1, 10)] private float _entryToCitySpeed;
		[SerializeField, Tooltip("Number of travel objects"), Range(1, 20)] private int _numberTravelObjects;
		/// <summary>
		/// Serialized, so the inspector sets the starting value, and the states overwrite it
		/// through TouchLock while a tween runs.
		/// </summary>
		[SerializeField, Tooltip("Lock touch by user")] private bool _touchLock;
		[SerializeField, Tooltip("Lock go minion is house")] private bool _lockGoHome;
		
		[Space, Header("Minion drawing settings")]
		[SerializeField, Tooltip("Prefix sprite name")] private string _prefix;
		[SerializeField, Tooltip("Number of sprites for walking animation"), Range(0, 15)] private int _walkFramesCount;
		[SerializeField, Tooltip("Number of sprites for building animation"), Range(0, 15)] private int _buildFramesCount;
		[SerializeField, Tooltip("Number of sprites for talking animation"), Range(0, 15)] private int _talkFramesCount;
		[SerializeField, Tooltip("Frames per second"), Range(0, 15)] private float _frameSpeed;
		[SerializeField, Tooltip("Does the minion have animation work sprites?")] private bool _blockWork;
		[SerializeField, Tooltip("Spawn only from his house")] private bool _spawnFromHisHouse;

		public MinionMoveModel()
		{
			Minion = new BaseState.Cell(0, 0);
			Target = new BaseState.Cell(0, 0);
			State = MoveState.Sleep;
			// -1 is the value UpdateDirection resets to whenever the facing changes.
			PreviousFrame = -1;
		}
		
		/// <summary>
		/// The setter is private, but Cell's Row and Column are public, so the states move the
		/// minion by changing them in place.
		/// </summary>
		public BaseState.Cell Minion { get; private set; }
		public BaseState.Cell Target { get; set; }
		public MapObject TargetObject { get; set; }
		public MapObject HouseObject { get; set; }
		public MoveState State { get; set; }
		public MinionDirection Direction { get; set; }
		public int PreviousFrame { get; set; }
		public float CurrentFrame { get; set; }

		public bool TouchLock {
			get { return _touchLock; }
			set { _touchLock = value; }
		}

		public bool LockGoHome {
			get { return _lockGoHome; }
			set { _lockGoHome = value; }
		}

		public tk2dSprite Sprite {
			get { return _sprite; }
		}

		public tk2dSprite Shadow {
			get { return _shadow; }
		}

		public Vector2 DeltaPosition {
			get { return _deltaPosition; }
		}

		public float SleepMaxTime {
			get { return _sleepMaxTime; }
		}

		public float SleepMinTime {
			get { return _sleepMinTime; }
		}

		public float ExitMaxTime {
			get { return _exitMaxTime; }
		}

		public float ExitMinTime {
			get { return _exitMinTime; }
		}
		
		public float TravelSpeed {
			get { return _travelSpeed; }
		}

		public string Prefix {
			get { return _prefix; }
		}

		public int WalkFramesCount {
			get { return _walkFramesCount; }
		}
		
		public int BuildFramesCount {
			get { return _buildFramesCount; }
		}

		public int TalkFramesCount {
			get { return _talkFramesCount; }
		}

		public float FrameSpeed {
			get { return _frameSpeed; }
		}

		public bool BlockWork {
			get { return _blockWork; }
		}

		public int NumberTravelObjects {
			get { return _numberTravelObjects; }
		}
		
		/// <summary>
		/// ExitFromHouseState and GoHomeState reset this counter to 0.
		/// </summary>
		public int NumberObjectsPassed { get; set; }

		public float WorkMaxTime {
			get { return _workMaxTime; }
		}

		public float WorkMinTime {
			get { return _workMinTime; }
		}

		public bool SpawnFromHisHouse {
			get { return _spawnFromHisHouse; }
		}

		public string SpawnObjectIdentifier { get; set; }

		public float EntryToCitySpeed {
			get { return _entryToCitySpeed; }
		}

		/// <summary>
		/// deltaX is the column change and deltaY the row change. Zero on both keeps the current
		/// direction. With column 0, a positive row gives NorthWest and a negative row SouthEast.
		/// With a positive column, row 0 gives NorthEast, a positive row North and a negative row
		/// East. With a negative column, row 0 gives SouthWest, a positive row West and a negative
		/// row South.
		/// </summary>
		public void UpdateDirection(int deltaX, int deltaY)
		{
			MinionDirection newDirection = Direction;
			if (deltaX == 0)
			{
				if (deltaY > 0)
				{
					newDirection = MinionDirection.NorthWest;
				}else if (deltaY < 0)
				{
					newDirection = MinionDirection.SouthEast;
				}
			}else if (deltaX > 0)
			{
				if (deltaY == 0)
				{
					newDirection = MinionDirection.NorthEast;
				}
				else if (deltaY > 0)
				{
					newDirection = MinionDirection.North;
				}else
				{
					newDirection = MinionDirection.East;
				}
			}else
			{
				if (deltaY == 0)
				{
					newDirection = MinionDirection.SouthWest;
				}else if (deltaY > 0)
				{
					newDirection = MinionDirection.West;
				}else
				{
					newDirection = MinionDirection.South;
				}
			}

			// PreviousFrame is reset only on a real change, so repeated steps in one direction
			// keep their frame.
			if (newDirection == Direction)
			{
				return;
			}

			Direction = newDirection;
			PreviousFrame = -1;
		}

		/// <summary>
		/// Does the same for a direction given outright, as EntryToCityState does with SouthEast.
		/// </summary>
		public void UpdateDirection(MinionDirection newDirection)
		{
			if (newDirection == Direction)
			{
				return;
			}

			Direction = newDirection;
			PreviousFrame = -1;
		}

		public enum MoveState
		{
			InHouse,
			Travel,
			Work,
			Sleep,
			Talk,
			Meeting,
			Stand
		}

		public enum MinionDirection
		{
			North,
			NorthEast,
			East,
			SouthEast,
			South,
			West,
			SouthWest,
			NorthWest
		}
	}
}
