using System;
using System.Windows;

namespace Lornetec.CompareTool.CompareSelector
{
    /// <summary>
    /// Runs work synchronously on the application's UI thread; on that thread it runs at once.
    /// </summary>
    public class DispatcherWrapper : IDispatcherWrapper
    {
        public T Run<T>(Func<T> a)
        {
            return Application.Current.Dispatcher.Invoke(a);
        }

        public void Run(Action a)
        {
            Application.Current.Dispatcher.Invoke(a);
        }
    }
}
