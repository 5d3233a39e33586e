/*
 * Base for game tasks. Each task gets a numeric ID from the task manager when constructed, tracks
 * pause and completion flags, and is started through Run and cancelled through ForceStop.
 */
namespace MatchGame
{
    public abstract class TaskBase
    {
        private int m_id;
         
        protected bool m_taskOnPause;
         
        protected bool m_taskCompleted;

        public abstract void Run();

        public abstract void ForceStop();

        protected string DebugParams = string.Empty;

        public virtual string DebuInfoParams()
        {
            return DebugParams;
        }
        
        public System.Action OnTaskCompleted { get; set; }
        
        public System.Action OnTaskStart { get; set; }
        
        public TaskBase()
        {
            m_id = GameControllerBase.TaskManager.GetUniqueTaskID;
        }

        public int ID
        {
            get { return m_id; }
        }

        public bool IsTaskOnPause
        {
            get { return m_taskOnPause; }
        }

        public bool IsTaskCompleted
        {
            get { return m_taskCompleted; }
        }
        
        public void Resume()
        {
            m_taskOnPause = false;
            // Resuming calls Run again from its start; Suspend only sets the flag, which
            // subclasses check at the top of Run.
            Run ();
        }

        public void Suspend()
        {
            m_taskOnPause = true;
        }
    }
}
