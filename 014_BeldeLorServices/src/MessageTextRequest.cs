/*
 * Text message request with an id, a variant flag, a name, nested categories, keywords and
 * translations.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class MessageTextRequest
        {
            [DataMemberAttribute]
            public int Id { get; set; }
            [DataMemberAttribute]
            public bool HasVariant { get; set; }
            [DataMemberAttribute]
            public string Name { get; set; }
            /// <summary>
            /// A list of lists, where each inner list is one category entry given as a sequence of
            /// strings.
            /// </summary>
            [DataMemberAttribute]
            public List<List<string>> Categories { get; set; }
            [DataMemberAttribute]
            public List<string> Keywords { get; set; }
            /// <summary>
            /// Translations are three separate lists; this type does not tie their entries together
            /// or check that their counts match.
            /// </summary>
            [DataMemberAttribute]
            public List<string> TranslationLanguages { get; set; }
            [DataMemberAttribute]
            public List<string> TranslationNames { get; set; }
            [DataMemberAttribute]
            public List<string> TranslationTitles { get; set; }
        }
    }
}
