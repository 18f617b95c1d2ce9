using System.Collections;
using System.Windows.Controls;
using NomNom.Models;
using Prism.Commands;

namespace NomNom.ViewModels;

/// <summary>
/// The base of the view models with filtered item grids. A view reaches them with the x:Name of a grid or of its
/// filter box ("Products" and "ProductsFilter"), which the view models switch on.
/// </summary>
public abstract class EditorAccountViewModelsBase : ModelsBase
{
    private DelegateCommand<TextBox>? _commandClearFilter;
    private DelegateCommand<TextChangedEventArgs>? _commandRefreshFilter;
    private DelegateCommand<DataGrid>? _commandMarkSelected;
    private DelegateCommand<DataGrid>? _commandUnmarkSelected;

    /// <summary>Empties the given filter box and shows its whole grid again.</summary>
    public DelegateCommand<TextBox> ClearFilterCommand => _commandClearFilter ??= new(ClearFilter);

    /// <summary>Filters a grid by the text of the box that raised the event.</summary>
    public DelegateCommand<TextChangedEventArgs> RefreshFilterCommand => _commandRefreshFilter ??= new(RefreshFilter);

    /// <summary>Sets the flag of the grid's selected rows (known, redeemed, unlocked).</summary>
    public DelegateCommand<DataGrid> MarkSelectedCommand => _commandMarkSelected ??= new(grid => ModifyCollection(grid.Name, grid.SelectedItems, true));

    /// <summary>Clears the flag of the grid's selected rows.</summary>
    public DelegateCommand<DataGrid> UnmarkSelectedCommand => _commandUnmarkSelected ??= new(grid => ModifyCollection(grid.Name, grid.SelectedItems, false));

    protected abstract void ClearFilter(TextBox parameter);

    protected abstract void RefreshFilter(TextChangedEventArgs parameter);

    protected abstract void ModifyCollection(string grid, IList collection, bool value);
}
