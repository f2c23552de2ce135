/*
 * Code-behind for the dialog window; CloseWindow has the EventHandler signature so the view
 * model's close delegate can invoke it directly.
 */
using System.Windows;

namespace Lornetec.CompareTool.CustomControls
{
    /// <summary>
    /// Interaction logic for CustomDialogServiceWindow.xaml
    /// </summary>
    public partial class CustomDialogServiceWindow : Window
    {
        public CustomDialogServiceWindow()
        {
            InitializeComponent();
        }

        public void CloseWindow(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}
