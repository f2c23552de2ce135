/*
 * Checks that an exception thrown by a SafeCommand's action is passed to ExceptionsPubSub's
 * HandlingRequested event instead of leaving Execute. If Execute let it escape, the test would
 * fail before reaching the assertion.
 */
using System;
using System.Collections.Generic;
using Lornetec.ExceptionHandling;
using Lornetec.WPF;
using Xunit;

namespace Lornetec.CompareTool.Tests.BaseLibraries
{
    public class SafeCommandTests
    {
        [Fact]
        public void ExceptionFromTheActionGoesToExceptionsPubSub()
        {
            var thrown = new InvalidOperationException("test");
            var reported = new List<Exception>();
            EventHandler<ExceptionEventArgs> handler = (sender, args) => reported.Add(args.Exception);
            // ExceptionsPubSub.Instance is shared, so the handler is detached in finally; left
            // attached, it would keep collecting exceptions raised elsewhere.
            ExceptionsPubSub.Instance.HandlingRequested += handler;
            try
            {
                new SafeCommand(() => throw thrown).Execute(null);
            }
            finally
            {
                ExceptionsPubSub.Instance.HandlingRequested -= handler;
            }

            Assert.Contains(thrown, reported);
        }
    }
}
