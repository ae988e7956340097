using System;
using Autodesk.ProcessPower.Common;
using Xunit;

namespace PnPCommonMgd.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void HashGuidIsTheMd5OfTheText()
        {
            Assert.Equal(new Guid("98500190-d23c-b04f-d696-3f7d28e17f72"), Encryption.ComputeHashGuid("abc"));
            Assert.Equal(Encryption.ComputeHashGuid("pump"), Encryption.ComputeHashGuid("pump"));
            Assert.NotEqual(Encryption.ComputeHashGuid("abc"), Encryption.ComputeHashGuid("abd"));
        }
    }
}
