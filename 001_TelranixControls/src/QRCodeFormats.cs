namespace Telranix.Controls
{
    /// <summary>
    /// What a QR code holds: a website address or a vCard.
    /// </summary>
    public enum QRCodeFormat
    {
        WebsiteURL,
        ContactDetails
    }

    /// <summary>
    /// A QR-code format with its display name.
    /// </summary>
    public class NamedQRCodeFormat
    {
        public string Name { get; set; }
        public QRCodeFormat Format { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The fields <see cref="QRCodeControl.GetVCard"/> writes.
    /// </summary>
    public enum VCardField
    {
        FirstName, LastName, AdditionalNames, Prefix, Suffix, OrganizationName, JobTitle, TelephoneNumber, CellPhone,
        FaxNumber, EmailAddress, Website, StreetAddress, City, State, Zipcode, Country
    }
}
