namespace Lornetec.CompareTool.Updater
{
    /// <summary>
    /// Shared by every updater call, so a check or an update does not start while another update
    /// runs.
    /// </summary>
    public class UpdaterState
    {
        public bool IsUpdateInProgress { get; set; }
    }
}
