using System.Collections.Generic;
using System.Windows;

namespace App.Printing
{
    /// <summary>
    /// Modal list of ads: one LinkTile per item, each opening its item's URL when clicked.
    /// </summary>
    public partial class ListDialog : Window
    {
        public ListDialog(List<TitledImage> items)
        {
            InitializeComponent();
            foreach (TitledImage item in items)
            {
                LinkTile tile = new LinkTile();
                tile.TITULO = item.TITULO;
                tile.IMG = item.IMG;
                tile.Subtitle = item.Description();
                tile.Url(item.Key());
                TilePanel.Children.Add(tile);
            }
        }
    }
}
