/*
 * Returns a message text with its keywords and translation data as a WCF data contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BeldeLor.Services.Contracts
{
    [DataContract]
    public class MessageTextResponse
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Identifier { get; set; }

        [DataMember]
        public bool HasVariant { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<string> Keywords { get; set; }

        /// <summary>
        /// Translation languages, names and titles sit in three separate lists. Nothing in this
        /// type ties the entries at one index together or keeps the lengths equal.
        /// </summary>
        [DataMember]
        public List<string> TranslationLanguages { get; set; }

        [DataMember]
        public List<string> TranslationNames { get; set; }

        [DataMember]
        public List<string> TranslationTitles { get; set; }
    }
}
