using System;
using Telranix.Tools;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part011SerializationHelperTests
    {
        [Fact]
        public void QuietCheckNeverReportsAFullProductWithoutTheSerialLibrary()
        {
            // The serial-number library is native and absent here: the check must fail, not pass.
            SerialResult result = SerialResult.Error;
            Exception error = Record.Exception(() => result = SerializationHelper.QuietCheck(Guid.NewGuid(), "Software\\Test"));

            Assert.True(error != null || (result != SerialResult.Complete && result != SerialResult.CompletePro));
        }
    }
}
