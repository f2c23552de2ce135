/*
 * Code-behind for the initial activation step view; it uses the supplied view model as its
 * DataContext.
 */
using System.Windows.Controls;

namespace Lornetec.CompareTool.Activation
{
	public partial class InitialStepView
	{
		public InitialStepView(InitialStepViewModel viewModel)
		{
			InitializeComponent();
			DataContext = viewModel;
		}
	}
}
