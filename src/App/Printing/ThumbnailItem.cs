using System.Windows;
using System.Windows.Controls;
using BatchRunner = App.Printing.BatchWindow;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Printing
{
    public sealed partial class ThumbnailItem : UserControl
    {
        private bool selected;
        private int index;
        private string label;
        private BatchRunner owner;
        public ThumbnailItem(BatchRunner owner)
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
        public BatchRunner GetOwner() => owner;
        public void SetOwner(BatchRunner value) => owner = value;
        /// <summary>
        /// This card becomes the only selected one among the owner's abp children. The owner is
        /// then notified.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DeselectAll();
            SetSelectedState(true);
            GetOwner().ace(this);
        }
        public ThumbnailItem SetSelectedState(bool isSelected)
        {
            SetSelected(isSelected);
            if (isSelected)
            {
                SelectionBorder.BorderBrush = (Brush)AppHelper.hl;
                SelectionBorder.BorderThickness = new Thickness(2.0);
            }
            else
            {
                SelectionBorder.BorderBrush = (Brush)AppHelper.hm;
                SelectionBorder.BorderThickness = new Thickness(1.0);
            }
            return this;
        }
        /// <summary>
        /// Every child of the owner's abp must be a ThumbnailItem, or the foreach cast throws.
        /// </summary>
        private void DeselectAll()
        {
            foreach (ThumbnailItem child in GetOwner().abp.Children)
                child.SetSelectedState(false);
        }
        internal bool IsSelected() => GetSelected();
        /// <summary>
        /// The image is cleared before the count check. When the count is zero, dialog 16 is shown
        /// and the item keeps no image.
        /// </summary>
        public void ClearImage()
        {
            ThumbnailImage.Source = null;
            if (AppHelper.hk.jv().Count <= 0)
                DialogService.ShowNumberedDialog(16);
            else
                AppHelper.hk.ayf().qx(GetIndex());
        }
        public bool HasImage() => ThumbnailImage.Source != null;
    }
}
