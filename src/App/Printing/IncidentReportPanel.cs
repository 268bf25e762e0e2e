/*
 * A user control collects an incident report made of a summary, an email, a contact and a
 * description, and sends it together with the equipment name and several settings values.
 * Text-change handlers call UpdateSubmitState, which uses IsFilled and IsValidEmail, so the submit
 * button is enabled only while the form passes both checks. IsValidEmail first rewrites the host
 * part through EncodeHostName and then matches the pattern. The two link buttons share the
 * linkRecentlyOpened flag, which a background thread clears after five seconds. A third link opens
 * an info page chosen by the current language.
 */
namespace App.Printing {
	using System.Linq;
	using System.Windows.Media;
	
	using System.Windows.Controls;
	using System.Windows;
	using System.Windows.Input;
	using System;
	using System.Diagnostics;
	using System.Threading;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Lógica de interacción para IncidentReportPanel.xaml
	/// </summary>
	public sealed partial class IncidentReportPanel : System.Windows.Controls.UserControl {
		public IncidentReportPanel() {
			this.InitializeComponent();
			AppSettings.GetInstance().GetValue(StringResources.Get(-108802496));
		}
		/// <summary>
		/// Set by either link handler and cleared by ResetLinkCooldown on another thread. While it
		/// is true, a link click shows dialog 9 instead of opening a page.
		/// </summary>
		private bool linkRecentlyOpened;
		/// <summary>
		/// OnContactPreviewTextInput rejects any typed text that this pattern matches.
		/// </summary>
		private static readonly System.Text.RegularExpressions.Regex ContactInputFilter = new System.Text.RegularExpressions.Regex(StringResources.Get(-108792134));
		private static string siteRoot = MainWindow.DefaultLabel;
		/// <summary>
		/// Static field initializers run in textual order, so siteRoot is already assigned when
		/// this concatenation reads it.
		/// </summary>
		private static string infoPageBase = siteRoot + StringResources.Get(-108795535);
		private void OnInfoLinkClick(object sender, System.Windows.RoutedEventArgs e) {
			// Default page suffix. Espanyol, and any language not listed below, keep this value.
			string page = StringResources.Get(-108795631);
			switch (LocalizationManager.GetInstance().CurrentLanguage) {
				case global::Language.Catalan: {
					page = StringResources.Get(-108795610);
					break;
				}
				case global::Language.Euskara: {
					page = StringResources.Get(-108795601);
					break;
				}
				case global::Language.English: {
					page = StringResources.Get(-108795596);
					break;
				}
				case global::Language.Deutsch: {
					page = StringResources.Get(-108795587);
					break;
				}
				case global::Language.Polski: {
					page = StringResources.Get(-108795198);
					break;
				}
				case global::Language.Nederlands: {
					page = StringResources.Get(-108795189);
					break;
				}
				case global::Language.Italiano: {
					page = StringResources.Get(-108795184);
					break;
				}
				case global::Language.Frances: {
					page = StringResources.Get(-108795175);
					break;
				}
				case global::Language.Espanyol: {
					break;
				}
			}
			Process.Start(infoPageBase + page);
		}
		private void OnPrimaryLinkClick(object sender, System.Windows.RoutedEventArgs e) {
			// A first click opens the page and shows dialog 8. A second click within about five
			// seconds shows only dialog 9. Every click sets the flag and starts a new reset
			// thread, so the earliest pending reset clears it.
			if (!this.linkRecentlyOpened) {
				Process.Start(AppHelper.WebBaseUrl + AppHelper.PrimaryLinkPath);
				DialogService.ShowNumberedDialog(8);
			} else {
				DialogService.ShowNumberedDialog(9);
			}
			AppHelper.LogInfo(StringResources.Get(-108795154), this);
			this.linkRecentlyOpened = true;
			new Thread(this.ResetLinkCooldown).Start();
		}
		/// <summary>
		/// Shares the same flag as the primary link, so a click on either link holds back both
		/// links during the cooldown.
		/// </summary>
		private void OnSecondaryLinkClick(object sender, System.Windows.RoutedEventArgs e) {
			if (!this.linkRecentlyOpened) {
				Process.Start(AppHelper.WebBaseUrl + AppHelper.SecondaryLinkPath);
				DialogService.ShowNumberedDialog(8);
			} else {
				DialogService.ShowNumberedDialog(9);
			}
			AppHelper.LogInfo(StringResources.Get(-108795154), this);
			this.linkRecentlyOpened = true;
			new Thread(this.ResetLinkCooldown).Start();
		}
		private void ResetLinkCooldown() {
			// Running as a background thread means a pending sleep does not keep the process alive
			// at exit.
			Thread.CurrentThread.IsBackground = true;
			Thread.Sleep(5000);
			this.linkRecentlyOpened = false;
		}
		private void OnSubmitClick(object sender, System.Windows.RoutedEventArgs e) {
			// The last constructor argument is 0 when the setting equals the given resource
			// string, and 1 otherwise.
			int flag = 1;
			if (AppSettings.GetInstance().GetValue(StringResources.Get(-108799605)).Equals(StringResources.Get(-108798290))) {
				flag = 0;
			}
			IXRIVEX.Auxiliar.Items.Incidencia incident = new IXRIVEX.Auxiliar.Items.Incidencia(this.summaryBox.Text, this.emailBox.Text, this.GetContactText(), this.descriptionBox.Text, AppHelper.GetEquipmentName(), AppSettings.GetInstance().GetValue(StringResources.Get(-108799530)), AppSettings.GetInstance().GetValue(StringResources.Get(-108799490)), flag);
			// On success the report's number is shown in a translated message. Summary and
			// description are cleared, while email and contact are kept for a later report.
			if (incident.Enviar()) {
				DialogService.ShowAlertDialog(System.Windows.Window.GetWindow(this), string.Format(LocalizationManager.GetInstance().Translate(StringResources.Get(-108795245)), incident.Number));
				AppHelper.LogInfo(StringResources.Get(-108795221), this);
				this.summaryBox.Text = string.Empty;
				this.descriptionBox.Text = string.Empty;
			} else {
				DialogService.ShowNumberedDialog(29);
				AppHelper.LogInfo(StringResources.Get(-108795328), this);
			}
		}
		private void OnEmailTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
			// TextChanged may fire while the XAML is still loading, before every named box is
			// assigned, so the handler does nothing until all four exist.
			if ((null == this.summaryBox) || (null == this.descriptionBox) || (null == this.submitButton) || (null == this.emailBox)) {
				return;
			}
			bool valid = this.IsValidEmail(this.emailBox.Text);
			string text = this.emailBox.Text;
			if ((text == null) && (text == string.Empty) && (text != StringResources.Get(-108799485)) && (text.Last() == '*')) {
				this.emailBox.BorderBrush = new SolidColorBrush(Color.FromRgb(0xE8, 0x66, 0xFF));
			} else if (valid) {
				this.emailBox.BorderThickness = new Thickness(1, 1, 1, 1);
				this.emailBox.BorderBrush = new SolidColorBrush(Color.FromRgb(0xE8, 0x66, 0xFF));
			} else {
				this.emailBox.BorderThickness = new Thickness(2, 2, 2, 2);
				this.emailBox.BorderBrush = System.Windows.Media.Brushes.Red;
			}
			this.UpdateSubmitState();
		}
		private void OnRequiredTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
			if ((null == this.summaryBox) || (null == this.descriptionBox) || (null == this.submitButton) || (null == this.emailBox)) {
				return;
			}
			this.UpdateSubmitState();
		}
		private void UpdateSubmitState() {
			bool summaryFilled = this.IsFilled(this.summaryBox.Text);
			bool descriptionFilled = this.IsFilled(this.descriptionBox.Text);
			bool emailValid = this.IsValidEmail(this.emailBox.Text);
			this.submitButton.IsEnabled = ((summaryFilled && emailValid) && descriptionFilled);
		}
		private void OnContactPreviewTextInput(object sender, TextCompositionEventArgs e) {
			// Setting Handled stops the input, so matching text never reaches the box.
			e.Handled = ContactInputFilter.IsMatch(e.Text);
		}
		private bool IsFilled(string text) {
			// Null, empty, the placeholder resource string and any text ending in '*' all count as
			// not filled. For example, "Name*" returns false.
			return ((text != null) && (text != string.Empty) && (text != StringResources.Get(-108799485)) && (text.Last() != '*'));
		}
		private bool IsValidEmail(string email) {
			if (!this.IsFilled(email)) {
				return false;
			}
			try {
				// Each regex step has its own timeout. A timeout or any other exception, including
				// a host that IdnMapping rejects, is logged and treated as invalid instead of
				// reaching the handler.
				email = System.Text.RegularExpressions.Regex.Replace(email, StringResources.Get(-108795538), IncidentReportPanel.EncodeHostName, RegexOptions.None, TimeSpan.FromMilliseconds(200));
			} catch (Exception ex) {
				AppHelper.LogError(typeof(IncidentReportPanel), StringResources.Get(-108795284), ex);
				return false;
			}
			try {
				return System.Text.RegularExpressions.Regex.IsMatch(email, StringResources.Get(-108795384), RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
			} catch (Exception ex) {
				AppHelper.LogError(typeof(IncidentReportPanel), StringResources.Get(-108795284), ex);
				return false;
			}
		}
		private string GetContactText() {
			// The placeholder text is replaced by another resource string, so the placeholder
			// itself is never sent.
			if (this.contactBox.Text != StringResources.Get(-108795351)) {
				return this.contactBox.Text;
			} else {
				return StringResources.Get(-108802995);
			}
		}
		internal static string EncodeHostName(System.Text.RegularExpressions.Match match) {
			System.Globalization.IdnMapping mapping = new System.Globalization.IdnMapping();
			// Group 2 is converted to its ASCII IDN form and group 1 is kept as it is. For
			// example, "user@" plus "bücher.example" gives "user@xn--bcher-kva.example".
			string domain = mapping.GetAscii(match.Groups[2].Value);
			return match.Groups[1].Value + domain;
		}
	}
}
