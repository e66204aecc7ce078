/*
 * Describes a stored image as IImageService returns it. CreateImage and GetImageFromId each return
 * one, and GetImages returns a page of them inside a StorageCollection. It carries both an int Id
 * and a string Identifier, and the string one is the key GetImageFromId takes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContract]
    public class ImageResponseDTO
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string OnlineName { get; set; }

        [DataMember]
        public string OnlinePath { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public int Width { get; set; }

        /// <summary>
        /// Being an int, the size can describe files up to int.MaxValue bytes, about 2 GB.
        /// </summary>
        [DataMember]
        public int SizeInBytes { get; set; }

        [DataMember]
        public List<string> Keywords { get; set; }

        [DataMember]
        public bool Copyrighted { get; set; }

        [DataMember]
        public string CopyrightDescription { get; set; }

        [DataMember]
        public DateTime LastEditDate { get; set; }

        [DataMember]
        public List<int> CategoryIds { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public int AvailabilityType { get; set; }

        [DataMember]
        public IEnumerable<string> Countries { get; set; }
    }
}
