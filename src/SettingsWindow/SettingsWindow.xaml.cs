namespace Lornetec.CompareTool.SettingsWindow
{
    /// <summary>The settings window; its DataContext is the SettingsWindowViewModel.</summary>
    public partial class SettingsWindow
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
