/*
 * Serializes service contract types with DataContractSerializer through an in-memory round trip
 * and checks that the fields read back match what was written. The paging test also checks the
 * figures that StorageCollection derives from its start, page size and total count.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using BeldeLor.Services.Contracts;
using Xunit;

namespace BRAVATRO.Tests
{
    public class Part014ServiceContractTests
    {
        /// <summary>
        /// Writes the value to a memory stream and rewinds it before reading; without resetting
        /// Position, the read would start at the end of the written data.
        /// </summary>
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
        [Fact]
        public void PaperKindPageTravelsWithItsPagingFigures()
        {
            var kind = new PaperKindDTO { Id = 5, Name = "Card", Zones = new List<ZoneDTO> { new ZoneDTO { Id = 1, Side = "BothSides" } } };

            // Start 20 with 10 per page and 25 items in total is expected to give page 2, counted
            // from zero, and 3 pages, since 25 items fill two pages and leave 5 for a third.
            var page = RoundTrip(new StorageCollection<PaperKindDTO>(20, 10, 25, new[] { kind }));

            Assert.Equal(2, page.Page);
            Assert.Equal(10, page.PerPage);
            Assert.Equal(3, page.Pages);   // the last page holds the remaining 5
            Assert.Equal("BothSides", page.Items.Single().Zones.Single().Side);

            // A start between page boundaries doubles the page size.
            var offPage = new StorageCollection<PaperKindDTO>(15, 10, 25, new PaperKindDTO[0]);
            // Start 15 with size 10 is expected to give page 0 with a size of 20, and 25 items
            // over pages of 20 make 2 pages.
            Assert.Equal(0, offPage.Page);
            Assert.Equal(20, offPage.PerPage);
            Assert.Equal(2, offPage.Pages);
        }
    }
}
