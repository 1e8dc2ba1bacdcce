/*
 * Runs a WPF page where the user builds a product id from a fixed catalogue of licensable modules,
 * creates an activation request tied to this machine's hardware, and enters the returned signature
 * to activate it. On construction the catalogue becomes a list of LicenseInfo items. A pool thread
 * then checks each item's activation state and hands back to the UI thread to fill Hardware,
 * AuthId, Email and a QR code. Selecting items appends their ids to ProductId, joined by '_'. A
 * valid email produces pipe-separated request text, and its QR image, from AuthId, the email,
 * ProductId and the hardware string.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Browser.Properties;
using Welnovel.Analytic3.UserControls;
using Welnovel.Cryptography;
using MessagingToolkit.QRCode.Codec;
using LicenseManager = Welnovel.Cryptography.LicenseManager;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;

namespace Browser
{
	/// <summary>
	/// Interaction logic for PageLicense.xaml
	/// </summary>
	public partial class PageLicense : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// GetLicenses turns each key into one LicenseInfo and removes its underscores to form the
		/// Id. Ids therefore never contain '_', so ProductId can use '_' as a separator without
		/// ambiguity.
		/// </summary>
		private readonly string[] _licenseKeys = new[]
		{
			"ChromGas",
			"LiquidGas2",
			"DHA",
			"Distillation7169",
			"Energetic3",
			"SpectrumLab",
			"ConfiguratorHPLC",
		    "Astm2421_2021",
			"Astm2598_16",
			"Astm2887_22",
			"Astm2887_24",
			"Astm3588_98",
			"Astm5134_13",
			"Astm5307_07",
			"Astm5442_17",
			"Astm6352_19",
			"Astm6352_24",
			"Astm6729_20",
			"Astm6730_19",
			"Astm6733_01",
			"Astm7096_19",
			"Astm7096_25",
			"Astm7169_11",
			"Astm7169_18",
			"Astm7169_23",
			"Astm7213_15",
			"Astm7213_23",
			"Astm7500_15",
			"Astm7500_24",
			"Astm7900_0_2018",
			"Astm7900_0_2025",
			"Astm7900_35_2018",
			"Astm7900_35_2025",
			"En589_2008",
			"En13132_2012",
			"En15199_2_2020",
			"En15199_3_2021",
			"En15199_4_0_2015",
			"En15199_4_35_2015",
			"En27941",
			"Gost10679_2019",
			"Gost10679_2019_1",
			"Gost27577_2000",
			"Gost28656_2019",
			"Gost31369_2008",
			"Gost31369_2021",
			"Gost31371_7_2020",
			"Gost31371_7_2020_1",
			"Gost32507_35_2013b",
			"Gost32507_2013a",
			"Gost32507_2013b",
			"Gost32918_2014",
			"Gost33012_2014b",
			"Gost34704_2020",
			"Gost34723_2021",
			"Gost34723_2021_1",
			"Gost34858_2022",
			"Gost52087_2018",
			"Gost53367_2009",
			"Gost54484_2011",
			"Gost55598_2013",
			"Gost57851_1_2017",
			"Gost57851_2_2017",
			"Gost57851_3_2017",
			"Gost57975_1_2017",
			"Iso6974_2000",
			"Iso8973",
			"Iso15403",
			"MI_313939_31_665_2023",
			"Mi131_2014_18560",
			"Mvi263_12",
			"RRaldeza59_2010",
			"Sto03776_2016",
			"StoRaldeza55A",
			"StoRaldeza55B",
			"StoRaldeza56",
		};

		private string _signature;

		public string Signature
		{
			get { return _signature; }
			set
			{
				_signature = value;
				OnPropertyChanged("Signature");
			}
		}

		public string PathLicense
		{
			get { return "License.pfx"; }
		}

		/// <summary>
		/// Starts as an empty string rather than null because SelectorSelectionChanged and
		/// ProductIdChanged call Contains and Split on it directly.
		/// </summary>
		private string _productId = "";

		public string ProductId
		{
			get { return _productId; }
			set
			{
				_productId = value;
				OnPropertyChanged("ProductId");
			}
		}

		private List<LicenseInfo> _licenses;

		public List<LicenseInfo> Licenses
		{
			get { return _licenses; }
			set
			{
				_licenses = value;
				OnPropertyChanged("Licenses");
			}
		}

		private LicenseInfo _selectedLicenseInfo;

		public LicenseInfo SelectedLicenseInfo
		{
			get { return _selectedLicenseInfo; }
			set
			{
				_selectedLicenseInfo = value;
				OnPropertyChanged("SelectedLicenseInfo");
			}
		}

		private string _authId;

		public string AuthId
		{
			get { return _authId; }
			set
			{
				_authId = value;
				OnPropertyChanged("AuthId");
			}
		}

		private string _email;

		public string Email
		{
			get { return _email; }
			set
			{
				_email = value;
				OnPropertyChanged("Email");
			}
		}

		private string _requestByEmail;

		public string RequestByEmail
		{
			get { return _requestByEmail; }
			set
			{
				_requestByEmail = value;
				OnPropertyChanged("RequestByEmail");
			}
		}

		private bool _isRequestCreated;

		/// <summary>
		/// Set once an email produces a request; the next catalogue selection then starts ProductId
		/// over and clears the request fields.
		/// </summary>
		public bool IsRequestCreated
		{
			get { return _isRequestCreated; }
			set
			{
				_isRequestCreated = value;
				OnPropertyChanged("IsRequestCreated");
			}
		}

		private ImageSource _qrCodeImage;

		public ImageSource QrCodeImage
		{
			get { return _qrCodeImage; }
			set
			{
				_qrCodeImage = value;
				OnPropertyChanged("QrCodeImage");
			}
		}

		private string _hardware;

		public string Hardware
		{
			get { return _hardware; }
			set
			{
				_hardware = value;
				OnPropertyChanged("Hardware");
			}
		}

		private string _productIdInfo;

		public string ProductIdInfo
		{
			get { return _productIdInfo; }
			set
			{
				_productIdInfo = value;
				OnPropertyChanged("ProductIdInfo");
			}
		}

		private bool _isLicensesEnabled;
		public bool IsLicensesEnabled
		{
			get { return _isLicensesEnabled; }
			set
			{
				_isLicensesEnabled = value;
				OnPropertyChanged("IsLicensesEnabled");
			}
		}

		public PageLicense(LicenseInfo licenseInfo = null)
		{
			InitializeComponent();

			// Licenses is filled before the work item is queued, so CheckLicenses never enumerates
			// a null list.
			Licenses = GetLicenses();

			// Activation checks run off the UI thread; CheckLicenses marshals its UI updates back
			// through the Dispatcher.
			ThreadPool.QueueUserWorkItem(
				(w) =>
				{
					CheckLicenses();
				});

			if (licenseInfo != null)
			{
				ProductId = licenseInfo.Id;
			}

			#region AutoToken

            // An activation id saved in the browser data folder pre-fills AuthId. CheckLicenses
            // may later overwrite it from the accounts file.
            string path = Path.Combine(NavigatorHelper.PathDataBrowser, "ActivationId.txt");
			if (File.Exists(path))
			{
                AuthId = File.ReadAllText(path);
			}
			#endregion
		}

		private void BackClick(object sender, RoutedEventArgs e)
		{
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
		}

		
		private void EmailTextChanged(object sender, TextChangedEventArgs e)
		{
			var textBox = (TextBox)sender;
			if (textBox == null)
			{
	            return;
			}

			// No request can be built without a product, so typed text is discarded until at least
			// one license is selected.
			if (string.IsNullOrEmpty(ProductId))
			{
				textBox.Text = "";
				return;
			}

			string email = textBox.Text;

			var emailIsValid = Regex.Match(email, @"[.\-_a-z0-9]+@([a-z0-9][\-a-z0-9]+\.)+[a-z]{2,6}", RegexOptions.IgnoreCase).Success;
			if (!emailIsValid)
			{
				return;
			}

			IsRequestCreated = true;
			QrCodeImage = GetQrCodeBitmap(email);
		}

		private BitmapImage GetQrCodeBitmap(string email)
		{
			var hardwareStr = BytesToString.Instance
				.Convert(AboutDialog.Hardware, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture)
				?.ToString()
				.Replace("-", "") ?? "";
			
			// Returns null, which leaves no QR image, when either the hardware string or the
			// product id is empty.
			if (string.IsNullOrEmpty(hardwareStr) || string.IsNullOrEmpty(ProductId))
			{
				return null;
			}


			// Uses the same four fields as the QR link: AuthId|email|ProductId|hardware. This is
			// the text that RequestCopyToClipboard puts on the clipboard.
			RequestByEmail = string.Format("{0}|{1}|{2}|{3}",
				AuthId,
				email,
				ProductId,
				hardwareStr);

			var url = string.Format("https://vendor.example/license.php?{0}|{1}|{2}|{3}",
				AuthId,
				email,
				ProductId,
				hardwareStr);

			var qRCodeEncoder = new QRCodeEncoder() {QRCodeVersion = 0};
			var qrCode = qRCodeEncoder.Encode(url, Encoding.ASCII);
			
			var countQrCodeBitmap = new Bitmap(qrCode);

			using (var memory = new MemoryStream())
			{
				countQrCodeBitmap.Save(memory, ImageFormat.Png);

				var bi = new BitmapImage();
				bi.BeginInit();
				// The image reads from its own stream over a copy of the PNG bytes, so disposing
				// `memory` at the end of the using block does not affect it.
				bi.StreamSource = new MemoryStream(memory.ToArray());
				bi.EndInit();

				return bi;
			}
		}

		private List<LicenseInfo> GetLicenses()
		{
			var result = new List<LicenseInfo>();
			foreach (var licenseKey in _licenseKeys)
			{
				// The display name comes from the "License{key}" resource, then from "App{key}",
				// and falls back to the raw key. The Id drops underscores, so "Astm2421_2021"
				// becomes "Astm24212021".
				var name = Properties.Resources.ResourceManager.GetString(string.Format("License{0}", licenseKey))
				           ?? Properties.Resources.ResourceManager.GetString(string.Format("App{0}", licenseKey))
				           ?? licenseKey;

				var licenseInfo = new LicenseInfo()
				{
					Id = licenseKey.Replace("_", ""),
					Name = name,
				};

				result.Add(licenseInfo);
			}
			return result;
		}

		private void CheckLicenses()
		{
			var advInfo = new AdvancedAboutInfo();
			foreach (var licenseInfo in Licenses)
			{
				advInfo.Product = licenseInfo.Name;
				// The flag is set before every Check call in the loop.
				AboutDialog.DoNotShowCheckDialog = true;
				var isActive = AboutDialog.Check(licenseInfo.Id, advInfo);
				licenseInfo.IsActive = isActive;
			}

			Dispatcher.Invoke(new Action(() =>
			{
				IsLicensesEnabled = true;

				var hardwareStr = BytesToString.Instance
					.Convert(AboutDialog.Hardware, typeof(string), null, System.Globalization.CultureInfo.InvariantCulture)
					?.ToString()
					.Replace("-", "") ?? "";
				// Assigns only when the value differs, so an unchanged hardware string raises no
				// PropertyChanged.
				if (Hardware != hardwareStr)
				{
					Hardware = hardwareStr;
				}

				// Without the common folder, the account lookup and the default email/QR step are
				// both skipped.
				if (!Directory.Exists(NavigatorHelper.PathWelnovelCommon))
				{
					return;
				}

				// Each line is ';'-separated with at least three fields. Field 1 is compared with
				// the transformed computer name. From the first line that matches, field 0 up to
				// its first space becomes AuthId.
				foreach (var login in File.ReadAllLines(NavigatorHelper.PathRedmineAccounts))
				{
					var data = login.Split(new[] {';'});
					if (data.Length < 3)
					{
						continue;
					}

					var computerName = System.Windows.Forms.SystemInformation.ComputerName.ToLower().Replace("c", "u");
					if (data[1] != computerName)
					{
						continue;
					}

					AuthId = data[0].Split(new[] { ' ' })[0];

					break;
				}

				// Runs whether or not an account line matched, so the QR code uses whatever AuthId
				// is current.
				Email = "32@vendor.example";
				QrCodeImage = GetQrCodeBitmap(Email);

			}), null);
		}

		private void SelectorSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var licenseInfo = SelectedLicenseInfo;
            // After a request has been built, a new selection starts a fresh ProductId instead of
            // extending the old one.
            if (IsRequestCreated)
			{
				ProductId = "";
				RequestByEmail = "";
				Email = "";
				IsRequestCreated = false;
			}

			// A substring test; selecting an id already present in ProductId does nothing.
			if (ProductId.Contains(licenseInfo.Id))
			{
				return;
			}

			if (!string.IsNullOrEmpty(ProductId))
			{
				if ((IsSpecialCalc(ProductId) && !IsSpecialCalc(licenseInfo.Id))
					|| (!IsSpecialCalc(ProductId) || !IsSpecialCalc(licenseInfo.Id)))
				{
                    MessageBox.Show(Properties.Resources.LicenseErrorCalcCombine, "", MessageBoxButton.OK, MessageBoxImage.Warning);
					return;
				}
			}

			// Counts the ids already joined. Four ids, as in "A_B_C_D", split into 4 parts and are
			// refused, so ProductId holds at most four ids.
			if (ProductId.Split('_').Length > 3)
			{
				MessageBox.Show(Properties.Resources.LicenseErrorOverflow, "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			ProductId = ProductId + "_" + licenseInfo.Id;
			// Removes the leading separator when ProductId was empty: "" + "_" + "X" becomes "_X",
			// which becomes "X".
			ProductId = ProductId.Trim('_');
		}

		private bool IsSpecialCalc(string id)
		{
            // A match on any listed prefix counts, except for ids containing "Energetic", which
            // are always excluded.
            return (id.Contains("Gost")
                    || id.Contains("Astm")
                    || id.Contains("Iso")
                    || id.Contains("En")
                    || id.Contains("RRaldeza")
					|| id.Contains("Mi"))
                    && !id.Contains("Energetic");
		}

		private void ClearLicenseId(object sender, RoutedEventArgs e)
		{
			ProductId = "";
			// Email is left as it was; only the product id and request are reset.
			RequestByEmail = "";
			IsRequestCreated = false;
		}

		private void RequestCopyToClipboard(object sender, RoutedEventArgs e)
		{
			Clipboard.SetText(RequestByEmail);

			MessageBox.Show($"{RequestByEmail}\n\n{Properties.Resources.LicenseRequestCopytoClipboard}");
			
			try
			{
				// Opening the mail client is best effort; any failure to start it is ignored.
				System.Diagnostics.Process.Start("mailto:" + NavigatorHelper.Oem.Email);
			}
			catch {}
		}

		private void HardwareTestClick(object sender, RoutedEventArgs e)
		{
			string script = Properties.Resources.Hardware;

			var pathTest = Path.Combine(NavigatorHelper.PathDataBrowser, "Hardware.bat");
			// The script is written from resources only when the file is missing, so an existing
			// Hardware.bat is run as it is.
			if (!File.Exists(pathTest))
			{
				File.WriteAllText(pathTest, script);
			}
			
			System.Diagnostics.Process.Start(pathTest);
		}

		private void ProductIdChanged(object sender, TextChangedEventArgs e)
		{
			var ids = ProductId.Split('_');

			// Example: "A_Gost313692008" splits into 2 ids, and one is special, so the info text
			// receives 4 - 2 = 2. An empty ProductId splits into one empty id, which is not
			// special, so the text is "".
			var isSpecialCalc = ids.FirstOrDefault(idStr => IsSpecialCalc(idStr)) != null;
			var productIdInfo = isSpecialCalc && ids.Length < 4 ? string.Format(Properties.Resources.LicenseProductIdInfo, 4 - ids.Length) : "";

			ProductIdInfo = productIdInfo;
		}

		/// <summary>
		/// Cuts str into pieces of chunkLength characters, with a shorter last piece for the
		/// remainder. "ABCDE" with 2 gives "AB", "CD", "E".
		/// </summary>
		static string[] Split(string str, int chunkLength)
		{
			var numFullChunks = str.Length / chunkLength;
			var numCharsLastChunk = str.Length % chunkLength;

			var result = new string[numFullChunks + (numCharsLastChunk > 0 ? 1 : 0)];

			int i;
			for (i = 0; i < numFullChunks; i++)
				result[i] = str.Substring(i * chunkLength, chunkLength);
			if (numCharsLastChunk > 0)
				result[numFullChunks] = str.Substring(i * chunkLength, numCharsLastChunk);
			return result;
		}

		private void SignatureTextChanged(object sender, TextChangedEventArgs e)
		{
			var textBox = (TextBox)sender;
			if (textBox == null)
			{
				return;
			}

			string signature = textBox.Text;
			if (string.IsNullOrWhiteSpace(signature) || signature.Length < 2)
			{
				return;
			}

			// Waits until the signature reaches its full expected length before verifying it. That
			// length is 122 characters when it starts with "00" and 131 otherwise.
			var needLength = signature.Substring(0, 2) == "00" ? 122 : 131;
			if (signature.Length < needLength)
			{
				return;
			}

			try
			{
				var signatureBytes = BytesToString.ConvertFromString(signature);
				// Hardware holds hex with its dashes removed; the dashes are put back between each
				// character pair before parsing.
				var hardwareBytes = BytesToString.ConvertFromString(string.Join("-", Split(Hardware, 2)));
				var license = new License
				{
					Product = ProductId,
					Hardware = hardwareBytes,
					Signature = signatureBytes
				};

				var licenses = LicenseManager.Licenses;
				var error = LicenseManager.Verify(license);

				// Only a Supported result saves the license. Both outcomes clear the entered
				// signature.
				if (error == LicenseError.Supported)
				{
					MessageBox.Show(Properties.Resources.LicenseActivationPass, "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					Signature = "";
					LicenseManager.Save(license, null);
				}
				else
				{
					MessageBox.Show(Properties.Resources.LicenseActivationFail, "", MessageBoxButton.OK, MessageBoxImage.Hand);
					Signature = "";
				}
			}
			catch
			{
				// Any parse or verification exception silently clears the signature without
				// showing a message.
				Signature = "";
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
