/*
 * Holds the data for a print-job order (login, password, product id, recipient and base64
 * document) and converts it to and from XML, and to URL query parameters. One constructor reads a
 * `printjobs`/`printjob` XML message. `ToXml` writes the same element layout back, and
 * `Utf8StringWriter` keeps its declaration in UTF-8. `IsValid` checks credentials before the
 * command is sent.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class OrderPrintJobCommand
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string ProductId { get; set; }
        public Recipient RecipientInformation { get; set; }
        public string DocumentData { get; set; }
        public string DocumentURL { get; set; }

        /// <summary>
        /// Decodes `DocumentData` on every read, so a null value throws `ArgumentNullException` and
        /// a non-base64 value throws `FormatException`.
        /// </summary>
        public byte[] DocumentBytes
        {
            get
            {
                return Convert.FromBase64String(DocumentData);
            }
        }

        public OrderPrintJobCommand() { }
               
        public OrderPrintJobCommand(string login, string password, string productId) 
        {
            Login = login;
            Password = password;
            ProductId = productId;
        }
        /// <summary>
        /// Takes the credentials as given and fills the rest from the message. If it has several
        /// `printjob` elements, each one overwrites the fields, so the last one wins. If a job
        /// lacks `document` or `documentUrl`, `Element` returns null and reading `Value` throws.
        /// </summary>
        public OrderPrintJobCommand(string login, string password, string productId, string xmlMessage)
        {
            Login = login;
            Password = password;
            ProductId = productId;

            XDocument xml = XDocument.Parse(xmlMessage);
            var items = from single in xml.Descendants("printjob")
                        select single;

            foreach(var item in items)
            {
                RecipientInformation = new Recipient(item.Element("recipient"));
                DocumentData = item.Element("document").Value;
                DocumentURL = item.Element("documentUrl").Value;
            }
        }

        /// <summary>
        /// Builds a fixed sample command whose recipient comes from `Recipient.CreateDummy`.
        /// </summary>
        public static OrderPrintJobCommand CreateDummy()
        {
            return new OrderPrintJobCommand
            {
                Login = "PP",
                Password = "<password>",
                ProductId = "1",
                RecipientInformation = Recipient.CreateDummy(),
                DocumentData = "...",
                DocumentURL = "..."              
            };
        }

        /// <summary>
        /// Produces `printjobs/printjob` with `recipient`, `document` and `documentUrl` children,
        /// which is the layout the XML constructor reads. The recipient fields are written in the
        /// order firstName, lastName, address, zipCode, city, country, state.
        /// </summary>
        public string ToXml()
        {
            XDocument document = new XDocument(new XDeclaration("1.0", "utf-8", ""));
            XElement printJobsNode = new XElement("printjobs");
            document.Add(printJobsNode);

            XElement JobNode = new XElement("printjob");
            printJobsNode.Add(JobNode);

            #region Recipient

            XElement recipientNode = new XElement("recipient");
            JobNode.Add(recipientNode);
            XElement firstName = new XElement("firstName", RecipientInformation.FirstName);
            recipientNode.Add(firstName);
            XElement lastName = new XElement("lastName", RecipientInformation.LastName);
            recipientNode.Add(lastName);
            XElement address = new XElement("address", RecipientInformation.Address);
            recipientNode.Add(address);
            XElement zipCode = new XElement("zipCode", RecipientInformation.ZipCode);
            recipientNode.Add(zipCode);
            XElement city = new XElement("city", RecipientInformation.City);
            recipientNode.Add(city);
            XElement country = new XElement("country", RecipientInformation.Country);
            recipientNode.Add(country);
            XElement state = new XElement("state", RecipientInformation.State);
            recipientNode.Add(state);
            #endregion
            
            
            XElement documentNode = new XElement("document", DocumentData);
            JobNode.Add(documentNode);

             XElement documentUrlNode = new XElement("documentUrl",DocumentURL);
            JobNode.Add(documentUrlNode);

            // `XDocument.Save` takes the declared encoding from the writer. A plain `StringWriter`
            // would report UTF-16, so this subclass makes the declaration say utf-8.
            Utf8StringWriter stringWriter = new Utf8StringWriter();
            document.Save(stringWriter);
            return stringWriter.ToString();
        }

        public string ToUrlParameters()
        {
            // Login and password are percent-escaped, with null sent as an empty value, but
            // `ProductId` is inserted as is.
            return string.Format("login={0}&password={1}&productId={2}",Uri.EscapeDataString(Login ?? ""),Uri.EscapeDataString(Password ?? ""), ProductId);
        }

        public override string ToString()
        {
            return RecipientInformation.ToString();
        }

        /// <summary>
        /// Only `Login` and `Password` must be non-empty; `ProductId`, the recipient and the
        /// document are not checked here.
        /// </summary>
        public bool IsValid(out string errorMessage)
        {
            errorMessage = "";
            bool isValid = (!string.IsNullOrEmpty(Login) && !string.IsNullOrEmpty(Password));
            errorMessage = (isValid ? "" : "Order Print Job Failed !");
           return isValid;
        }

    }

    /// <summary>
    /// `StringWriter` whose reported `Encoding` is UTF-8, so XML saved through it declares utf-8
    /// while the text stays a .NET string.
    /// </summary>
    public class Utf8StringWriter : System.IO.StringWriter
    {
        public override Encoding Encoding
        {
            get
            {
                return Encoding.UTF8;
            }
        }
    }

}
