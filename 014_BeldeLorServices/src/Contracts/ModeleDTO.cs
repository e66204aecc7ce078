/*
 * Describes a model with its online location, version, raw bytes, thumbnails, category ids, image
 * ids and ranking numbers. Paper kind data is copied flat onto it as separate fields, repeating
 * values from PaperKindDTO instead of nesting that type. AsString gives a short text summary of
 * the main fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContractAttribute]
    public class ModeleDTO
    {
        [DataMemberAttribute]
        public int Id { get; set; }
        [DataMemberAttribute]
        public string Name { get; set; }
        [DataMemberAttribute]
        public string OnlineName { get; set; }
        [DataMemberAttribute]
        public string OnlinePath { get; set; }
        [DataMemberAttribute]
        public DateTime LastEditDate { get; set; }
        [DataMemberAttribute]
        public int PaperKindId { get; set; }
        [DataMemberAttribute]
        public string PaperKindName { get; set; }
        [DataMemberAttribute]
        public string PaperKindLayoutType { get; set; }
        [DataMemberAttribute]
        public bool PaperKindCanLandscape { get; set; }
        [DataMemberAttribute]
        public bool PaperKindCanPortrait { get; set; }
        [DataMemberAttribute]
        public bool PaperKindIsLandscape { get; set; }
        /// <summary>
        /// Bytes holds one raw array, while the thumbnail members below are lists with one byte
        /// array per image.
        /// </summary>
        [DataMemberAttribute]
        public byte[] Bytes { get; set; }
        [DataMemberAttribute]
        public List<int> ModeleCategoryIds { get; set; }
        [DataMemberAttribute]
        public string ModeleCategoryName { get; set; }
        [DataMemberAttribute]
        public string Version { get; set; }
        [DataMemberAttribute]
        public List<byte[]> ThumbnailsBytes { get; set; }
        [DataMemberAttribute]
        public List<byte[]> SmallThumbnailAsBytes { get; set; }
        [DataMemberAttribute]
        public bool IsLandscape { get; set; }
        [DataMemberAttribute]
        public int NewsRanking { get; set; }
        [DataMemberAttribute]
        public int TopSellsRanking { get; set; }
        [DataMemberAttribute]
        public List<int> ImageIds { get; set; }


        /// <summary>
        /// Builds a one-line summary; url joins OnlinePath and OnlineName with no separator, so
        /// OnlinePath "m/" and OnlineName "a.xml" give url=m/a.xml. Null members print as empty
        /// text, and Bytes, thumbnails and ids are left out.
        /// </summary>
        public string AsString()
        {
            return string.Format("id={0}, name={1}, url={2}{3}, paperkind={4}, version={5}", Id, Name, OnlinePath, OnlineName, PaperKindName, Version);
        }
    }
}
