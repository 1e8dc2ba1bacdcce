using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace Welnovel.Analytic3.UserControls
{
    /// <summary>
    /// Лицензии продукта в окне «О программе» и приём ключа лицензии из буфера обмена
    /// </summary>
    public partial class LicenseManager
    {
        private readonly DispatcherTimer _scanTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private IEnumerable<string> _products = Enumerable.Empty<string>();

        /// <summary>Ключ принят: лицензия проверена и сохранена</summary>
        public event EventHandler Registered;

        public LicenseManager()
        {
            InitializeComponent();
            txtHowToRegister.Text = AboutDialogM.Properties.Resources.LicenseManager_HowToRegister;
            btnRegister.Content = AboutDialogM.Properties.Resources.LicenseManager_Зарегистрировать;
            _scanTimer.Tick += (sender, e) => CheckBuffer();
        }

        /// <summary>Показывает лицензии продукта и поддерживаемых им продуктов</summary>
        public void Select(string productText, IEnumerable<string> supportProjects, bool isLicenseValid)
        {
            _products = new[] { productText }.Concat(supportProjects ?? Enumerable.Empty<string>()).Where(p => !string.IsNullOrEmpty(p)).ToArray();
            lstLicenses.ItemsSource = Welnovel.Cryptography.LicenseManager.Licenses.Where(l => _products.Contains(l.Product)).ToArray();
            btnRegister.Visibility = isLicenseValid ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Берёт ключ из буфера обмена; проверенную лицензию сохраняет и сообщает о регистрации.
        /// false - в буфере нет верного ключа.
        /// </summary>
        public bool CheckBuffer()
        {
            var license = Clipboard.ContainsText() ? CommonAbout.TakeLicense(Clipboard.GetText(), _products) : null;
            if (license == null)
                return false;
            FinishScanBuffer();
            Welnovel.Cryptography.LicenseManager.Licenses.Add(license);
            Welnovel.Cryptography.LicenseManager.Save(license);
            Registered?.Invoke(this, new RegisteredEventArgs(false));
            return true;
        }

        /// <summary>Проверяет буфер обмена раз в секунду до FinishScanBuffer</summary>
        public void StartScanBuffer()
        {
            _scanTimer.Start();
        }

        public void FinishScanBuffer()
        {
            _scanTimer.Stop();
        }

        private void RegisterClick(object sender, RoutedEventArgs e)
        {
            CheckBuffer();
        }
    }
}
