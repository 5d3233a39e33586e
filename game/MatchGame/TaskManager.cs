/*
 * Runs tasks in batches. AddTask collects tasks, and ProcessTask moves the batch into a dictionary
 * keyed by task ID, runs each one and drops the collected list, so later AddTask calls start the
 * next batch. Tasks report back through NotifyForCompletedTask. When none remain, the dictionary
 * is set to null and the completion callback fires. ForceClean discards both the pending and the
 * running batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MatchGame
{
    public class TaskManager : MonoBehaviour
    {
        private class TaskDesciption
        {
            public TaskBase m_task;
            public bool m_markDeleted;
            /// <summary>
            /// Overwritten with the current time when the batch is prepared.
            /// </summary>
            public float m_StartTime = Time.time;
        }

        /// <summary>
        /// Static, so IDs stay unique across instances; the first ID handed out is 1.
        /// </summary>
        private static int m_currentTaskID = 0;
        public int GetUniqueTaskID
        {
            get
            {
                m_currentTaskID++;
                return m_currentTaskID;
            }
        }
        public List<TaskBase> AccumulatedTasks
        {
            get
            {
                return m_accumulatedTasks;
            }
        }

        private Dictionary<int, TaskDesciption> m_executedTasks;
        private System.Action m_OnTasksProcessCompleted;
        private List<TaskBase> m_accumulatedTasks = new List<TaskBase>();
        /// <summary>
        /// True while ProcessTask is inside its Run loop. Tasks that finish during Run are then
        /// only marked, because removing them would break the foreach over m_executedTasks.
        /// </summary>
        private bool isAllTasksNotRunned = true;

        public void AddTask(TaskBase task, bool firstTask = false)
        {
            if (m_accumulatedTasks == null)
            {
                m_accumulatedTasks = new List<TaskBase>();
            }

            if (firstTask)
            {
                m_accumulatedTasks.Insert(0, task);
            }
            else
            {
                m_accumulatedTasks.Add(task);
            }

        }

        /// <summary>
        /// Only affects tasks that have not yet moved into a running batch.
        /// </summary>
        public void RemoveTask(int taskID)
        {
            if (m_accumulatedTasks == null)
            {
                return;
            }
            
            var task = m_accumulatedTasks.FirstOrDefault(x => x.ID == taskID);
            
            if (task == null)
            {
                return;
            }
            
            m_accumulatedTasks.Remove(task);
        }

        public void ProcessTask(Action onTasksProcessCompleted = null)
        {
            m_OnTasksProcessCompleted = onTasksProcessCompleted;
            // An empty batch completes at once by invoking the callback.
            if (IsAccumulatedTaskListEmpty())
            {
                if (m_OnTasksProcessCompleted != null) m_OnTasksProcessCompleted();
                return;
            }
            PrepareTasksToExecution();
            m_accumulatedTasks = null;
            isAllTasksNotRunned = true;
            foreach (var item in m_executedTasks)
            {                
                item.Value.m_task.Run();
            }
            isAllTasksNotRunned = false;
            ClearDeletedTasks();
        }

        /// <summary>
        /// Removes one marked task per pass and restarts the scan, because a dictionary cannot
        /// change while it is being enumerated; then checks whether the batch is done.
        /// </summary>
        private void ClearDeletedTasks()
        {
            while (true)
            {
                bool isAllTasksAreOk = true;
                foreach (var item in m_executedTasks)
                {
                    if (item.Value.m_markDeleted)
                    {
                        isAllTasksAreOk = false;
                        m_executedTasks.Remove(item.Key);
                        break;
                    }
                }
                if (isAllTasksAreOk) break;
            }

            FinishProcessTasks();
        }

        public bool IsAccumulatedTaskListEmpty()
        {
            if (m_accumulatedTasks == null)
            {
                return true;
            }
            return m_accumulatedTasks.Count == 0;
        }

        public bool IsExecutedTaskListEmpty()
        {
            if (m_executedTasks == null)
            {
                return true;
            }
            return m_executedTasks.Count == 0;
        }

        /// <summary>
        /// Null means no batch is running; the dictionary is nulled when a batch ends or is
        /// cleaned.
        /// </summary>
        public bool IsAllTaskExecuted()
        {
            return (m_executedTasks == null);
        }

        public void NotifyForCompletedTask(TaskBase task)
        {
            if (IsAllTaskExecuted())
            {
                return;
            }
            
            // IDs outside the running batch are ignored.
            if (!m_executedTasks.ContainsKey(task.ID))
            {
                return;
            }
            
            // Marking keeps the count above zero, so FinishProcessTasks cannot end the batch while
            // Run calls are still under way.
            if (isAllTasksNotRunned)
            {
                var t = m_executedTasks[task.ID];
                t.m_markDeleted = true;
            }
            else
            {
                m_executedTasks.Remove(task.ID);
            }
            
            FinishProcessTasks();
        }

        /// <summary>
        /// Returns null when no batch is running; otherwise returns one entry per running task.
        /// </summary>
        public List<TaskDebugInfo> GetRunTaskNames()
        {
            if (m_executedTasks == null)
            {
                return null;
            }

            List<TaskDebugInfo> result = new List<TaskDebugInfo>();

            foreach (var item in m_executedTasks.Values)
            {
                result.Add(new TaskDebugInfo(item.m_task.ToString(),item.m_task.IsTaskOnPause, item.m_task.DebuInfoParams()));
            }

            return result;
        }

        private void FinishProcessTasks()
        {
            if (m_executedTasks.Count == 0)
            {
                m_executedTasks = null;
                if (m_OnTasksProcessCompleted != null) m_OnTasksProcessCompleted();
            }
        }



        /// <summary>
        /// Task IDs must be distinct within a batch, since Dictionary.Add throws on a duplicate
        /// key.
        /// </summary>
        private void PrepareTasksToExecution()
        {
            m_executedTasks = new Dictionary<int, TaskDesciption>();
            for (int i = 0; i < m_accumulatedTasks.Count; i++)
            {
                var taskID = m_accumulatedTasks[i].ID;
                TaskDesciption taskDesciption = new TaskDesciption();
                taskDesciption.m_StartTime = Time.time;
                taskDesciption.m_task = m_accumulatedTasks[i];
                taskDesciption.m_markDeleted = false;
                m_executedTasks.Add(taskID, taskDesciption);
            }
        }

        /// <summary>
        /// The callback is dropped first, so stopping tasks cannot trigger it. ForceStop runs over
        /// a copy of the keys, so the loop survives changes to the dictionary.
        /// </summary>
        public void ForceClean()
        {
            m_OnTasksProcessCompleted = null;

            if (m_accumulatedTasks != null)
            {
                m_accumulatedTasks.Clear();
                m_accumulatedTasks = null;
            }

            if (m_executedTasks != null && m_executedTasks.Count != 0)
            {
                var list = new List<int>(m_executedTasks.Keys);

                foreach (var taskID in list)
                {
                    m_executedTasks[taskID].m_task.ForceStop();
                }

                m_executedTasks = null;
            }
        }

    }

    /// <summary>
    /// Plain snapshot of one running task, for debug views.
    /// </summary>
    public class TaskDebugInfo
    {
        public string m_TaskName;
        public bool m_IsTaskPause;
        public string m_elementParams;

        public TaskDebugInfo(string m_TaskName, bool m_IsTaskPause, string m_elementParams)
        {
            this.m_TaskName = m_TaskName;
            this.m_IsTaskPause = m_IsTaskPause;
            this.m_elementParams = m_elementParams;
        }

    }

}
