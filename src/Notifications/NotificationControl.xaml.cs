/*
 * Code-behind for the notification user control: it resolves its view model from the shared IoC
 * container and sets it as the DataContext once the XAML has loaded.
 */
using System.Windows.Controls;
using Autofac;
using Lornetec.Utilities.Core.Ioc;

namespace Lornetec.CompareTool.Notifications
{
    public partial class NotificationControl : UserControl
    {
        public NotificationControl()
        {
            this.InitializeComponent();
            var viewModel = IocContainer.Instance.Get<NotificationControlViewModel>();
            this.DataContext = viewModel;
        }
    }
}
