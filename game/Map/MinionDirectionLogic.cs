/*
 * Picks and animates a minion's sprite each frame from the state and facing stored in a shared
 * MinionMoveModel. LateUpdate turns the move state into an action (walk, tap or work) and the
 * eight-way direction into a front or back side plus a horizontal flip. It then builds a sprite
 * name from prefix, action, side and frame index, and sets it only when the whole-number frame
 * changes. The frame counter lives on the model: it is reset whenever the state changes and
 * advances by FrameSpeed times delta time, wrapped by the current state's frame count.
 * LookAtBuilding turns the minion one step toward a map object through the model.
 */
using UnityEngine;

namespace Map
{
    /// <summary>
    /// Basic class to control minion look direction
    /// </summary>
    public class MinionDirectionLogic : MonoBehaviour
    {
        /// <summary>
        /// Shared with the move logic: this component reads State, Direction, Prefix and frame
        /// counts from it, and writes CurrentFrame, PreviousFrame and the sprite back.
        /// </summary>
        [SerializeField]
        protected MinionMoveModel MinionMoveModel;

        //Not moving, idle, tapped
        private enum SpriteAction
        {
            /// <summary>
            /// Member names, not values, go into sprite names, because string.Format calls ToString
            /// on the enum, so renaming a member changes which sprites are looked up.
            /// </summary>
            work    = 0,
            walk    = 1,
            tap     = 2,
        }

        //From the front, from the back
        private enum SpriteSide
        {
            front    = 0,
            back     = 1,
        }

        /// <summary>
        /// Starts false and is set only by Unity's visibility callbacks, so LateUpdate does nothing
        /// until the renderer first becomes visible.
        /// </summary>
        private bool _visible;

        private SpriteAction _action;
        private SpriteSide _side;
        private bool _flipX;

        /// <summary>
        /// Starts at Sleep, so the first frame in any other state resets the frame counters.
        /// </summary>
        private MinionMoveModel.MoveState previousState = MinionMoveModel.MoveState.Sleep;

        /// <summary>
        /// States not listed here, such as Sleep, keep whatever action the previous state set.
        /// </summary>
        private void UpdateSpriteAction()
        {
            if (MinionMoveModel.State == MinionMoveModel.MoveState.Travel || MinionMoveModel.State == MinionMoveModel.MoveState.Meeting)
            {
                _action = SpriteAction.walk;
            }
            else if (MinionMoveModel.State == MinionMoveModel.MoveState.Talk)
            {
                _action = SpriteAction.tap;
            }
            else if (MinionMoveModel.State == MinionMoveModel.MoveState.Stand || MinionMoveModel.State == MinionMoveModel.MoveState.Work)
            {
                _action = SpriteAction.work;
            }
        }

        /// <summary>
        /// The flip is cleared first so every direction not handled below ends unflipped. Northwest
        /// reuses the back art mirrored and southeast the front art mirrored.
        /// </summary>
        private void UpdateSpriteDirection()
        {
            _flipX = false;

            MinionMoveModel.MinionDirection direction = MinionMoveModel.Direction;

            if (direction == MinionMoveModel.MinionDirection.South || direction == MinionMoveModel.MinionDirection.SouthWest ||
                direction == MinionMoveModel.MinionDirection.West)
            {
                _side = SpriteSide.front;
            }
            else if (direction == MinionMoveModel.MinionDirection.East ||
                     direction == MinionMoveModel.MinionDirection.NorthEast ||
                     direction == MinionMoveModel.MinionDirection.North)
            {
                _side = SpriteSide.back;
            }
            else if (direction == MinionMoveModel.MinionDirection.NorthWest)
            {
                _side = SpriteSide.back;
                _flipX = true;
            }
            else if (direction == MinionMoveModel.MinionDirection.SouthEast)
            {
                _side = SpriteSide.front;
                _flipX = true;
            }
        }

        private void OnBecameInvisible()
        {
            this._visible = false;
        }

        private void OnBecameVisible()
        {
            this._visible = true;
        }

        private void LateUpdate()
        {
            // Returning here also stops the frame counter from advancing, so the animation pauses
            // while off screen.
            if (MinionMoveModel.Sprite == null || !this._visible)
            {
                return;
            }

            UpdateSpriteAction();
            UpdateSpriteDirection();

            // PreviousFrame is set to -1 so the next comparison differs and the first frame of the
            // new state is drawn at once.
            if (this.previousState != MinionMoveModel.State)
            {
                this.previousState = MinionMoveModel.State;
                MinionMoveModel.CurrentFrame = 0;
                MinionMoveModel.PreviousFrame = -1;
            }

            // For example, CurrentFrame 2.7 gives frame 2, and the sprite is swapped only when
            // this whole number changes.
            int spriteFrame = Mathf.FloorToInt(MinionMoveModel.CurrentFrame);

            if (spriteFrame != MinionMoveModel.PreviousFrame)
            {
                MinionMoveModel.PreviousFrame = spriteFrame;

                // While sleeping the frame index is pinned to 0, with the action left over from
                // the earlier state.
                if (MinionMoveModel.State == MinionMoveModel.MoveState.Sleep)
                {
                    spriteFrame = 0;
                }

                // Equivalent to "not work, or BlockWork is false", so BlockWork freezes only the
                // work sprite.
                if (_action != SpriteAction.work || (_action == SpriteAction.work && MinionMoveModel.BlockWork == false))
                {
                    if (MinionMoveModel.State != MinionMoveModel.MoveState.Talk)
                    {
                        MinionMoveModel.Sprite.SetSprite(string.Format("{0}_{1}_{2}_{3}", MinionMoveModel.Prefix, _action, _side, spriteFrame));
                    }
                }
                // Talk sprite names carry no side part, for example "prefix_tap_3".
                if (MinionMoveModel.State == MinionMoveModel.MoveState.Talk)
                {
                    MinionMoveModel.Sprite.SetSprite(string.Format("{0}_{1}_{2}", MinionMoveModel.Prefix, _action, spriteFrame));
                }

                // The flip is only updated together with a frame change.
                MinionMoveModel.Sprite.FlipX = _flipX;
            }

            int framesCount;
            switch (MinionMoveModel.State)
            {
                case MinionMoveModel.MoveState.Talk:
                    framesCount = MinionMoveModel.TalkFramesCount;
                    break;
                case MinionMoveModel.MoveState.Work:
                    framesCount = MinionMoveModel.BuildFramesCount;
                    break;
                default:
                    framesCount = MinionMoveModel.WalkFramesCount;
                    break;
            }

            float currentFrame = MinionMoveModel.CurrentFrame;
            // Example: 6 frames, CurrentFrame 5.8, FrameSpeed 10, deltaTime 0.05 gives 6.3 % 6 =
            // 0.3, a wrap.
            MinionMoveModel.CurrentFrame = (MinionMoveModel.CurrentFrame + MinionMoveModel.FrameSpeed * Time.deltaTime) % framesCount;
            // A wrap shows up as the value going down. In Work the loop restarts at frame 1 for
            // 5-frame animations, otherwise at 2, so the opening frames play only after a state
            // change.
            if (MinionMoveModel.CurrentFrame < currentFrame && MinionMoveModel.State == MinionMoveModel.MoveState.Work)
            {
                MinionMoveModel.CurrentFrame = framesCount == 5 ? 1 : 2;
            }
        }

        /// <summary>
        /// Exactly one delta ends up nonzero. Rows win: the row delta is used when the target's row
        /// span [y, y + rows) does not contain the minion's row. Only inside that span does the
        /// column decide. Example: minion at row 5 with the target at y 7 gives rowsDelta 1.
        /// </summary>
        public void LookAtBuilding(MapObject target)
        {
            MapMinionNavigation.Cell position = MapMinionNavigation.NavCell2MapCell2(MinionMoveModel.Minion.Row, MinionMoveModel.Minion.Column);

            int columnsDelta = 0;
            int rowsDelta = 0;
            if (target.y > position.Row)
            {
                rowsDelta = 1;
            }
            else if (target.y + target.rows <= position.Row)
            {
                rowsDelta = -1;
            }
            else if (target.x > position.Column)
            {
                columnsDelta = 1;
            }
            else
            {
                columnsDelta = -1;
            }

            MinionMoveModel.UpdateDirection(columnsDelta, rowsDelta);
        }
    }
}
