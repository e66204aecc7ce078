/*
 * Wraps one page of results of any item type together with its paging numbers. The parameterless
 * constructor leaves every field at its default. The other constructor derives Page, PerPage and
 * Pages from a start index, a count and a total.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContract]
    public class StorageCollection<T>
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int Page { get; set; }

        [DataMember]
        public int Pages { get; set; }

        [DataMember]
        public int PerPage { get; set; }

        [DataMember]
        public int Total { get; set; }

        [DataMember]
        public IEnumerable<T> Items { get; set; }

        public StorageCollection() { }

        /// <summary>
        /// When startIndex is a multiple of count, Page is the zero-based startIndex/count: 20 and
        /// 10 give Page 2 and PerPage 10. Otherwise PerPage doubles: 15 and 10 give PerPage 20 and
        /// Page 0. A count of 0 throws DivideByZeroException at the modulo.
        /// </summary>
        public StorageCollection(int startIndex, int count, int totalCount, IEnumerable<T> items)
        {
            int currentPageIndex, retrievedItemCount;

            if (startIndex % count == 0)
            {
                retrievedItemCount = count;
                currentPageIndex = startIndex / count;
            }
            else
            {
                retrievedItemCount = count * 2;
                currentPageIndex = startIndex / retrievedItemCount;
            }

            Total = totalCount;
            Page = currentPageIndex;
            PerPage = retrievedItemCount;
            // Whole pages plus one for any remainder. For example,
            // Total 25 and PerPage 10 give Pages 3.
            Pages = (Total - (Total % retrievedItemCount)) / retrievedItemCount + (Total % retrievedItemCount > 0 ? 1 : 0);
            // Items is stored as passed, and its length is not checked against PerPage.
            Items = items;
        }
    }
}
