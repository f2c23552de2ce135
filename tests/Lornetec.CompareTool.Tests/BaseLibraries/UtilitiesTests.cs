/*
 * Tests base utilities: IocContainer singleton lookups, the single-instance ApplicationMutex, the
 * supported-extension checks and Utils' temp-file writer. Only the container test touches
 * process-wide state, IocContainer.Instance, which is why the class joins the "IocContainer"
 * collection. The mutex and temp-file tests use random names or their own subfolders to stay apart
 * from other runs.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Lornetec.Utilities;
using Utils = Lornetec.Utilities.Core.Utils;
using Lornetec.Utilities.Core.Extensions;
using Lornetec.Utilities.Core.Ioc;
using Xunit;

namespace Lornetec.CompareTool.Tests.BaseLibraries
{
    /// <summary>
    /// Tests that load IocContainer.Instance share this collection so they do not run at the same time.
    /// </summary>
    [Collection("IocContainer")]
    public class UtilitiesTests
    {
        private class Registered
        {
        }

        private class NotRegistered
        {
        }

        /// <summary>
        /// Registers Registered and nothing else, so NotRegistered shows what Get does for an
        /// unknown type.
        /// </summary>
        private class TestModule : BaseIocModule
        {
            public override void Register() => _container.RegisterSingleton<Registered>();
        }

        [Fact]
        public void ContainerGivesSingletonsAndNullForUnregisteredTypes()
        {
            IocContainer.Instance.LoadAndStart(new TestModule());

            // Two Get calls give the same object for a singleton. For a type no module registered,
            // Get returns null rather than throwing.
            Assert.Same(IocContainer.Instance.Get<Registered>(), IocContainer.Instance.Get<Registered>());
            Assert.Null(IocContainer.Instance.Get<NotRegistered>());
        }

        [Fact]
        public void SecondMutexSignalsTheFirstAndThrows()
        {
            // A random mutex name keeps this test clear of a running copy of the program or of
            // parallel test runs.
            var name = "Lornetec.Tests." + Guid.NewGuid().ToString("N");
            using (var signalled = new ManualResetEventSlim())
            using (var first = new ApplicationMutex(name))
            {
                first.AnotherApplicationWasStarted += (sender, args) => signalled.Set();

                // A second ApplicationMutex with the same name throws and signals the first
                // through AnotherApplicationWasStarted. The event is waited on for up to ten
                // seconds rather than checked at once, so it need not be raised before the
                // constructor returns.
                Assert.Throws<AnotherApplicationExistsException>(() => new ApplicationMutex(name));
                Assert.True(signalled.Wait(TimeSpan.FromSeconds(10)));
            }
        }

        [Fact]
        public void ExtensionChecksIgnoreCaseAndKnowExcel()
        {
            Assert.True(".PDF".IsSupportedExtension());
            Assert.True(".pptx".IsSupportedExtension());
            Assert.False(".txt".IsSupportedExtension());
            Assert.True(@"C:\Docs\Book.XLSX".IsExcelWorkbook());
            Assert.False(@"C:\Docs\Letter.docx".IsExcelWorkbook());
        }

        [Fact]
        public void TempFilesKeepTheirNameInsideTheTempDirectory()
        {
            // Two writes with the same name land at different paths, yet both keep the name
            // "changes.json" inside TempDirectory. That can only be done with a subfolder per
            // write, which is why the finally block deletes each file's folder.
            var first = Utils.WriteBytesToTempFile("changes.json", Encoding.UTF8.GetBytes("[]"));
            var second = Utils.WriteBytesToTempFile("changes.json", Encoding.UTF8.GetBytes("{}"));
            try
            {
                Assert.NotEqual(first, second);
                foreach (var path in new[] { first, second })
                {
                    Assert.StartsWith(Utils.TempDirectory + Path.DirectorySeparatorChar, path);
                    Assert.Equal("changes.json", Path.GetFileName(path));
                }

                // The first file keeps its own content after the second write with the same name.
                Assert.Equal("[]", File.ReadAllText(first));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(first), true);
                Directory.Delete(Path.GetDirectoryName(second), true);
            }
        }
    }
}
