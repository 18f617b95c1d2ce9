using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace NomNom
{
    public static partial class StaticI18N
    {
        // The texts set in XAML are keys: each translated property keeps its key here, so that a culture switch translates it again.
        private static readonly ConditionalWeakTable<DependencyObject, Dictionary<DependencyProperty, string>> Keys = new();

        private static readonly (System.Type Owner, DependencyProperty Property)[] TranslatedProperties =
        {
            (typeof(TextBlock), TextBlock.TextProperty),
            (typeof(ContentControl), ContentControl.ContentProperty),
            (typeof(HeaderedContentControl), HeaderedContentControl.HeaderProperty),
            (typeof(HeaderedItemsControl), HeaderedItemsControl.HeaderProperty),
            (typeof(FrameworkElement), FrameworkElement.ToolTipProperty),
            (typeof(Window), Window.TitleProperty),
            (typeof(DataGridColumn), DataGridColumn.HeaderProperty),
        };

        /// <summary>
        /// Called before InitializeComponent: once the element is loaded, the texts in its XAML are translated, and again on
        /// every culture switch while it is loaded.
        /// </summary>
        public static void RegisterFrameworkElement( FrameworkElement element )
        {
            void Translate() => TranslateTree( element );

            element.Loaded += (_, _) =>
            {
                Translate();
                OnCultureSwitch += Translate;
            };
            element.Unloaded += (_, _) => OnCultureSwitch -= Translate;
        }

        private static void TranslateTree( DependencyObject node )
        {
            TranslateProperties( node );

            if (node is DataGrid dataGrid)
                foreach (var column in dataGrid.Columns)
                    TranslateProperties( column );

            foreach (var child in LogicalTreeHelper.GetChildren( node ).OfType<DependencyObject>())
                TranslateTree( child );
        }

        private static void TranslateProperties( DependencyObject node )
        {
            var keys = Keys.GetOrCreateValue( node );

            foreach (var (_, property) in TranslatedProperties.Where( p => p.Owner.IsInstanceOfType( node ) ))
            {
                if (!keys.TryGetValue( property, out string? key ))
                {
                    // Only a plain text set on the element is a key; bound or inherited values are left alone.
                    if (node.ReadLocalValue( property ) is not string text || string.IsNullOrWhiteSpace( text ))
                        continue;

                    keys[property] = key = text;
                }

                node.SetValue( property, GetTranslation( key ) );
            }
        }
    }
}
