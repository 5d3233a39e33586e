using System.Collections.Generic;

namespace MatchGame
{
    /// <summary>
    /// Состояние игрового поля. Содержит набор визуальных эффектов, которые могут происходить в данный момент.
    /// </summary>
    public class VisualState
    {  
        /// <summary>
        /// Created once in the constructor and exposed by reference; callers add and remove tasks
        /// directly on this list.
        /// </summary>
        private List<TaskBase> m_tasks;

        public VisualState()
        {
            this.m_tasks = new List<TaskBase>();
        }

        public List<TaskBase> Tasks
        {
            get
            {
                return this.m_tasks;
            }
        }
    }
}
