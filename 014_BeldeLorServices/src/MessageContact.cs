/*
 * Contact card data contract holding personal, home and business fields, plus a default flag and a
 * display name. Every text field, dates included, is a string, so formats are not checked here.
 * GetDefault builds a sample contact filled with placeholder labels.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace BeldeLor.Services
{
    namespace Contracts
    {
        [DataContractAttribute]
        public class MessageContact
        {
            /// <summary>
            /// Int64 id, wider than the int ids used by most other contracts here.
            /// </summary>
            [DataMemberAttribute]
            public Int64 Id { get; set; }
            [DataMemberAttribute]
            public string FirstName { get; set; }
            [DataMemberAttribute]
            public string MiddleName { get; set; }
            [DataMemberAttribute]
            public string LastName { get; set; }
            [DataMemberAttribute]
            public string Title { get; set; }
            [DataMemberAttribute]
            public string WebPage { get; set; }
            [DataMemberAttribute]
            public string Gender { get; set; }
            /// <summary>
            /// Birthday and Anniversary are plain strings, so no date parsing or validation happens
            /// in this type.
            /// </summary>
            [DataMemberAttribute]
            public string Birthday { get; set; }
            [DataMemberAttribute]
            public string Anniversary { get; set; }
            [DataMemberAttribute]
            public string Notes { get; set; }
            [DataMemberAttribute]
            public string EmailAddress { get; set; }
            [DataMemberAttribute]
            public string Email2Address { get; set; }
            [DataMemberAttribute]
            public string Email3Address { get; set; }
            [DataMemberAttribute]
            public string PrimaryPhone { get; set; }
            [DataMemberAttribute]
            public string HomePhone { get; set; }
            [DataMemberAttribute]
            public string MobilePhone { get; set; }
            [DataMemberAttribute]
            public string HomeFax { get; set; }
            [DataMemberAttribute]
            public string HomeAddress { get; set; }
            [DataMemberAttribute]
            public string HomeAddressPOBox { get; set; }
            [DataMemberAttribute]
            public string HomeCity { get; set; }
            [DataMemberAttribute]
            public string HomeState { get; set; }
            [DataMemberAttribute]
            public string HomePostalCode { get; set; }
            [DataMemberAttribute]
            public string HomeCountry { get; set; }
            [DataMemberAttribute]
            public string BusinessPhone { get; set; }
            [DataMemberAttribute]
            public string BusinessFax { get; set; }
            [DataMemberAttribute]
            public string Company { get; set; }
            [DataMemberAttribute]
            public string JobTitle { get; set; }
            [DataMemberAttribute]
            public string Department { get; set; }
            [DataMemberAttribute]
            public string OfficeLocation { get; set; }
            [DataMemberAttribute]
            public string Profession { get; set; }
            [DataMemberAttribute]
            public string BusinessAddress { get; set; }
            [DataMemberAttribute]
            public string BusinessStreet { get; set; }
            [DataMemberAttribute]
            public string BusinessCity { get; set; }
            [DataMemberAttribute]
            public string BusinessState { get; set; }
            [DataMemberAttribute]
            public string BusinessPostalCode { get; set; }
            [DataMemberAttribute]
            public string BusinessCountry { get; set; }
            /// <summary>
            /// Nothing in this class checks that only one contact carries IsDefault.
            /// </summary>
            [DataMemberAttribute]
            public bool IsDefault { get; set; }
            [DataMemberAttribute]
            public string Name { get; set; }

            /// <summary>
            /// Returns a new instance on each call, so callers may change it freely. Only the
            /// fields assigned below are filled; the rest, including MiddleName, the extra e-mail
            /// fields, the business address parts and Name, stay null, and IsDefault stays false.
            /// </summary>
            public static MessageContact GetDefault()
            {
                MessageContact c = new MessageContact();                
                // The values are French placeholder labels for display, not real contact data.
                c.FirstName = "Prénom";
                c.LastName = "Nom";
                c.EmailAddress = "E-mail";
                c.WebPage = "http://www.cardstudio.example";
                // Phone and fax placeholders keep their label prefix inside the string itself.
                c.HomePhone = "Tél : 00 00 00 00 00";
                c.MobilePhone = "Mob : 00 00 00 00 00";
                c.HomeAddress = "Adresse";
                c.HomePostalCode = "CP";
                c.HomeCity = "Ville";
                c.JobTitle = "Profession";
                c.Company = "Société";
                // Notes holds a sample tagline.
                c.Notes = "dynamisez votre développement commercial !";
                // Title is set explicitly instead of being left null like the unassigned fields.
                c.Title = "";
                // Birthday gets a fixed sample date string in day/month/year order.
                c.Birthday = "18/12/1975";
                c.HomeFax = "Fax : 00 00 00 00 00";
                // Home fax and business fax get the same placeholder.
                c.BusinessFax = "Fax : 00 00 00 00 00";
                return c;
            }
        }
    }
}
