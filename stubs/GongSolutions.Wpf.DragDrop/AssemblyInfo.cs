// Stand-in for GongSolutions.Wpf.DragDrop's XAML namespace mapping (the package is not served here).
using System.Windows.Markup;

// XAML uses the attached properties as xmlns:dd="urn:gong-wpf-dragdrop", e.g. dd:DragDrop.IsDropTarget="True".
[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]
[assembly: XmlnsPrefix("urn:gong-wpf-dragdrop", "dd")]
