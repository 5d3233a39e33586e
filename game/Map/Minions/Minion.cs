/*
 * Holds one minion's serialized move model and move logic, and exposes both read-only so other
 * code, such as meetings, can reach them.
 */
using UnityEngine;

namespace Map.Minions
{
    public class Minion : MonoBehaviour
    {
        [SerializeField, Tooltip("Model have all minion data")]
        private MinionMoveModel _minionMoveModel;

        [SerializeField, Tooltip("Minion move logic")]
        private MinionMoveLogic _minionMoveLogic;

        public MinionMoveModel Model {
            get { return this._minionMoveModel; }
        }

        public MinionMoveLogic MoveLogic {
            get {
                return this._minionMoveLogic;
            }
        }
    }
}
