using System;
using System.Threading;
using Obsavio.NetworkAccessClient.Common.UI;
using Xunit;

namespace UI.Tests
{
    public class SingleGlobalInstanceMutexTests
    {
        private static Exception StartSecondInstance()
        {
            Exception refused = null;
            var other = new Thread(() => refused = Record.Exception(() => new SingleGlobalInstanceMutex().Dispose()));
            other.Start();
            other.Join();
            return refused;
        }

        [Fact]
        public void SecondInstance_IsRefusedUntilTheFirstEnds()
        {
            using (new SingleGlobalInstanceMutex())
                Assert.IsType<TimeoutException>(StartSecondInstance());
            Assert.Null(StartSecondInstance());
        }
    }
}
