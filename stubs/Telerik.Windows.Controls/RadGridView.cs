// Stand-in for Telerik UI for WPF's RadGridView (a commercial control that is not served).
// WPF's DataGrid already offers all that NasLogin calls: ItemsSource, SelectedItems, MouseDoubleClick and Focus.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
    }
}
