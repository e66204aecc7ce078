/*
 * Carries a shared modele's file, version, paper kind and thumbnail bytes to
 * IModeleService.UpdateModeleSharedFile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContract]
    public class ModeleSharedRequestDTO
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string OnlineName { get; set; }

        [DataMember]
        public byte[] Bytes { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public int PaperKindId { get; set; }

        [DataMember]
        public List<byte[]> ThumbnailsBytes { get; set; }

        [DataMember]
        public List<byte[]> SmallThumbnailAsBytes { get; set; }

        /// <summary>
        /// Builds a one-line summary from Id, OnlineName and Version, leaving out the byte arrays.
        /// Null strings format as empty, so id 3 with no name gives "id=3, onlineName=, version=".
        /// </summary>
        public string AsString()
        {
            return string.Format("id={0}, onlineName={1}, version={2}", Id, OnlineName, Version);
        }
    }
}
