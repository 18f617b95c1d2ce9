/*
 * Reads the operation name and the slot index when the dialog opens. On Okay it runs Copy, Move or
 * Swap to the chosen destination slot, or Delete, then refreshes the slots involved and closes
 * with OK. The title key depends on the operation, so the title is only set after the operation is
 * read.
 */
using NomNom.Models;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// Copies, moves or swaps the saves of a slot ("operation" Copy, Move or Swap, "index" the slot) to the chosen slot of
/// the same platform, or deletes them ("operation" Delete).
/// </summary>
public class SlotOperationDialogViewModel : DialogBase
{
    private string _operation = string.Empty;

    public SlotOperationDialogViewModel()
    {
        OkayCommand = new DelegateCommand(Okay);
        CancelCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Cancel));
    }

    /// <summary>
    /// For example, "Copy" gives the key SLOT_OPERATION_COPY.
    /// </summary>
    protected override string I18N_WINDOW_TITLE => $"SLOT_OPERATION_{_operation.ToUpperInvariant()}";

    public SlotWrapper? Source { get; private set; }

    public bool NeedsDestination => _operation != "Delete";

    /// <summary>
    /// The source slot is left out of the destinations, and Delete gets an empty list.
    /// </summary>
    public IEnumerable<SlotWrapper> Destinations => NeedsDestination ? Global.PlatformWrapper!.Slots.Where(s => s != Source) : [];

    public SlotWrapper? SelectedDestination { get; set; }

    public DelegateCommand OkayCommand { get; }

    public DelegateCommand CancelCommand { get; }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        _operation = parameters.GetValue<string>("operation");
        Source = Global.PlatformWrapper!.Slots.First(s => s.Index == parameters.GetValue<int>("index"));
        SetInternationalizationProperties();
        // An empty property name announces that every property changed, so NeedsDestination,
        // Destinations, Source and Title are read again.
        RaisePropertyChanged(string.Empty);
    }

    private void Okay()
    {
        // Without a destination the click does nothing and the dialog stays open; Delete needs no
        // destination.
        if (NeedsDestination && SelectedDestination is null)
            return;

        switch (_operation)
        {
            case "Copy": Source!.Copy(SelectedDestination!.Index); break;
            case "Move": Source!.Move(SelectedDestination!.Index); break;
            case "Swap": Source!.Swap(SelectedDestination!.Index); break;
            case "Delete": Source!.Delete(); break;
        }

        Source.Refresh();
        // SelectedDestination is null for Delete, so only the source slot is refreshed.
        SelectedDestination?.Refresh();
        CloseDialog(ButtonResult.OK);
    }
}
