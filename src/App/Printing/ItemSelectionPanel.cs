/*
 * A panel fills a combo box with ComboItem wrappers through AddItem and keeps, in the public
 * CheckedItems list, the content of each check box the user ticks. OnItemCheckChanged adds an
 * entry when a box is checked and removes one when it is unchecked. ClearItems empties the combo
 * box and the list together, so the two stay in step.
 */
namespace App.Printing {
	/// <summary>
	/// Lógica de interacción para ItemSelectionPanel.xaml
	/// </summary>
	public sealed partial class ItemSelectionPanel : System.Windows.Controls.UserControl {
		/// <summary>
		/// Duplicates are allowed. If two boxes with the same content are checked, the text appears
		/// twice, and unchecking one removes only one entry.
		/// </summary>
		public System.Collections.Generic.List<string> CheckedItems = new System.Collections.Generic.List<string>();
		private sealed partial class ComboItem {
			private string text;
			private bool isChecked;
			public string Text {
				get { return this.text; }
				set { this.text = value; }
			}
			public ComboItem(string itemText) {
				this.Text = itemText;
			}
		}
		public ItemSelectionPanel() {
			this.InitializeComponent();
			// The control is its own DataContext, so XAML bindings resolve against its members.
			this.DataContext = this;
			this.LoadItems();
		}
		private void LoadItems() {}
		public void AddItem(string itemText) {
			this.SourceCombo.Items.Add(new ItemSelectionPanel.ComboItem(itemText));
		}
		internal void ClearItems() {
			this.SourceCombo.Items.Clear();
			this.CheckedItems.Clear();
		}
		internal bool HasItems() {
			return this.SourceCombo.Items.Count > 0;
		}
		private void OnSourceSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {}
		private void OnItemCheckChanged(object sender, System.Windows.RoutedEventArgs e) {
			System.Console.WriteLine(sender.GetType());
			System.Windows.Controls.CheckBox checkBox = sender as System.Windows.Controls.CheckBox;
			if (checkBox != null) {
				if (checkBox.IsChecked.Value) {
					// Null content is stored as an empty string, so add and remove use the same
					// key for it.
					this.CheckedItems.Add((checkBox.Content != null) ? checkBox.Content.ToString() : string.Empty);
				} else {
					this.CheckedItems.Remove((checkBox.Content != null) ? checkBox.Content.ToString() : string.Empty);
				}
			}
		}
	}
}
