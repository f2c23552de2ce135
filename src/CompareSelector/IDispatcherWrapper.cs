/*
 * Runs a delegate through one abstraction; the Func overload returns the delegate's value.
 */
using System;

namespace Lornetec.CompareTool.CompareSelector
{
    public interface IDispatcherWrapper
    {
        T Run<T>(Func<T> a);

        void Run(Action a);
    }
}
