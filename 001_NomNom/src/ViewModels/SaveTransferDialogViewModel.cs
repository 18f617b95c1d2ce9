/*
 * Takes the slot chosen in the manager when the dialog opens. On Okay it opens the destination
 * folder as the chosen platform, and for each existing container of the slot it writes a copy of
 * its JSON into the destination container that has the same save type in the chosen slot number.
 * The dialog closes with OK only after every copy is written; a folder that does not exist leaves
 * the dialog open with nothing done.
 */
using libNOM.io;
using libNOM.io.Enums;
using Newtonsoft.Json.Linq;
using NomNom.Models;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// Copies the saves of a slot ("index") into a slot of another platform's folder, through that platform.
/// </summary>
public class SaveTransferDialogViewModel : DialogBase
{
    public SaveTransferDialogViewModel()
    {
        OkayCommand = new DelegateCommand(Okay);
        CancelCommand = new DelegateCommand(() => CloseDialog(ButtonResult.Cancel));
        SetInternationalizationProperties();
    }

    protected override string I18N_WINDOW_TITLE => "SAVE_TRANSFER_DIALOG_TITLE";

    public SlotWrapper? Source { get; private set; }

    public PlatformEnum[] Platforms { get; } = Enum.GetValues<PlatformEnum>().Where(p => p != PlatformEnum.Unknown).ToArray();

    public PlatformEnum SelectedPlatform { get; set; } = PlatformEnum.Steam;

    public string PathDestination { get; set; } = string.Empty;

    /// <summary>
    /// The numbers shown start at 1, and Okay subtracts 1 to match the 0-based SlotIndex, so number
    /// 1 picks SlotIndex 0.
    /// </summary>
    public int[] Numbers { get; } = Enumerable.Range(1, PlatformFolder.SlotCount).ToArray();

    public int SelectedNumber { get; set; } = 1;

    public DelegateCommand OkayCommand { get; }

    public DelegateCommand CancelCommand { get; }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        // First throws if no slot has the index that was passed in.
        Source = Global.PlatformWrapper!.Slots.First(s => s.Index == parameters.GetValue<int>("index"));
        RaisePropertyChanged(nameof(Source));
    }

    private void Okay()
    {
        if (!Directory.Exists(PathDestination))
            return;

        var platform = new PlatformFolder(PathDestination, SelectedPlatform);
        foreach (var container in Source!.Containers.Where(c => c.Exists))
        {
            // First throws if the destination has no container for that slot and save type.
            var destination = platform.GetSaveContainers().First(c => c.SlotIndex == SelectedNumber - 1 && c.SaveType == container.SaveType);
            // DeepClone gives the destination its own copy of the JSON tree, so nothing done to it
            // reaches the source save.
            platform.Rebuild(destination, (JObject)container.Data.GetJsonObject().DeepClone());
            platform.Write(destination);
        }

        CloseDialog(ButtonResult.OK);
    }
}
