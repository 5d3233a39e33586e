/*
 * Queues ice descriptions during level loading; Init then creates a view for each through the
 * factory, hands the description to it via ControlObject and empties the queue.
 */
namespace MatchGame
{
    using System.Collections.Generic;
    
    using UnityEngine;

    public class IceController : MonoBehaviour
    {
        private readonly List<GameObjectsFactory.IceDescription> m_IceDescr = new List<GameObjectsFactory.IceDescription>();

        public void AddDescription(GameObjectsFactory.IceDescription descr)
        {
            m_IceDescr.Add(descr);
        }

        public void Init()
        {
            for (var i = 0; i < m_IceDescr.Count; ++i)
            {
                var ice = m_IceDescr[i];

                var view = GameControllerBase.GameObjectsFactory.CreateIceElement(ice);
                var group = view as GameElementIceView;
                // A view that is not a GameElementIceView logs an error and ends Init before the
                // queue is cleared.
                if (group == null)
                {
                    Debug.LogError("IceController:Init - object is not valid");
                    return;
                }
                
                group.ControlObject(ice);
            }

            m_IceDescr.Clear();
        }
    }
}
