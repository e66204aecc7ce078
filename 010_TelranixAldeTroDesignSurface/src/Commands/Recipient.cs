using System.Xml.Linq;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// The person a print job is sent to, read from and written to the "recipient" element of a
    /// print job message.
    /// </summary>
    public class Recipient
    {
        public Recipient()
        {
        }

        /// <summary>
        /// Reads the recipient element; a missing child leaves its value null.
        /// </summary>
        public Recipient(XElement recipient)
        {
            FirstName = Read(recipient, "firstName");
            LastName = Read(recipient, "lastName");
            Address = Read(recipient, "address");
            ZipCode = Read(recipient, "zipCode");
            City = Read(recipient, "city");
            Country = Read(recipient, "country");
            State = Read(recipient, "state");
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string State { get; set; }

        /// <summary>
        /// A recipient with placeholder values, the counterpart of OrderPrintJobCommand.CreateDummy.
        /// </summary>
        public static Recipient CreateDummy()
        {
            return new Recipient { FirstName = "...", LastName = "...", Address = "...", ZipCode = "...", City = "...", Country = "...", State = "..." };
        }

        public override string ToString()
        {
            return string.Format("{0} {1}, {2}, {3} {4}, {5}", FirstName, LastName, Address, ZipCode, City, Country);
        }

        private static string Read(XElement parent, string name)
        {
            XElement element = parent == null ? null : parent.Element(name);
            return element == null ? null : element.Value;
        }
    }
}
