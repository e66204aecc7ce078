using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BeldeLor.Services.Contracts;
using Xunit;

namespace BRAVATRO.Tests
{
    public class ServiceContractTests
    {
        static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void ProductTravelsAsTheServiceSendsIt()
        {
            var product = new ProductDTO { Id = 7, Name = "Studio", Countries = new[] { "FR", "DE" }, IsOnline = true };

            var read = RoundTrip(product);

            Assert.Equal(7, read.Id);
            Assert.Equal("Studio", read.Name);
            Assert.True(read.IsOnline);
            Assert.Equal(new[] { "FR", "DE" }, read.Countries.ToArray());
        }
    }
}
