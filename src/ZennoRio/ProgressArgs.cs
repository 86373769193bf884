/*
 * Carries sync progress to event subscribers as a percentage, a stage and a message; only the
 * single-string constructor can set HasError to true.
 */
using System;

namespace ZennoRio
{
    public class ProgressArgs : EventArgs
    {
        public int Progress { get; set; }
        public string Message { get; set; }
        public bool HasError { get; set; }
        public enumProgressStages Type { get; set; }

        public ProgressArgs()
        {
            this.HasError = false;
        }

        public ProgressArgs(int percentage, string message, enumProgressStages type)
        {
            this.Progress = percentage;
            this.Message = message;
            this.HasError = false;
            this.Type = type;
        }

        public ProgressArgs(string m)
        {
            this.Message = m;
            // Any non-empty message marks an error; a null or empty one means none.
            this.HasError = !string.IsNullOrEmpty(m);
        }
    }
}
