/*
 * Event data carrying one readonly progress value. The code sets no range or unit for it.
 */
using System;

namespace Lornetec.CompareTool.Updater
{
    public class UpdateProgressEventArgs : EventArgs
    {
        public readonly double UpdateProgress;

        public UpdateProgressEventArgs(double updateProgress)
        {
            this.UpdateProgress = updateProgress;
        }
    }
}
