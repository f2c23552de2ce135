/*
 * Holds the TaskbarIcon passed to Initialize for later access. The property stays null until
 * Initialize runs.
 */
#region

using Hardcodet.Wpf.TaskbarNotification;

#endregion

namespace Lornetec.CompareTool
{
    public class TaskBarIconProvider
    {
        public void Initialize(TaskbarIcon taskbarIcon)
        {
            TaskbarIcon = taskbarIcon;
        }

        public TaskbarIcon TaskbarIcon { get; private set; }
    }
}
