namespace Lornetec.Utilities.Core.Diagnostics
{
    public class ExecutionFlags
    {
        public static ExecutionFlags Instance { get; } = new ExecutionFlags();

        /// <summary>
        /// True in a DEBUG build only.
        /// </summary>
#if DEBUG
        public bool RunDebugMethods => true;
#else
        public bool RunDebugMethods => false;
#endif
    }
}
