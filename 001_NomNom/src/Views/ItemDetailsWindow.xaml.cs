using NomNom.Models;
using NomNom.Models.Database;
using System.Windows;

namespace NomNom.Views;

/// <summary>
/// The details of one item: name, category, type, id, icon and the ingredients it is made of.
/// </summary>
public partial class ItemDetailsWindow : Window
{
    public ItemDetailsWindow(ItemWrapper item)
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
        DataContext = item;

        if (item.HasRequirements)
        {
            Requirements.ItemsSource = ((Requirement[])item.Data!.Requirements).Select(r => new { Item = Global.GetItem(r.Id), r.Amount }).ToList();
        }
    }

    /// <summary>
    /// The details of a wiki topic: its name, category, id and icon; it is made of nothing.
    /// </summary>
    public ItemDetailsWindow(WikiWrapper topic)
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();
        DataContext = topic;
    }
}
