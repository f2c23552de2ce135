/*
 * Purchase step view whose data context is the PurchaseStepViewModel supplied by the caller.
 */
using System.Windows.Controls;

namespace Lornetec.CompareTool.Activation
{
    public partial class PurchaseStepView : UserControl
    {
        public PurchaseStepView(PurchaseStepViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
