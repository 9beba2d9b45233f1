using Modbusbutton3;
using Xunit;

namespace Modbusbutton3.Tests
{
    public class FunctionTableTests
    {
        [Fact]
        public void EventMessageNamesAFault()
        {
            Assert.StartsWith("F01", FunctionTable.EventMessage(1));
        }
    }
}
