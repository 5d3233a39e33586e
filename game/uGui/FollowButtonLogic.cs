/*
 * Drives an on-screen button that points toward a map object while that object is outside the 3D
 * camera's view. StartFollowing sets the button's sprites for a type, activates it and hooks its
 * click to a locked camera zoom onto the object; each frame, Update projects the object to
 * viewport space and, when it is off-screen, pins the button inside a margin of the parent rect
 * and turns the arrow toward it. StopFollowing, which also runs on enable and destroy, deactivates
 * the object.
 */
using Game;
using Map;
using Map.Minions;
using Quests;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace uGui
{
    public class FollowButtonLogic : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Follow button " )]
        private Button _followButton;

        [SerializeField]
        [Tooltip("Arrow for following object")]
        private Image _arrowImage;

        /// <summary>
        /// Margin kept between the button and the parent rect's edges, as a fraction of the rect's
        /// height; see GetButtonPosition.
        /// </summary>
        [SerializeField]
        [Tooltip("Camera border offset")]
        [Range(0, 1)]
        private float _offsetCof;

        [Header("Button setting")]
        [Space]
        [SerializeField]
        [Tooltip("Question Sprite")]
        private Sprite _followQuestion;

        [SerializeField]
        [Tooltip("Exclamation Sprite")]
        private Sprite _followExclamation;

        [SerializeField]
        [Tooltip("Backgroung for Star or Puzzle Sprite")]
        private Sprite _followStarOrPuzzle;

        [SerializeField]
        [Space]
        [Tooltip("Question Arrow Sprite")]
        private Sprite _followQuestionArrow;

        [SerializeField]
        [Tooltip("Exclamation Arrow Sprite")]
        private Sprite _followExclamationArrow;

        [SerializeField]
        [Space]
        [Tooltip("")]
        private Image _starImage;

        [SerializeField]
        [Tooltip("")]
        private Text _starProgressText;

        [SerializeField]
        [Space]
        [Tooltip("")]
        private Image _puzzleImage;

        [Header("Zoom setting")]
        [SerializeField]
        public float followZoomPinch;

        /// <summary>
        /// Subtracted from the followed object's world position to get the zoom target.
        /// </summary>
        [SerializeField]
        private Vector3 deltaPos;

        public bool IsFollowing { get; private set; }

        private GameObject _followingObject;

        private FollowingButtonType _currentType;

        /// <summary>
        /// Set in OnDestroy so StartFollowing does nothing once this object is being destroyed.
        /// </summary>
        private bool m_ApplicationIsQuitting = false;

        private GraphicRaycaster _graphicRaycaster;

        private void Update()
        {
            if (!IsFollowing)
            {
                return;
            }

            var position = Singleton<Game.Main>.Instance.camera3D.WorldToViewportPoint(_followingObject.transform.position);

            // Viewport coordinates from 0 to 1 on both axes mean the object is on screen; the
            // button is then left where it was rather than moved.
            if (position.x >= 0 && position.x <= 1 && position.y >= 0 && position.y <= 1)
            {
                return;
            }

            _followButton.image.rectTransform.anchoredPosition = GetButtonPosition(position);
            _arrowImage.transform.parent.rotation = Quaternion.Euler(new Vector3(0, 0, GetArrowAngle(position)));
        }

        /// <summary>
        /// Clamps the viewport point into a margin and scales it to the parent rect, x by the
        /// rect's width and y by its height. The x margin is _offsetCof times height over width, so
        /// both margins equal _offsetCof times the rect's height in units. For a 1000 by 500 rect
        /// and _offsetCof 0.1, x is clamped to 0.05..0.95 and y to 0.1..0.9; an object at (1.3,
        /// 0.5) lands at (950, 250).
        /// </summary>
        private Vector3 GetButtonPosition(Vector3 objectPosition)
        {
            var rect = (RectTransform)transform.parent.transform;

            var canvasHeight = rect.rect.width;
            var canvasWidth = rect.rect.height;

            var heightOffset = _offsetCof;
            var widthOffset = heightOffset * canvasWidth / canvasHeight;

            var newVector = new Vector3(Mathf.Clamp(objectPosition.x, widthOffset, 1 - widthOffset),
                Mathf.Clamp(objectPosition.y, heightOffset, 1 - heightOffset), 0);

            return new Vector2(newVector.x * canvasHeight, newVector.y * canvasWidth);
        }

        /// <summary>
        /// Maps an off-screen viewport point to an arrow rotation in degrees, 0, 90, 180 or 270
        /// beyond an edge and 45, 135, 225 or 315 beyond a corner, with the first matching check
        /// winning. For example (-0.2, 0.5) gives 180 and (1.4, 1.2) gives 45; a point matching no
        /// check gives 0.
        /// </summary>
        private static int GetArrowAngle(Vector3 objectPosition)
        {
            if (objectPosition.x < 0 && objectPosition.y > 0 && objectPosition.y < 1)
            {
                return 180;
            }

            if (objectPosition.x > 1 && objectPosition.y > 0 && objectPosition.y < 1)
            {
                return 0;
            }

            if (objectPosition.y > 1 && objectPosition.x > 0 && objectPosition.x < 1)
            {
                return 90;
            }

            if (objectPosition.y < 1 && objectPosition.x > 0 && objectPosition.x < 1)
            {
                return 270;
            }

            if (objectPosition.x < 0 && objectPosition.y > 1)
            {
                return 135;
            }

            if (objectPosition.x > 1 && objectPosition.y > 1)
            {
                return 45;
            }

            if (objectPosition.x < 0 && objectPosition.y < 0)
            {
                return 225;
            }

            if (objectPosition.x > 1 && objectPosition.y < 0)
            {
                return 315;
            }

            return 0;
        }

        public void StartFollowing(GameObject followingObject, FollowingButtonType type)
        {
            if (m_ApplicationIsQuitting)
            {
                return;
            }

            // A call while already following is ignored, even for a different object, until
            // StopFollowing runs.
            if (IsFollowing)
            {
                return;
            }

            if (followingObject == null)
            {
                return;
            }

            InitImage(type);

            // Activation comes before IsFollowing is set: if this enables the object, OnEnable
            // calls StopFollowing, which returns early only because IsFollowing is still false.
            gameObject.SetActive(true);
            _followingObject = followingObject;

            IsFollowing = true;

            // Clearing first keeps repeated StartFollowing calls from stacking several zoom
            // handlers on the button.
            _followButton.onClick.RemoveAllListeners();
            _followButton.onClick.AddListener(() =>
            {
                WindowsLocker.Lock(0);
                TouchLocker.Lock();

                // With the raycaster off the button takes no further clicks while the zoom runs;
                // it, the window lock and the touch lock are released together in the OnComplete
                // callback.
                _graphicRaycaster.enabled = false;

                Singleton<CharacterPhrasesManager>.Instance.ForceShutUp();

                // The position is read at click time, so the zoom targets where the object is at
                // that moment.
                var followingObjectPosition = _followingObject.transform.position;
                var newPos = followingObjectPosition - deltaPos;
                Singleton<Map.Map>.Instance.mapPanZoom.ZoomTo(followZoomPinch, newPos).OnComplete(
                    () =>
                    {
                        WindowsLocker.Unlock();
                        TouchLocker.Unlock();
                        _graphicRaycaster.enabled = true;
                    });
            });
        }

        private void InitImage(FollowingButtonType type)
        {
            // The raycaster is fetched lazily here, before any early return, and it must exist
            // before the click handler is used.
            if (_graphicRaycaster == null)
            {
                _graphicRaycaster = _followButton.GetComponent<GraphicRaycaster>();
            }

            // Same-type calls skip the setup, except Star and Puzzle, which are rebuilt each time;
            // for Star this refreshes the progress text.
            if (_currentType == type && type != FollowingButtonType.Star && type != FollowingButtonType.Puzzle)
            {
                return;
            }

            switch (type)
            {
                // None changes neither the sprites nor _currentType.
                case FollowingButtonType.None:
                    break;
                case FollowingButtonType.Question:
                    _currentType = FollowingButtonType.Question;
                    _followButton.image.sprite = _followQuestion;
                    _starImage.gameObject.SetActive(false);
                    _puzzleImage.gameObject.SetActive(false);
                    _arrowImage.sprite = _followQuestionArrow;
                    break;
                case FollowingButtonType.Exclamation:
                    _currentType = FollowingButtonType.Exclamation;
                    _followButton.image.sprite = _followExclamation;
                    _starImage.gameObject.SetActive(false);
                    _puzzleImage.gameObject.SetActive(false);
                    _arrowImage.sprite = _followExclamationArrow;
                    break;
                case FollowingButtonType.Star:
                    _currentType = FollowingButtonType.Star;
                    _followButton.image.sprite = _followStarOrPuzzle;
                    _starImage.gameObject.SetActive(true);
                    _starProgressText.text = GetStarCompleteText();
                    _puzzleImage.gameObject.SetActive(false);
                    _arrowImage.sprite = _followExclamationArrow;
                    break;
                case FollowingButtonType.Puzzle:
                    _currentType = FollowingButtonType.Puzzle;
                    _followButton.image.sprite = _followStarOrPuzzle;
                    _starImage.gameObject.SetActive(false);
                    _puzzleImage.gameObject.SetActive(true);
                    _arrowImage.sprite = _followExclamationArrow;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// Returns completed over total levels of the current quest, such as 2/5 for 2 done of 5,
        /// or an empty string when the quest singleton, its manager or the current quest is null.
        /// </summary>
        private string GetStarCompleteText()
        {
            var game = Singleton<GameQuestsSingleton>.Instance;
            if (game == null || game.QuestsManager == null)
            {
                return string.Empty;
            }

            var quest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
            if (quest == null)
            {
                return string.Empty;
            }
            return string.Format("{0}/{1}", quest.DoneLevelsCount, quest.Levels.Count);
        }

        public void StopFollowing()
        {
            if (!IsFollowing)
            {
                return;
            }

            // Deactivating the object also stops Unity calling Update, so no per-frame projection
            // runs while idle.
            gameObject.SetActive(false);
            IsFollowing = false;
        }

        private void OnEnable()
        {
            // Each enable starts from a stopped state; StartFollowing relies on the ordering noted
            // there.
            StopFollowing();
        }

        private void OnDestroy()
        {
            StopFollowing();
            m_ApplicationIsQuitting = true;
        }

        public enum FollowingButtonType
        {
            None,
            Question,
            Exclamation,
            Star,
            Puzzle
        }
    }
}
