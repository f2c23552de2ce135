/*
 * Summary step view whose data context is the SummaryStepViewModel supplied by the caller.
 */
using System.Windows.Controls;

namespace Lornetec.CompareTool.Activation
{
    public partial class SummaryStepView : UserControl
    {
        public SummaryStepView(SummaryStepViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
