using Autofac;
using Lornetec.CompareRunner;
using Lornetec.CompareTool.CompareSelector;
using Lornetec.Utilities.Core.Ioc;

namespace Lornetec.CompareTool.ComparisonDisplay
{
    /// <summary>
    /// Opens each compare window in its own lifetime scope, which holds the window's context and
    /// ends when the window closes.
    /// </summary>
    public class CompareWindowLauncher
    {
        private readonly IDispatcherWrapper dispatcherWrapper;

        public CompareWindowLauncher(IDispatcherWrapper dispatcherWrapper)
        {
            this.dispatcherWrapper = dispatcherWrapper;
        }

        public CompareWindow Launch(ComparisonLaunchContext ctx, CompareWindowTempFilesSet tempFilesSet)
        {
            return dispatcherWrapper.Run(() =>
            {
                var scope = IocContainer.Instance.BeginLifetimeScope(
                    builder => builder.RegisterInstance(new ComparisonWindowContext(ctx, tempFilesSet)));
                var window = scope.Resolve<CompareWindow>();
                window.Closed += (sender, args) => scope.Dispose();
                window.Show();
                return window;
            });
        }
    }
}
