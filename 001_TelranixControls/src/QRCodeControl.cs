using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;

namespace Telranix.Controls
{
    /// <summary>
    /// Represents a template based control.
    /// </summary>
    public class QRCodeControl : Control
    {
		#region Private

		private bool _ignorePropertyChange;
		private List<NamedQRCodeFormat> _formats;

		#endregion

		#region Constructor

		/// <summary>Initializes a new instance.</summary>
		/// <remarks>Base constructor.</remarks>
		public QRCodeControl()
		{
			// The flag stays set while the default Format is assigned, so OnFormatChanged does not
			// call UpdateCode during construction.
			_ignorePropertyChange = true;
			
			_formats = new List<NamedQRCodeFormat>();
			_formats.Add(new NamedQRCodeFormat() { Name = StringTable.QRCodeControl_WebsiteAddress, Format = QRCodeFormat.WebsiteURL });
			_formats.Add(new NamedQRCodeFormat() { Name = StringTable.QRCodeControl_ContactDetails, Format = QRCodeFormat.ContactDetails });

			// The first entry is the website address format, which is the documented default.
			Format = _formats[0];

			_ignorePropertyChange = false;
			
			DefaultStyleKey = typeof(QRCodeControl);
		}

		#endregion

		#region Overrides

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Visual states exist only once the template is applied, so the state for the current
			// Format is set here again without transitions.
			UpdateVisualState(false);

			// update the watermarks
			(GetTemplateChild("FirstName") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_FirstName;
			(GetTemplateChild("LastName") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_LastName;
			(GetTemplateChild("Organization") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_Organization;
			(GetTemplateChild("JobTitle") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_JobTitle;
			(GetTemplateChild("StreetAddress") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_StreetAddress;
			(GetTemplateChild("City") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_City;
			(GetTemplateChild("State") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_State;
			(GetTemplateChild("Zipcode") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_Zipcode;
			(GetTemplateChild("Country") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_Country;
			(GetTemplateChild("TelephoneNumber") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_TelephoneNumber;
			(GetTemplateChild("CellPhone") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_CellPhone;
			(GetTemplateChild("FaxNumber") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_FaxNumber;
			(GetTemplateChild("EmailAddress") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_EmailAddress;
			(GetTemplateChild("WebsiteAddress") as WatermarkTextBox).Watermark = StringTable.QRCodeControl_WebsiteAddress;

			// update the icons
			(GetTemplateChild("FirstName") as WatermarkTextBox).Icon = MakeIcon("user.png");
			(GetTemplateChild("LastName") as WatermarkTextBox).Icon = MakeIcon("user.png");
			(GetTemplateChild("Organization") as WatermarkTextBox).Icon = MakeIcon("briefcase.png");
			(GetTemplateChild("JobTitle") as WatermarkTextBox).Icon = MakeIcon("briefcase.png");
			(GetTemplateChild("StreetAddress") as WatermarkTextBox).Icon = MakeIcon("home.png");
			(GetTemplateChild("City") as WatermarkTextBox).Icon = MakeIcon("home.png");
			(GetTemplateChild("State") as WatermarkTextBox).Icon = MakeIcon("home.png");
			(GetTemplateChild("Zipcode") as WatermarkTextBox).Icon = MakeIcon("home.png");
			(GetTemplateChild("Country") as WatermarkTextBox).Icon = MakeIcon("home.png");
			(GetTemplateChild("TelephoneNumber") as WatermarkTextBox).Icon = MakeIcon("telephone.png");
			(GetTemplateChild("CellPhone") as WatermarkTextBox).Icon = MakeIcon("mobile-phone.png");
			(GetTemplateChild("FaxNumber") as WatermarkTextBox).Icon = MakeIcon("telephone-fax.png");
			(GetTemplateChild("EmailAddress") as WatermarkTextBox).Icon = MakeIcon("mail.png");
			(GetTemplateChild("WebsiteAddress") as WatermarkTextBox).Icon = MakeIcon("globe.png");
		}

		/// <summary>
		/// Builds a 16 by 16 icon from the icons-16 image folder in the Telranix.Controls
		/// assembly; relativeFile is the file name inside that folder.
		/// </summary>
		private Image MakeIcon(string relativeFile)
		{
			return new Image()
			{
				Width = 16d,
				Height = 16d,
				Source = new BitmapImage(new Uri("/Telranix.Controls;component/Images/icons-16/" + relativeFile, UriKind.Relative))
			};
		}

		#endregion

		#region Format property

		/// <summary>Occurs when Format has chnged.</summary>
		public event RoutedPropertyChangedEventHandler<NamedQRCodeFormat> FormatChanged;

		/// <summary>Gets or sets the format to use to create the code for given objectives.</summary>
		/// <returns>The format to use to create the code for given objectives. Default is WebsiteURL.</returns>
		public NamedQRCodeFormat Format
		{
			get { return (NamedQRCodeFormat)GetValue(FormatProperty); }
			set { SetValue(FormatProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the Format property.</summary>
		public static readonly DependencyProperty FormatProperty =
			DependencyProperty.Register("Format", typeof(NamedQRCodeFormat), typeof(QRCodeControl), new PropertyMetadata(null, OnFormatPropertyChanged));

		private static void OnFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as QRCodeControl;

			// A null Format is ignored, since UpdateCode and UpdateVisualState both read
			// Format.Format.
			if (e.NewValue != null)
			{
				control.OnFormatChanged((NamedQRCodeFormat)e.OldValue, (NamedQRCodeFormat)e.NewValue);
			}
		}

		/// <summary>Called when the format changes.</summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnFormatChanged(NamedQRCodeFormat oldValue, NamedQRCodeFormat newValue)
		{
			// Event Handler
			if (FormatChanged != null)
				FormatChanged(this, new RoutedPropertyChangedEventArgs<NamedQRCodeFormat>(oldValue, newValue));

			// construct the code
			if (!_ignorePropertyChange)
			{
				// The flag stops the Code set inside UpdateCode from reaching UpdateFields and
				// overwriting the fields that are being read.
				_ignorePropertyChange = true;
				UpdateCode();
				_ignorePropertyChange = false;
			}

			// The state is updated even while the flag is set, so a Format chosen while reading
			// back a code still shows the matching fields.
			UpdateVisualState(true);
		}

		#endregion

		#region Code property

		/// <summary>Occurs when Code has chnged.</summary>
		public event RoutedPropertyChangedEventHandler<string> CodeChanged;

		/// <summary>Gets or sets the constructed code for given objectives.</summary>
		/// <returns>The code for given objectives.</returns>
		[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.StringConverter))]
		public string Code
		{
			get { return (string)GetValue(CodeProperty); }
			set { SetValue(CodeProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the Code property.</summary>
		public static readonly DependencyProperty CodeProperty =
			DependencyProperty.Register("Code", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnCodePropertyChanged));

		private static void OnCodePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as QRCodeControl;
			control.OnCodeChanged((string)e.OldValue, (string)e.NewValue);
		}

		/// <summary>Called when the code changes.</summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnCodeChanged(string oldValue, string newValue)
		{
			// Event Handler
			if (CodeChanged != null)
				CodeChanged(this, new RoutedPropertyChangedEventArgs<string>(oldValue, newValue));

			// update the fields from the code
			if (!_ignorePropertyChange)
			{
				// The flag stops each field set inside UpdateFields from running UpdateCode and
				// replacing the code that is being read.
				_ignorePropertyChange = true;
				UpdateFields();
				_ignorePropertyChange = false;
			}
		}

		#endregion

		#region FirstName property

		/// <summary>Gets or sets an optional reference to the first name.</summary>
		/// <returns>The first name.</returns>
		public string FirstName
		{
			get { return (string)GetValue(FirstNameProperty); }
			set { SetValue(FirstNameProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the FirstName property.</summary>
		public static readonly DependencyProperty FirstNameProperty =
			DependencyProperty.Register("FirstName", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region LastName property

		/// <summary>Gets or sets an optional reference to the last name.</summary>
		/// <returns>The last name.</returns>
		public string LastName
		{
			get { return (string)GetValue(LastNameProperty); }
			set { SetValue(LastNameProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the LastName property.</summary>
		public static readonly DependencyProperty LastNameProperty =
			DependencyProperty.Register("LastName", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region Organization property

		/// <summary>Gets or sets an optional reference to the organization.</summary>
		/// <returns>The organization.</returns>
		public string Organization
		{
			get { return (string)GetValue(OrganizationProperty); }
			set { SetValue(OrganizationProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the Organization property.</summary>
		public static readonly DependencyProperty OrganizationProperty =
			DependencyProperty.Register("Organization", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region JobTitle property

		/// <summary>Gets or sets an optional reference to the job title.</summary>
		/// <returns>The job title.</returns>
		public string JobTitle
		{
			get { return (string)GetValue(JobTitleProperty); }
			set { SetValue(JobTitleProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the JobTitle property.</summary>
		public static readonly DependencyProperty JobTitleProperty =
			DependencyProperty.Register("JobTitle", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region TelephoneNumber property

		/// <summary>Gets or sets an optional reference to the telephone number.</summary>
		/// <returns>The telephone number.</returns>
		public string TelephoneNumber
		{
			get { return (string)GetValue(TelephoneNumberProperty); }
			set { SetValue(TelephoneNumberProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the TelephoneNumber property.</summary>
		public static readonly DependencyProperty TelephoneNumberProperty =
			DependencyProperty.Register("TelephoneNumber", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region CellPhone property

		/// <summary>Gets or sets an optional reference to the cell phone.</summary>
		/// <returns>The cell phone.</returns>
		public string CellPhone
		{
			get { return (string)GetValue(CellPhoneProperty); }
			set { SetValue(CellPhoneProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the CellPhone property.</summary>
		public static readonly DependencyProperty CellPhoneProperty =
			DependencyProperty.Register("CellPhone", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region FaxNumber property

		/// <summary>Gets or sets an optional reference to the fax number.</summary>
		/// <returns>The fax number.</returns>
		public string FaxNumber
		{
			get { return (string)GetValue(FaxNumberProperty); }
			set { SetValue(FaxNumberProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the FaxNumber property.</summary>
		public static readonly DependencyProperty FaxNumberProperty =
			DependencyProperty.Register("FaxNumber", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region EmailAddress property

		/// <summary>Gets or sets an optional reference to the email address.</summary>
		/// <returns>The email address.</returns>
		public string EmailAddress
		{
			get { return (string)GetValue(EmailAddressProperty); }
			set { SetValue(EmailAddressProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the EmailAddress property.</summary>
		public static readonly DependencyProperty EmailAddressProperty =
			DependencyProperty.Register("EmailAddress", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region Website property

		/// <summary>Gets or sets an optional reference to the website url.</summary>
		/// <returns>The website url.</returns>
		public string Website
		{
			get { return (string)GetValue(WebsiteProperty); }
			set { SetValue(WebsiteProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the Website property.</summary>
		public static readonly DependencyProperty WebsiteProperty =
			DependencyProperty.Register("Website", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region StreetAddress property

		/// <summary>Gets or sets an optional reference to the street address.</summary>
		/// <returns>The street address.</returns>
		public string StreetAddress
		{
			get { return (string)GetValue(StreetAddressProperty); }
			set { SetValue(StreetAddressProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the StreetAddress property.</summary>
		public static readonly DependencyProperty StreetAddressProperty =
			DependencyProperty.Register("StreetAddress", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region City property

		/// <summary>Gets or sets an optional reference to the city.</summary>
		/// <returns>The city.</returns>
		public string City
		{
			get { return (string)GetValue(CityProperty); }
			set { SetValue(CityProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the City property.</summary>
		public static readonly DependencyProperty CityProperty =
			DependencyProperty.Register("City", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region State property

		/// <summary>Gets or sets an optional reference to the state.</summary>
		/// <returns>The state.</returns>
		public string State
		{
			get { return (string)GetValue(StateProperty); }
			set { SetValue(StateProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the State property.</summary>
		public static readonly DependencyProperty StateProperty =
			DependencyProperty.Register("State", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region Zipcode property

		/// <summary>Gets or sets an optional reference to the postal code.</summary>
		/// <returns>The postal code.</returns>
		public string Zipcode
		{
			get { return (string)GetValue(ZipcodeProperty); }
			set { SetValue(ZipcodeProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the Zipcode property.</summary>
		public static readonly DependencyProperty ZipcodeProperty =
			DependencyProperty.Register("Zipcode", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		#region Country property

		/// <summary>Gets or sets an optional reference to the country.</summary>
		/// <returns>The country.</returns>
		public string Country
		{
			get { return (string)GetValue(CountryProperty); }
			set { SetValue(CountryProperty, value); }
		}

		/// <summary>Get the backing DependencyProperty for the Country property.</summary>
		public static readonly DependencyProperty CountryProperty =
			DependencyProperty.Register("Country", typeof(string), typeof(QRCodeControl), new PropertyMetadata(null, OnFieldPropertyChanged));

		#endregion

		
		#region Private methods

		private static void OnFieldPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			var control = d as QRCodeControl;
			control.OnFieldChanged((string)e.OldValue, (string)e.NewValue);
		}

		/// <summary>Called when a field changes.</summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnFieldChanged(string oldValue, string newValue)
		{
			// construct the code
			if (!_ignorePropertyChange)
			{
				// The flag stops the Code set inside UpdateCode from running UpdateFields and
				// writing back the field being edited.
				_ignorePropertyChange = true;
				UpdateCode();
				_ignorePropertyChange = false;
			}
		}

		/// <summary>
		/// Builds Code from the fields for the current Format. Callers set _ignorePropertyChange
		/// first, so setting Code here does not read the fields back from it. Format must not be
		/// null, or Format.Format throws.
		/// </summary>
		private void UpdateCode()
		{
			// update the current format
			switch (Format.Format)
			{
				case QRCodeFormat.WebsiteURL:
					Code = Website;
					break;

				case QRCodeFormat.ContactDetails:

					// Every field is added, even when it is null, so GetVCard writes every line; a
					// null value gives an empty value after the colon.
					Dictionary<VCardField, string> dic = new Dictionary<VCardField, string>();
					dic.Add(VCardField.FirstName, FirstName);
					dic.Add(VCardField.LastName, LastName);
					dic.Add(VCardField.OrganizationName, Organization);
					dic.Add(VCardField.JobTitle, JobTitle);
					dic.Add(VCardField.TelephoneNumber, TelephoneNumber);
					dic.Add(VCardField.CellPhone, CellPhone);
					dic.Add(VCardField.FaxNumber, FaxNumber);
					dic.Add(VCardField.EmailAddress, EmailAddress);
					dic.Add(VCardField.Website, Website);
					dic.Add(VCardField.StreetAddress, StreetAddress);
					dic.Add(VCardField.City, City);
					dic.Add(VCardField.State, State);
					dic.Add(VCardField.Zipcode, Zipcode);
					dic.Add(VCardField.Country, Country);

					// For "Ann" and "Lee" the card holds "FN:Ann Lee" and "N:Lee;Ann;;;", with the
					// three empty parts coming from keys left out of the dictionary.
					Code = GetVCard(dic);

					break;
			}
		}

		private void UpdateFields()
		{
			char[] delimiterChars = { ';' };

			// Any code that starts with BEGIN:VCARD is read as contact details; all other text,
			// including null, goes into Website and selects the web address format.
			if (Code != null && Code.StartsWith("BEGIN:VCARD"))
			{
				// clear
				FirstName = string.Empty;
				LastName = string.Empty;
				Organization = string.Empty;
				JobTitle = string.Empty;
				TelephoneNumber = string.Empty;
				CellPhone = string.Empty;
				FaxNumber = string.Empty;
				EmailAddress = string.Empty;
				Website = string.Empty;
				StreetAddress = string.Empty;
				City = string.Empty;
				State = string.Empty;
				Zipcode = string.Empty;
				Country = string.Empty;

				// AppendLine in GetVCard ends each line with Environment.NewLine, so splitting on
				// it round-trips codes this control built; blank lines are dropped by
				// RemoveEmptyEntries.
				string[] lines = Code.Split(new string[]{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
				foreach (string line in lines)
				{
					int i = line.IndexOf(':');
					if (i < 0) continue;
					
					// Only the part before the first colon is split into tags, so a colon inside
					// the value, as in a web address, stays part of the data.
					string[] tags = line.Substring(0, i).Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);

					// The value is split on every semicolon, so a field value that itself holds a
					// semicolon is cut short when read back.
					string[] data = line.Substring(i+1).Split(delimiterChars);

					// tags[0] is the property name; a line whose text before the colon is empty
					// has no tags, and tags[0] then throws.
					if (tags[0] == "N")
					{
						// The N line is written as last;first;additional;prefix;suffix, so index 0
						// is the last name and index 1 the first name.
						if (data.Length >= 1) LastName = data[0];
						if (data.Length >= 2) FirstName = data[1];
					}
					else if (tags[0] == "ADR")
					{
						// The ADR line is written with two empty leading parts, so street, city,
						// state, postal code and country sit at indexes 2 to 6.
						if (data.Length >= 3) StreetAddress = data[2];
						if (data.Length >= 4) City = data[3];
						if (data.Length >= 5) State = data[4];
						if (data.Length >= 6) Zipcode = data[5];
						if (data.Length >= 7) Country = data[6];
					}
					else if (tags[0] == "ORG")
					{
						if (data.Length >= 1) Organization = data[0];
					}
					else if (tags[0] == "TITLE")
					{
						if (data.Length >= 1) JobTitle = data[0];
					}
					else if (tags[0] == "URL")
					{
						if (data.Length >= 1) Website = data[0];
					}
					else if (tags[0] == "TEL" && data.Length >= 1)
					{
						// The TEL lines are told apart by the VOICE, CELL or FAX type tag; a TEL
						// line with none of these tags sets no field.
						if (tags.Contains("VOICE")) TelephoneNumber = data[0];
						else if (tags.Contains("CELL")) CellPhone = data[0];
						else if (tags.Contains("FAX")) FaxNumber = data[0];
					}
					else if (tags[0] == "EMAIL")
					{
						if (data.Length >= 1) EmailAddress = data[0];
					}
				}

				// This runs while _ignorePropertyChange is still set by OnCodeChanged, so the
				// Format change only switches the visual state and does not rebuild Code from the
				// fields just read.
				Format = Formats.First(f => f.Format == QRCodeFormat.ContactDetails);
			}
			else
			{			
				// Each field set in this method calls OnFieldChanged, which does nothing while
				// _ignorePropertyChange is set, so reading a code back never writes a new code.
				Website = Code;

				Format = Formats.First(f => f.Format == QRCodeFormat.WebsiteURL);
			}
		}

		/// <summary>Formats.</summary>
		public IEnumerable<NamedQRCodeFormat> Formats { get { return _formats; } }
		
		#endregion

		#region Visual states

		private void UpdateVisualState(bool useTransitions)
		{
			// update the current format
			switch (Format.Format)
			{
				case QRCodeFormat.WebsiteURL:
					VisualStateManager.GoToState(this, "WebsiteURL", useTransitions);
					break;

				case QRCodeFormat.ContactDetails:
					VisualStateManager.GoToState(this, "ContactDetails", useTransitions);
					break;
			}
		}
		
		#endregion


		/// <summary>
		/// Builds a vCard 2.1 text from the given fields, one line each, ended by
		/// Environment.NewLine. The name and address lines are always written; TEL, ORG, TITLE,
		/// EMAIL and URL lines are written only for keys that are present.
		/// </summary>
		public static string GetVCard(Dictionary<VCardField,string> dic)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine("BEGIN:VCARD");
			builder.AppendLine("VERSION:2.1");

			string firstName;
			dic.TryGetValue(VCardField.FirstName, out firstName);

			string lastName;
			dic.TryGetValue(VCardField.LastName, out lastName);

			string additionalNames;
			dic.TryGetValue(VCardField.AdditionalNames, out additionalNames);

			string prefix;
			dic.TryGetValue(VCardField.Prefix, out prefix);

			string suffix;
			dic.TryGetValue(VCardField.Suffix, out suffix);

			// A missing first or last name still leaves the space, so with no names at all FN
			// holds a single space.
			builder.AppendLine(string.Format("FN:{0} {1}", firstName, lastName));

			builder.AppendLine(string.Format("N:{0};{1};{2};{3};{4}", lastName, firstName, additionalNames, prefix, suffix));


			string streetAddress;
			dic.TryGetValue(VCardField.StreetAddress, out streetAddress);

			string city;
			dic.TryGetValue(VCardField.City, out city);

			string state;
			dic.TryGetValue(VCardField.State, out state);

			string zipcode;
			dic.TryGetValue(VCardField.Zipcode, out zipcode);

			string country;
			dic.TryGetValue(VCardField.Country, out country);
			
			// The first two address parts are written empty so that the street lands at the index
			// UpdateFields reads it from.
			builder.AppendLine(string.Format("ADR;INTL;DOM;WORK;HOME;POSTAL;PARCEL:{0};{1};{2};{3};{4};{5};{6}", "", "", streetAddress, city, state, zipcode, country));


			if (dic.ContainsKey(VCardField.TelephoneNumber)) builder.AppendLine("TEL;HOME;VOICE:" + dic[VCardField.TelephoneNumber]);

			if (dic.ContainsKey(VCardField.CellPhone)) builder.AppendLine("TEL;HOME;CELL:" + dic[VCardField.CellPhone]);

			if (dic.ContainsKey(VCardField.FaxNumber)) builder.AppendLine("TEL;HOME;FAX:" + dic[VCardField.FaxNumber]);


			if (dic.ContainsKey(VCardField.OrganizationName)) builder.AppendLine("ORG:" + dic[VCardField.OrganizationName]);
			
			if (dic.ContainsKey(VCardField.JobTitle)) builder.AppendLine("TITLE:" + dic[VCardField.JobTitle]);
			
			if (dic.ContainsKey(VCardField.EmailAddress)) builder.AppendLine("EMAIL;INTERNET:" + dic[VCardField.EmailAddress]);
			
			if (dic.ContainsKey(VCardField.Website)) builder.AppendLine("URL:" + dic[VCardField.Website]);
			

			builder.AppendLine("END:VCARD");

			return builder.ToString();
		}
    }
}
