/*
 * Builds a list of the loaded save's inventories, lets the user select some, and passes the
 * selected ones as JSON to Global.PostAssistantInventory. The reply is shown as a code next to a
 * five-minute countdown. OnDialogOpened fills Inventories and subscribes to each item's
 * PropertyChanged, so the send command re-checks whether anything is selected. A successful
 * SendRequest restarts the timer, stores the trimmed code and moves _state from selection (0) to
 * return (1). An empty reply shows a localized error box instead and leaves the dialog in
 * selection state.
 */
using NomNom.Assistant;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Properties;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Humanizer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Resources = NomNom.Properties.Resources;

namespace NomNom.ViewModels;

public class AssistantTransferDialogViewModel : DialogBase
{
    /// <summary>
    /// Minutes used by RestartTimer to seed Countdown, so 5 becomes 00:05:00.
    /// </summary>
    private const int ASSISTANT_API_CODE_VALIDITY = 5; // minute
    private const string I18N_REQUEST_ERROR_CAPTION = "REQUEST_ERROR_CAPTION";
    private const string I18N_REQUEST_ERROR_MESSAGE = "REQUEST_ERROR_MESSAGE";

    private string _code;
    /// <summary>
    /// 0 means the selection view and 1 means the returned-code view. Only SendRequest changes it,
    /// and only from 0 to 1.
    /// </summary>
    private int _state;
    private DispatcherTimer _timer;
    private TimeSpan _time;

    public ObservableCollection<Inventory> Inventories { get; } = new();
    public TimeSpan Countdown
    {
        get => _time;
        private set => SetProperty(ref _time, value);
    }
    public bool IsStateReturn => _state == 1;
    public bool IsStateSelection => _state == 0;
    public string ReturnedCode
    {
        get => _code;
        set
        {
            SetProperty(ref _code, value);
            SendRequestCommand.RaiseCanExecuteChanged();
        }
    }
    public string WebsiteText { get; } = Resources.UriAssistantApp;
    /// <summary>
    /// nameof yields the resource key's name "UriAssistantApp", not the resource's value, unlike
    /// WebsiteText above.
    /// </summary>
    public string WebsiteUri { get; } = nameof(Resources.UriAssistantApp);
    protected override string I18N_WINDOW_TITLE { get; } = "ASSISTANT_DIALOG_TITLE";

    public AssistantTransferDialogViewModel()
    {
        // The static event keeps a reference to this instance and re-applies translated texts
        // whenever the culture switches.
        StaticI18N.OnCultureSwitch += SetInternationalizationProperties;
    }

    private DelegateCommand _commandSendRequest;
    /// <summary>
    /// Created lazily on first access, with CanSendRequest as its enable predicate.
    /// </summary>
    public DelegateCommand SendRequestCommand =>
        _commandSendRequest ?? (_commandSendRequest = new DelegateCommand(SendRequest, CanSendRequest));
    void SendRequest()
    {
        // Only inventories whose IsSelected is true are serialized, as compact single-line JSON.
        var response = Global.PostAssistantInventory(
            JsonConvert.SerializeObject(Inventories.Where(i => i.IsSelected),
                Formatting.None)
        );
        // A null or empty reply counts as failure. The state and timer stay as they were.
        if (string.IsNullOrEmpty(response))
        {
            var caption = StaticI18N.GetTranslation(I18N_REQUEST_ERROR_CAPTION);
            MessageBox.Show(StaticI18N.GetTranslation(I18N_REQUEST_ERROR_MESSAGE), caption, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // Each successful send resets the countdown to the full validity, even if a previous code
        // is still counting down.
        RestartTimer();

        // Removes surrounding double quotes from the reply, so a JSON string literal "AB12"
        // becomes AB12.
        ReturnedCode = response.Trim('"');
        _state = 1;
        // Both flags are computed from _state and have no setters, so bindings must be told
        // explicitly that they changed.
        RaisePropertyChanged(nameof(IsStateSelection));
        RaisePropertyChanged(nameof(IsStateReturn));
    }

    bool CanSendRequest() => Inventories.Any(i => i.IsSelected);

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        SetInternationalizationProperties();

        FillInventories();
        // Toggling any inventory's selection re-evaluates CanSendRequest, enabling or disabling
        // the send button.
        foreach (var inventory in Inventories) inventory.PropertyChanged += (_, _) => SendRequestCommand.RaiseCanExecuteChanged();

        SendRequestCommand.RaiseCanExecuteChanged();
    }

    private void FillInventories()
    {
        // Translated labels are fetched once here and reused for every inventory label built
        // below.
        var i18n = new
        {
            Cargo = StaticI18N.GetTranslation("SUIT_CARGO_INVENTORY_LABEL"),
            Exosuit = StaticI18N.GetTranslation("SUIT_INVENTORY_LABEL"),
            Ship = StaticI18N.GetTranslation("SHIP"),
            Storage = StaticI18N.GetTranslation("BLD_STORAGE_NAME_L"),
            Tech = StaticI18N.GetTranslation("SUIT_TECH_INVENTORY_LABEL"),
            Weapon = StaticI18N.GetTranslation("NPC_TECHSHOP_CATEGORY_WEAP"),
        };

        var root = Global.SaveContainer?.GetJsonObject();
        // Without a save container the list stays empty, so CanSendRequest returns false.
        if (root == null) return; // How could it be that nothing's here?

        // Each entry is a display label, assistant type, subtype and JSON path. The paths are only
        // resolved against root in the loop at the end.
        var inventoryDefinitions = new List<(string label, AssistantInventoryTypeEnum type, AssistantSubInventoryTypeEnum subType, string path)>()
        {
            // Exosuit
            (i18n.Exosuit, AssistantInventoryTypeEnum.Exosuit, Global.SaveContainer.IsVersion400Waypoint ? AssistantSubInventoryTypeEnum.Cargo : AssistantSubInventoryTypeEnum.General, $"{Global.SaveContainerContext}.PlayerStateData.Inventory"),
            (i18n.Tech, AssistantInventoryTypeEnum.Exosuit, AssistantSubInventoryTypeEnum.Tech, $"{Global.SaveContainerContext}.PlayerStateData.Inventory_TechOnly"),
        };

        // Exosuit
        if (!Global.SaveContainer.IsVersion400Waypoint)
            inventoryDefinitions.Add((i18n.Cargo, AssistantInventoryTypeEnum.Exosuit, AssistantSubInventoryTypeEnum.Cargo, $"{Global.SaveContainerContext}.PlayerStateData.Inventory_Cargo"));

        // Ship
        foreach (var (index, ship) in root.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.ShipOwnership[*]").Index())
        {
            // An unnamed ship is labelled by its 1-based position, a named one by its name in
            // quotes. For example, the third unnamed ship's tech entry reads "{Ship} 3: {Tech}".
            var name = ship.SelectToken("Name").Value<string>();
            if (string.IsNullOrEmpty(name)) name = (index + 1).ToString();
            else name = $"\"{name}\"";

            inventoryDefinitions.Add(
                ($"{i18n.Ship} {name}: {i18n.Exosuit}", AssistantInventoryTypeEnum.Starship, Global.SaveContainer.IsVersion400Waypoint ? AssistantSubInventoryTypeEnum.Cargo : AssistantSubInventoryTypeEnum.General, $"{ship.Path}.Inventory"));

            inventoryDefinitions.Add(
                ($"{i18n.Ship} {name}: {i18n.Tech}", AssistantInventoryTypeEnum.Starship, AssistantSubInventoryTypeEnum.Tech, $"{ship.Path}.Inventory_TechOnly"));

            // A separate ship cargo inventory is added only when the 385 flag is set and the 400
            // flag is not. With the 400 flag, the main inventory is already typed as Cargo.
            if (Global.SaveContainer.IsVersion385Outlaws && !Global.SaveContainer.IsVersion400Waypoint)
                inventoryDefinitions.Add(
                    ($"{i18n.Ship} {name}: {i18n.Cargo}", AssistantInventoryTypeEnum.Starship, AssistantSubInventoryTypeEnum.Cargo, $"{ship.Path}.Inventory_Cargo"));
        }

        // Multitool
        foreach (var (index, multitool) in root.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.Multitools[*]").Index())
        {
            var name = multitool.SelectToken("Name").Value<string>();
            if (string.IsNullOrEmpty(name)) name = (index + 1).ToString();
            else name = $"\"{name}\"";

            inventoryDefinitions.Add(
                ($"{i18n.Weapon} {name}", AssistantInventoryTypeEnum.MultiTool, AssistantSubInventoryTypeEnum.Tech, $"{multitool.Path}.Store"));
        }

        // Vehicle
        foreach (var (index, vehicle) in root.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.VehicleOwnership[*]").Index())
        {
            var name = vehicle.SelectToken("Name").Value<string>();
            // The vehicle type comes from the array position, not from any field of the vehicle
            // token. Hovercraft entries are skipped entirely.
            var type = index.DenumerateTo<VehicleTypeEnum>();
            if (type == VehicleTypeEnum.Hovercraft) continue;
            var assistantType = type switch
            {
                VehicleTypeEnum.Buggy => AssistantInventoryTypeEnum.Roamer,
                VehicleTypeEnum.Bike => AssistantInventoryTypeEnum.Nomad,
                VehicleTypeEnum.WheeledBike => AssistantInventoryTypeEnum.Pilgrim,
                VehicleTypeEnum.Truck => AssistantInventoryTypeEnum.Colossus,
                VehicleTypeEnum.Submarine => AssistantInventoryTypeEnum.Nautilon,
                VehicleTypeEnum.Mech => AssistantInventoryTypeEnum.Minotaur,
                _ => AssistantInventoryTypeEnum.Unknown,
            };

            // An unnamed vehicle gets its humanized type name as its label.
            inventoryDefinitions.Add(
                (
                    string.IsNullOrEmpty(name) ? type.Humanize() : name,
                    assistantType,
                    Global.SaveContainer.IsVersion400Waypoint ? AssistantSubInventoryTypeEnum.Cargo : AssistantSubInventoryTypeEnum.General,
                    $"{vehicle.Path}.Inventory"
                )
            );

            // Vehicle tech inventories are listed only for saves with the 400 flag.
            if (Global.SaveContainer.IsVersion400Waypoint)
            {
                inventoryDefinitions.Add(
                    (
                        string.IsNullOrEmpty(name) ? type.Humanize() : name,
                        assistantType,
                        AssistantSubInventoryTypeEnum.Tech,
                        $"{vehicle.Path}.Inventory_TechOnly"
                    )
                );
            }
        }

        // Freighter
        inventoryDefinitions.Add(
            (i18n.Exosuit, AssistantInventoryTypeEnum.Freighter, Global.SaveContainer.IsVersion400Waypoint ? AssistantSubInventoryTypeEnum.Cargo : AssistantSubInventoryTypeEnum.General, $"{Global.SaveContainerContext}.PlayerStateData.FreighterInventory"));
        inventoryDefinitions.Add(
            (i18n.Tech, AssistantInventoryTypeEnum.Freighter, AssistantSubInventoryTypeEnum.Tech, $"{Global.SaveContainerContext}.PlayerStateData.FreighterInventory_TechOnly"));

        // Freighter cargo follows the same rule as ship cargo, but requires the 394 flag.
        if (Global.SaveContainer.IsVersion394Endurance && !Global.SaveContainer.IsVersion400Waypoint)
            inventoryDefinitions.Add(
                (i18n.Cargo, AssistantInventoryTypeEnum.Freighter, AssistantSubInventoryTypeEnum.Cargo, $"{Global.SaveContainerContext}.PlayerStateData.FreighterInventory_Cargo"));

        // Storage
        for (var i = 0; i < 10; i++)
        {
            // Exactly ten chests are read. Chest1Inventory through Chest10Inventory map to
            // StorageContainer0 through StorageContainer9.
            var token = root.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.Chest{i + 1}Inventory");
            var name = token.SelectToken("Name").Value<string>();

            // Nested chests are named several times until we cannot nest them. We need to detect the fact we cannot
            // nest them anymore to return the correct translation.
            if (name == "BLD_STORAGE_NAME") name = i18n.Storage;
            else name = StaticI18N.GetTranslation(name);

            // DehumanizeToString turns the text "StorageContainer{i}" into the matching
            // AssistantInventoryTypeEnum member.
            inventoryDefinitions.Add(
                (name, $"StorageContainer{i}".DehumanizeToString<AssistantInventoryTypeEnum>(), AssistantSubInventoryTypeEnum.Cargo, token.Path));
        }

        // Cooking
        inventoryDefinitions.Add(
            (StaticI18N.GetTranslation("UI_PANTRY_TITLE"), AssistantInventoryTypeEnum.NutrientProcessor, AssistantSubInventoryTypeEnum.Cargo, $"{Global.SaveContainerContext}.PlayerStateData.CookingIngredientsInventory"));

        foreach (var inventoryDefinition in inventoryDefinitions)
        {
            var (name, type, subType, path) = inventoryDefinition;
            var inventory = root.SelectToken(path);
            var slots = new List<Slot>();

            // Slots are ordered by row (Y) and then column (X), so the serialized order follows
            // the grid reading order.
            foreach (var slot in inventory.SelectTokens("Slots[*]").OrderBy(j => j["Index"]["Y"]).ThenBy(j => j["Index"]["X"]))
            {
                // Only the part of the id before '#' is looked up. Slots whose item Global.GetItem
                // cannot resolve are dropped.
                var item = Global.GetItem(slot.SelectToken("Id").Value<string>().Split('#')[0]);
                if (item is null) continue;
                // Technology items are always sent with quantity 1, whatever Amount the slot
                // holds.
                var quantity = item.IsTechnology ? 1 : slot.SelectToken("Amount").Value<long>();

                slots.Add(new()
                {
                    GameId = item.Id[1..], // Remove "^"
                    Quantity = quantity
                });
            }

            // Inventories with no resolvable slots are omitted, so they never appear as
            // selectable.
            if (slots.Any())
            {
                Inventories.Add(new()
                {
                    Name = name,
                    Slots = slots.ToArray(),
                    SubType = subType,
                    Type = type
                });
            }
        }
    }

    private void RestartTimer()
    {
        Countdown = TimeSpan.FromMinutes(ASSISTANT_API_CODE_VALIDITY);
        // Stops the previous timer so that two timers never decrement the same countdown.
        _timer?.Stop();

        _timer = new DispatcherTimer(
            new(0, 0, 1), DispatcherPriority.Normal,
            delegate (object sender, EventArgs e)
            {
                // Each one-second tick subtracts a second, so five minutes takes 300 ticks to
                // reach zero.
                Countdown = _time.Add(TimeSpan.FromSeconds(-1));
                // Exact equality works because the countdown starts on whole minutes and steps by
                // whole seconds.
                if (_time == TimeSpan.Zero) _timer.Stop();
            },
            Application.Current.Dispatcher
        );
        _timer.Start();
    }
}
