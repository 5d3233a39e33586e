/*
 * Drives a minion's behaviour through a MinionStateController that Awake builds from the inherited
 * model. Each public command stops the current state, selects the new one and starts it with
 * DoAction, in that order.
 */
using System.Collections.Generic;

namespace Map
{
    public class MinionMoveLogic : MinionDirectionLogic
    {
        private MinionStateController _controller;

        private void Awake()
        {
            // The other methods, OnDestroy included, use this controller, so none of them can run
            // before Awake.
            this._controller = new MinionStateController(this.MinionMoveModel);
        }

        private void OnDestroy()
        {
            this._controller.GetCurrentState().ForceStop();
        }

        public void Spawn(string spawnObjectIdentifier = null)
        {
            // A null identifier keeps the one already stored on the model.
            if (spawnObjectIdentifier != null)
            {
                this.MinionMoveModel.SpawnObjectIdentifier = spawnObjectIdentifier;
            }
            this._controller.GetCurrentState().ForceStop();
            this._controller.SetState(this._controller.GetSpawnState());
            this._controller.DoAction();
        }

        /// <summary>
        /// Switches to the talk state. The delay argument is not read here.
        /// </summary>
        public void Talk(float talkDelay)
        {
            this._controller.GetCurrentState().ForceStop();
            this._controller.SetState(this._controller.GetTalkState());
            this._controller.DoAction();
        }

        public void EntryToCity()
        {
            this._controller.GetCurrentState().ForceStop();
            this._controller.SetState(this._controller.GetEntryToCityState());
            this._controller.DoAction();
        }

        public void GoToMeeting(List<BaseState.Cell> path)
        {
            this._controller.GetCurrentState().ForceStop();

            // The path is given to the meeting state before SetState and DoAction, so it is in
            // place when the state starts walking.
            MeetingState state = this._controller.GetMeetingState() as MeetingState;
            state.SetWalkingPath(path);

            this._controller.SetState(state);
            this._controller.DoAction();
        }

        public void ForceStop()
        {
            this._controller.GetCurrentState().ForceStop();
        }
    }
}
