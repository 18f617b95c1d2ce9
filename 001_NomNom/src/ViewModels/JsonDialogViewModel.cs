using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NomNom.Models;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace NomNom.ViewModels;

/// <summary>
/// Shows the JSON of the loaded save under "path" as a tree; the value of the selected node can be replaced by new JSON,
/// which is written into the save in memory (written to disk with the save).
/// </summary>
public class JsonDialogViewModel : DialogBase
{
    public JsonDialogViewModel()
    {
        ApplyCommand = new DelegateCommand(Apply);
        CloseCommand = new DelegateCommand(() => CloseDialog(ButtonResult.OK));
        SetInternationalizationProperties();
    }

    protected override string I18N_WINDOW_TITLE => "JSON_DIALOG_TITLE";

    public TreeNode[] Nodes { get; private set; } = [];

    public TreeNode? SelectedNode
    {
        get;
        set
        {
            SetProperty(ref field, value);
            Text = value?.Value?.ToString(Formatting.Indented) ?? string.Empty;
        }
    }

    public string Text
    {
        get;
        set => SetProperty(ref field, value);
    } = string.Empty;

    public DelegateCommand ApplyCommand { get; }

    public DelegateCommand CloseCommand { get; }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        var path = parameters.GetValue<string>("path");
        var container = Global.SaveContainerWrapper!;

        container.RebuildTree();
        Nodes = container.Tree!.Descendants().Where(n => n.Path == path).Take(1).ToArray();
        RaisePropertyChanged(nameof(Nodes));
    }

    private void Apply()
    {
        if (SelectedNode is null || string.IsNullOrWhiteSpace(Text))
            return;

        try
        {
            SelectedNode.RebuildTree(Text);
        }
        catch (JsonException e)
        {
            MessageBox.Show(e.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        var container = Global.SaveContainerWrapper!;
        container.Rebuild((JObject)container.Tree!.Value);
    }
}
