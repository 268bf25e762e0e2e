/*
 * A selectable slot thumbnail in a BatchWindow's slotPanel, with an index and a label kept for its
 * owner. A click clears the selection on every sibling, highlights this one and reports it to the
 * owner. ClearImage empties the picture and removes this slot's page from the session's current
 * page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Printing
{
    public sealed partial class ThumbnailItem : UserControl
    {
        private bool selected;
        private int index;
        private string label;
        private BatchWindow owner;
        public ThumbnailItem(BatchWindow owner)
        {
            SetOwner(owner);
            InitializeComponent();
        }
        private bool GetSelected() => selected;
        private void SetSelected(bool value) => selected = value;
        public int GetIndex() => index;
        public void SetIndex(int value) => index = value;
        public string GetLabel() => label;
        internal void SetLabel(string value) => label = value;
        public BatchWindow GetOwner() => owner;
        public void SetOwner(BatchWindow value) => owner = value;
        /// <summary>
        /// This card becomes the only selected one among the owner's slotPanel children. The owner is
        /// then notified.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Deselecting comes first because this card is itself one of the slotPanel children;
            // selecting it before the loop would clear it again.
            DeselectAll();
            SetSelectedState(true);
            // The owner is called after the state is set, so IsSelected already returns true
            // there.
            GetOwner().OnSlotSelected(this);
        }
        /// <summary>
        /// Returns this so calls can be chained. A selected card gets a 2-pixel border in the
        /// selected brush, an unselected one a 1-pixel border in the default brush.
        /// </summary>
        public ThumbnailItem SetSelectedState(bool isSelected)
        {
            SetSelected(isSelected);
            if (isSelected)
            {
                SelectionBorder.BorderBrush = AppHelper.SelectedBrush;
                SelectionBorder.BorderThickness = new Thickness(2.0);
            }
            else
            {
                SelectionBorder.BorderBrush = AppHelper.DefaultBrush;
                SelectionBorder.BorderThickness = new Thickness(1.0);
            }
            return this;
        }
        /// <summary>
        /// Every child of the owner's slotPanel must be a ThumbnailItem, or the foreach cast throws.
        /// </summary>
        private void DeselectAll()
        {
            foreach (ThumbnailItem child in GetOwner().slotPanel.Children)
                child.SetSelectedState(false);
        }
        internal bool IsSelected() => GetSelected();
        public void ClearImage()
        {
            ThumbnailImage.Source = null;
            // The picture is cleared even when no pages exist; in that case numbered dialog 16 is
            // shown instead of removing anything. HasImage returns false afterwards either way.
            if (AppHelper.Session.Pages().Count <= 0)
                DialogService.ShowNumberedDialog(16);
            else
                AppHelper.Session.CurrentPage().RemovePage(GetIndex());
        }
        public bool HasImage() => ThumbnailImage.Source != null;
    }
}
