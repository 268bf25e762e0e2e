/*
 * A clickable card that shows one PhotoPage's thumbnail and subtitle for a BatchWindow. A click
 * registers the page in the shared session under the session's current template, then passes it to
 * the owning window.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Printing
{
    public sealed partial class ImageCard : UserControl
    {
        private string key;
        private string caption;
        private PhotoPage item;
        private BatchWindow owner;
        public ImageCard(BatchWindow owner, PhotoPage item)
        {
            SetOwner(owner);
            SetItem(item);
            InitializeComponent();
            DataContext = this;
            // Thumbnail exists only after InitializeComponent, so rendering has to follow it.
            GetItem().RenderTo(Thumbnail);
            Caption = FitCaption(item.GetSubtitle());
        }
        public string GetKey() => key;
        public void SetKey(string value) => key = value;
        public string Caption
        {
            get => caption;
            set => caption = value;
        }
        public PhotoPage GetItem() => item;
        public void SetItem(PhotoPage value) => item = value;
        public BatchWindow GetOwner() => owner;
        public void SetOwner(BatchWindow value) => owner = value;
        public void OnMouseDown(object sender, RoutedEventArgs e) => ApplySelection();
        public void ApplySelection()
        {
            // The item is registered before the owner is told, so OnTemplateChosen sees the new page.
            AppHelper.Session.AddPage(GetItem(), AppHelper.Session.Template());
            GetOwner().OnTemplateChosen(GetItem());
        }
        private string FitCaption(string text)
        {
            // Example: a 15-character subtitle gets size 12, an 11- or 12-character one gets 17,
            // and 10 or fewer keep the XAML size. The text comes back unchanged, and a null
            // subtitle would throw here.
            if (text.Length > 12)
                CaptionBlock.FontSize = 12.0;
            else if (text.Length > 10)
                CaptionBlock.FontSize = 17.0;
            return text;
        }
    }
}
