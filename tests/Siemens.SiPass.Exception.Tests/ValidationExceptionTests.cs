using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using NUnit.Framework;
using Siemens.SiPass.Exception;

namespace Siemens.SiPass.Tests
{
    public class ValidationExceptionTests
    {
        [Test]
        public void CarriesItsCodesAcrossSerialization()
        {
            var sent = new ValidationException(new List<ErrorCodeEnum> { ErrorCodeEnum.EMPLOYEE_NAME_EMPTY, ErrorCodeEnum.DUPLICATE_NAME }, "invalid cardholder");
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, sent);
            stream.Position = 0;

            var received = (ValidationException)formatter.Deserialize(stream);
            Assert.AreEqual("invalid cardholder", received.Message);
            CollectionAssert.AreEqual(sent.Codes, received.Codes);
            Assert.AreEqual(ErrorCodeEnum.EMPLOYEE_NAME_EMPTY, received.Code);
        }

        [Test]
        public void ReportsOkWhenNoCodeIsSet()
        {
            Assert.AreEqual(ErrorCodeEnum.OK, new ValidationException("no codes").Code);
        }
    }
}
