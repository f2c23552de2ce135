/*
 * Code-behind for the activation wizard window; it only loads its XAML content.
 */
using System.Windows;

namespace Lornetec.CompareTool.Activation
{
    public partial class ActivationWizardWindow : Window
    {
        public ActivationWizardWindow()
        {
            InitializeComponent();
        }
    }
}
