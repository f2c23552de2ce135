/*
 * Loads the trial step's markup and binds it to the view model given to the constructor.
 */
using System.Windows.Controls;

namespace Lornetec.CompareTool.Activation
{
    /// <summary>
    /// Interaction logic for TrialStepView.xaml
    /// </summary>
    public partial class TrialStepView : UserControl
    {
        public TrialStepView(TrialStepViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
