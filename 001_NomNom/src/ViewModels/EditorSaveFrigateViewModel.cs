/*
 * Backs the frigate editor page. It reads the FleetFrigates array of the loaded save as JSON,
 * wraps each entry by its array position in a FrigateWrapper, and exposes the selected one plus
 * translated option lists to the view. Commands either edit the save JSON directly (finishing an
 * expedition, repairing, copying) or go through the selected wrapper's properties (seeds, traits,
 * level, class, race and type). Every JSON path is rooted at Global.SaveContainerContext and read
 * through the JObject property on each access. After the collection dialog, which can change the
 * save, the wrapper list is rebuilt from the JSON, and settings changes re-evaluate whether the
 * JSON viewer may open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using LazyCache;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;
using NomNom.Models;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Serilog;
using libNOM.collect;
using libNOM.collect.Enums;
using libNOM.io.Enums;
using Ookii.Dialogs.Wpf;

namespace NomNom.ViewModels
{
	public class EditorSaveFrigateViewModel : ModelsBase
	{
		/// <summary>
		/// Each command is created on the first read of its public property through ??=, so these
		/// fields stay null until the view binds them.
		/// </summary>
		private DelegateCommand _commandAddImage;
		private DelegateCommand _commandDeleteFrigate;
		private DelegateCommand _commandExportCollection;
		private DelegateCommand<string> _commandGenerateSeed;
		private DelegateCommand _commandOpenCollection;
		private DelegateCommand _commandOpenDiscord;
		private DelegateCommand _commandOpenJson;
		private DelegateCommand _commandFinishExpedition;
		private DelegateCommand _commandRepair;
		private DelegateCommand<string> _commandRemoveTrait;
		private DelegateCommand _commandFastforward;
		private DelegateCommand _commandCopyFrigate;
		private readonly IDialogService _dialogService;
		/// <summary>
		/// Hours subtracted from the expedition start time when an expedition is forced to finish.
		/// </summary>
		private const int MAX_HOURS_EXPEDITION = 28;
		private const string I18N_DELETE_CONFIRM_CAPTION = "DELETE_FRIGATE_CONFIRM_CAPTION";
		private const string I18N_DELETE_CONFIRM_MESSAGE = "DELETE_FRIGATE_CONFIRM_MESSAGE";
		private FrigateWrapper _selectedFrigate;
		/// <summary>
		/// Position of the selection in FrigateCollection, set by the view and by the delete and
		/// reopen code; the SelectedFrigate setter only announces it and does not change it.
		/// </summary>
		private int _selectedFrigateIndex;

		public bool HasMultipleInCollection => FrigateCollection.Count > 1;

		/// <summary>
		/// Copying is limited to the database's MaxOwnership frigates.
		/// </summary>
		public bool HasNotMax => FrigateCollection.Count < Global.GetDatabase().Globals.Frigates.MaxOwnership;

		/// <summary>
		/// False outside the Main context, where the wrappers get no collection data.
		/// </summary>
		public bool HasCollectionData => SelectedFrigate?.CollectionData is not null;

		/// <summary>
		/// Setting the frigate re-announces every property derived from it, so the index combo
		/// boxes and enablement bindings read the new wrapper.
		/// </summary>
		public FrigateWrapper SelectedFrigate
		{
			get => _selectedFrigate;
			set
			{
				SetProperty(ref _selectedFrigate, value);
				RaisePropertyChanged(nameof(SelectedFrigateIndex));
				RaisePropertyChanged(nameof(SelectedClassIndex));
				RaisePropertyChanged(nameof(SelectedRaceIndex));
				RaisePropertyChanged(nameof(SelectedTypeIndex));
				RaisePropertyChanged(nameof(HasCollectionData));
				RaisePropertyChanged(nameof(IsFrigateSelected));
			}
		}

		/// <summary>
		/// False when the save has no frigates, which the frigate buttons and fields need.
		/// </summary>
		public bool IsFrigateSelected => SelectedFrigate is not null;

		public int SelectedFrigateIndex
		{
			get => _selectedFrigateIndex;
			set => SetProperty(ref _selectedFrigateIndex, value);
		}

		public string SelectedExportType { get; set; }

		/// <summary>
		/// Yields -1 when nothing is selected, which leaves a bound combo box empty; the setter
		/// requires a selected frigate. Race and type below work the same way.
		/// </summary>
		public int SelectedClassIndex
		{
			get => SelectedFrigate?.Class ?? -1;
			set
			{
				SelectedFrigate.Class = value;
				RaisePropertyChanged(nameof(SelectedClassIndex));
			}
		}

		public int SelectedRaceIndex
		{
			get => SelectedFrigate?.Race ?? -1;
			set
			{
				SelectedFrigate.Race = value;
				RaisePropertyChanged(nameof(SelectedRaceIndex));
			}
		}

		public int SelectedTypeIndex
		{
			get => SelectedFrigate?.Type ?? -1;
			set
			{
				SelectedFrigate.Type = value;
				RaisePropertyChanged(nameof(SelectedTypeIndex));
			}
		}

		public ObservableCollection<FrigateWrapper> FrigateCollection { get; } = new();
		public ObservableCollection<string> ExportTypes { get; } = new();
		public ObservableCollection<string> Classes { get; } = new();
		public ObservableCollection<string> Races { get; } = new();
		public ObservableCollection<string> Types { get; } = new();
		public ObservableCollection<string> States { get; } = new();
		public ObservableCollection<string> ExpeditionCategories { get; } = new();

		/// <summary>
		/// Fetched again on each access rather than cached, so every command works on whatever the
		/// save container returns at that moment.
		/// </summary>
		private static JObject JObject => Global.SaveContainer.GetJsonObject();

		public DelegateCommand<string> GenerateSeedCommand => _commandGenerateSeed ??= new DelegateCommand<string>(GenerateSeed);

		public DelegateCommand SuccessfulFinishExpeditionCommand => _commandFinishExpedition ??= new DelegateCommand(SuccessfulFinishExpedition);

		public DelegateCommand RepairCommand => _commandRepair ??= new DelegateCommand(Repair);

		public DelegateCommand DeleteCommand => _commandDeleteFrigate ??= new DelegateCommand(DeleteFrigate);

		public DelegateCommand CopyCommand => _commandCopyFrigate ??= new DelegateCommand(CopyFrigate);

		public DelegateCommand<string> RemoveTraitCommand => _commandRemoveTrait ??= new DelegateCommand<string>(RemoveTrait);

		public DelegateCommand FastForwardToNextLevelUpCommand => _commandFastforward ??= new DelegateCommand(FastForwardToNextLevelUp);

		public DelegateCommand CommandAddImage => _commandAddImage ??= new DelegateCommand(AddImage);

		public DelegateCommand CommandExportCollection => _commandExportCollection ??= new DelegateCommand(ExportCollection);

		public DelegateCommand CommandOpenCollection => _commandOpenCollection ??= new DelegateCommand(OpenCollection);

		public DelegateCommand CommandOpenDiscord => _commandOpenDiscord ??= new DelegateCommand(OpenDiscord);

		public DelegateCommand OpenJsonCommand => _commandOpenJson ??= new DelegateCommand(OpenJson, CanOpenJson);

		/// <summary>
		/// The list is built before the export types, the settings subscription and the
		/// translations. The last supported format becomes the default export choice, and settings
		/// events arrive on the UI thread because the handler touches a command the view binds.
		/// </summary>
		public EditorSaveFrigateViewModel(IDialogService dialogService)
		{
			_dialogService = dialogService;

			BuildCollection();

			foreach (FormatEnum format in libNOM.collect.FrigateCollection.SUPPORTED_FORMATS)
			{
				ExportTypes.Add(format.ToString());
			}

			SelectedExportType = ExportTypes.Last();

			Global.EventAggregator.GetEvent<SettingsChangedEvent>().Subscribe(OnSettingsChangedEvent, ThreadOption.UIThread);

			SetInternationalizationProperties();
		}

		private void BuildCollection()
		{
			FrigateCollection.Clear();

			// [*] matches each element of the array, and Index pairs it with its position, so
			// wrapper n refers to FleetFrigates[n].
			foreach ((int index, _) in JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[*]").Index())
			{
				FrigateCollection.Add(new FrigateWrapper(index));
			}

			// Null when the save has no frigates.
			SelectedFrigate = FrigateCollection.FirstOrDefault();
		}

		/// <summary>
		/// Makes the selected frigate's expedition look finished with full success, partly through
		/// wrapper properties and partly by editing the expedition JSON. Returns without change
		/// when the frigate is not on an expedition.
		/// </summary>
		private void SuccessfulFinishExpedition()
		{
			if (!SelectedFrigate.IsOnExpedition)
			{
				return;
			}

			int index = SelectedFrigate.GetExpeditionIndex();
			JToken expedition = JObject[Global.SaveContainerContext]["PlayerStateData"]["FleetExpeditions"][index];

			// Example: a start of 12:00 becomes 08:00 on the day before, 28 hours earlier.
			SelectedFrigate.ExpeditionStartTime = SelectedFrigate.ExpeditionStartTime.AddHours(-MAX_HOURS_EXPEDITION);
			expedition["PauseTime"] = 0;

			((expedition["ActiveFrigateIndices"] as JArray)!).Clear();
			// The active list is emptied first and then refilled from AllFrigateIndices, so every
			// frigate on the expedition ends up active exactly once.
			foreach (JToken item in expedition["AllFrigateIndices"])
			{
				((expedition["ActiveFrigateIndices"] as JArray)!).Add(item);
			}

			((expedition["DamagedFrigateIndices"] as JArray)!).Clear();
			((expedition["DestroyedFrigateIndices"] as JArray)!).Clear();

			// Progress and successes both take the total event count, and failures drop to zero.
			SelectedFrigate.ExpeditionEventsProgress = SelectedFrigate.ExpeditionEventsSuccessful = SelectedFrigate.ExpeditionEventsTotal;
			SelectedFrigate.ExpeditionEventsFailed = 0;

			// Each event loses its affected, response and repairing lists and is marked
			// successful.
			foreach (JToken item in expedition["Events"])
			{
				((item["AffectedFrigateIndices"] as JArray)!).Clear();
				((item["AffectedFrigateResponses"] as JArray)!).Clear();
				((item["RepairingFrigateIndices"] as JArray)!).Clear();

				item["Success"] = true;
			}

			// Damage and repair counters return to zero for every frigate that took part,
			// addressed by the indices stored in the expedition.
			foreach (JToken item in expedition["AllFrigateIndices"])
			{
				JObject[Global.SaveContainerContext]["PlayerStateData"][
					"FleetFrigates"][(int)item]["DamageTaken"] = JObject[Global.SaveContainerContext]["PlayerStateData"]["FleetFrigates"][(int)item]["RepairsMade"] = 0;
			}
		}

		private void Repair()
		{
			// The chained assignment sets RepairsMade to 0 and then DamageTaken to the same value.
			JObject[Global.SaveContainerContext]["PlayerStateData"]["FleetFrigates"][SelectedFrigate.Index]["DamageTaken"] = JObject[
				Global.SaveContainerContext]["PlayerStateData"]["FleetFrigates"][SelectedFrigate.Index]["RepairsMade"] = 0;
			OnSetSaveProperty(SelectedFrigate.Index);
			// Raising SelectedFrigate makes bindings on the selected frigate read their values
			// again after the direct JSON edit.
			RaisePropertyChanged(nameof(SelectedFrigate));
		}

		private void RemoveTrait(string name)
		{
			// The trait setters ignore null (a combo box being refilled sends it), so an entry with
			// the empty id "^" clears the slot.
			TraitComboBoxMapper none = new() { Id = "^" };

			// Only Trait2 to Trait5 are handled; any other name changes nothing.
			switch (name)
			{
				case "Trait2":
					SelectedFrigate.Trait2 = none;
					break;
				case "Trait3":
					SelectedFrigate.Trait3 = none;
					break;
				case "Trait4":
					SelectedFrigate.Trait4 = none;
					break;
				case "Trait5":
					SelectedFrigate.Trait5 = none;
					break;
			}
		}

		/// <summary>
		/// Finds the first level threshold the frigate has not reached and sets its expedition
		/// count one short of it. Example: thresholds 5, 10, 20 and a count of 7 give 9. A count at
		/// or above every threshold changes nothing.
		/// </summary>
		private void FastForwardToNextLevelUp()
		{
			int levelsCount = Global.GetDatabase().Globals.Frigates.LevelVictoriesRequired.Length;

			for (int i = 0; i < levelsCount; i++)
			{
				int victoriesRequired = (int)Global.GetDatabase().Globals.Frigates.LevelVictoriesRequired[i];

				if (SelectedFrigate.NumberOfExpeditions < victoriesRequired)
				{
					SelectedFrigate.NumberOfExpeditions = victoriesRequired - 1;

					break;
				}
			}
		}

		private void AddImage()
		{
			string initialDirectory;

			// Steam players start browsing in Steam's userdata folder under Program Files (x86);
			// other platforms start in the user's Pictures folder.
			if (Global.Platform.PlatformEnum == PlatformEnum.Steam)
			{
				initialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Steam", "userdata");
			}
			else
			{
				initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			}

			VistaOpenFileDialog browseDialog = new()
			{
				InitialDirectory = initialDirectory
			};

			bool? result = browseDialog.ShowDialog();

			if (result != true)
			{
				return;
			}

			BitmapSource bitmapSource = Global.GetExternalImage(browseDialog.FileName);

			// The image is cropped to a centered square of its shorter side. Example: 1920 by 1080
			// gives x 420, y 0 (the negative offset is clamped) and size 1080.
			int squareX = Math.Max(0, (bitmapSource.PixelWidth - bitmapSource.PixelHeight) / 2);
			int squareY = Math.Max(0, (bitmapSource.PixelHeight - bitmapSource.PixelWidth) / 2);
			int squareSize = Math.Min(bitmapSource.PixelWidth, bitmapSource.PixelHeight);

			// The cropped square is stored as bytes in the collection data preview, so this needs
			// collection data on the selected frigate.
			SelectedFrigate.CollectionData.Preview = new CroppedBitmap(bitmapSource, new Int32Rect(squareX, squareY, squareSize, squareSize)).ToByteArray();
			RaisePropertyChanged(nameof(SelectedFrigate));
		}

		/// <summary>
		/// Deleting is refused while only one frigate exists and needs OK in the confirmation box.
		/// </summary>
		private void DeleteFrigate()
		{
			if (HasMultipleInCollection)
			{
				string caption = StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_CAPTION);
				MessageBoxResult result = MessageBox.Show(StaticI18N.GetTranslation(I18N_DELETE_CONFIRM_MESSAGE), caption, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

				if (result == MessageBoxResult.OK)
				{
					int index = SelectedFrigateIndex;

					// The removed position is kept so every remaining wrapper can be passed it
					// through RebuildIndex after the removal; the selection index moves to 0
					// before RemoveAt.
					FrigateCollection[index].Invalidate();
					SelectedFrigateIndex = 0;
					FrigateCollection.RemoveAt(index);

					foreach (FrigateWrapper item in FrigateCollection)
					{
						item.RebuildIndex(index);
					}

					// Removing the selected frigate #0 leaves the list without a selection.
					SelectedFrigate = FrigateCollection[0];
				}

				// These are raised after the box closes whether or not OK was chosen.
				RaisePropertyChanged(nameof(HasMultipleInCollection));
				RaisePropertyChanged(nameof(HasNotMax));
			}
		}

		private void CopyFrigate()
		{
			// Copy runs only below the limit of HasNotMax.
			if (HasNotMax)
			{
				// Without a token at the selected position nothing is copied.
				JToken token = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{SelectedFrigate.Index}]");
				if (token == null)
				{
					return;
				}

				// Json.NET clones a token that already has a parent when it is added to another
				// container, so the appended entry is a separate copy of the selected frigate.
				JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates").Value<JArray>().Add(token);
				OnSetSaveProperty(SelectedFrigate.Index);

				// The new wrapper points at the last array position, which is where Add placed the
				// copy.
				FrigateCollection.Add(new FrigateWrapper(JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates").Value<JArray>().Count() - 1));
				RaisePropertyChanged(nameof(HasMultipleInCollection));
				RaisePropertyChanged(nameof(HasNotMax));
			}
		}

		private void ExportCollection()
		{
			// The names in ExportTypes come from FormatEnum.ToString, so Enum.Parse turns the
			// chosen name back into its enum value.
			FormatEnum format = (FormatEnum) Enum.Parse(typeof(FormatEnum), SelectedExportType);

			SelectedFrigate.Export(JObject, format, Global.PATH_COLLECTION_FRIGATE);
			RaisePropertyChanged(nameof(SelectedFrigate));
		}

		private void GenerateSeed(string seedType)
		{
			// One seed is generated per call and assigned only for HomeSeed or ModelSeed; other
			// names leave the frigate unchanged.
			string hexSeed = Global.GetHexSeed();

			switch (seedType)
			{
				case "HomeSeed":
					SelectedFrigate.HomeSeed = hexSeed;

					break;
				case "ModelSeed":
					SelectedFrigate.ModelSeed = hexSeed;

					break;
			}
		}

		private void OpenCollection()
		{
			string parameters = $"type=Frigate&index={SelectedFrigate.Index}";
			_dialogService.ShowDialog("CollectionDialog", new DialogParameters(parameters));

			// Needs to be rebuild because manipulation inside 'dialogService' (Import)
			// Should also be done when the collection was accessed but no change was done cause direct manipulation to 'JObject'
			int index = SelectedFrigateIndex;
			BuildCollection();
			// BuildCollection resets the selection to the first frigate, so the previous position
			// is restored afterwards by index.
			SelectedFrigateIndex = index;
		}

		private void OpenDiscord()
		{
			// Normandy and DeepSpace both use the All suffix; every other type uses its own enum
			// name, appended to the key passed to OpenInWebBrowser.
			FrigateClassEnum[] types = { FrigateClassEnum.Normandy, FrigateClassEnum.DeepSpace };
			FrigateClassEnum type = SelectedFrigate.Type.DenumerateTo<FrigateClassEnum>();
			string suffix = types.Contains(type) ? "All" : type.ToString();

			Global.OpenInWebBrowser("UriDiscordSharingFrigate" + suffix);
		}

		private void OpenJson()
		{
			// Opens the JSON viewer on the collection entry's path; the command only runs while
			// CanOpenJson allows it.
			string parameters = $"type=Save&path={SelectedFrigate.CollectionData.JsonPath}";
			_dialogService.ShowDialog("JsonDialog", new DialogParameters(parameters));
		}

		private bool CanOpenJson()
		{
			return Settings.ModeAdvanced;
		}

		/// <summary>
		/// Only a change of ModeAdvanced makes the view ask CanOpenJson again.
		/// </summary>
		private void OnSettingsChangedEvent(string propertyName)
		{
			if (propertyName == nameof(Settings.ModeAdvanced))
			{
				OpenJsonCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Fills each option list on the first call and afterwards overwrites entries in place by
		/// position, so the list objects and their item positions, which the index properties rely
		/// on, stay the same when the language changes. The in-place path expects each list to hold
		/// as many items as its enum has names.
		/// </summary>
		public override void SetInternationalizationProperties()
		{
			IEnumerable<(int, string)> inventoryClasses = Enum.GetNames<InventoryClassEnum>().Index();
			if (Classes.Any())
			{
				foreach ((int index, string enumName) in inventoryClasses)
				{
					Classes[index] = StaticI18N.GetTranslation($"CLASS_{enumName}");
				}
			}
			else
			{
				foreach ((int _, string enumName) in inventoryClasses)
				{
					Classes.Add(StaticI18N.GetTranslation($"CLASS_{enumName}"));
				}
			}

			// Only the first three race names are offered.
			IEnumerable<(int, string)> races = Enum.GetNames<AlienRaceEnum>()[..3].Index();
			if (Races.Any())
			{
				foreach ((int index, string enumName) in races)
				{
					Races[index] = StaticI18N.GetTranslation($"RACE_{enumName}");
				}
			}
			else
			{
				foreach ((int _, string enumName) in races)
				{
					Races.Add(StaticI18N.GetTranslation($"RACE_{enumName}"));
				}
			}

			IEnumerable<(int, string)> states = Enum.GetNames<FrigateStateEnum>().Index();
			if (States.Any())
			{
				foreach ((int index, string enumName) in states)
				{
					// State names are used directly as translation keys.
					States[index] = StaticI18N.GetTranslation($"{enumName}");
				}
			}
			else
			{
				foreach ((int _, string enumName) in states)
				{
					States.Add(StaticI18N.GetTranslation($"{enumName}"));
				}
			}

			IEnumerable<(int, string)> expeditionCategories = Enum.GetNames<ExpeditionCategoryEnum>().Index();
			if (ExpeditionCategories.Any())
			{
				foreach ((int index, string enumName) in expeditionCategories)
				{
					// Exploration and Diplomacy use keys that differ from their names; the rest
					// use FLEET_UI_TYPE_ plus the name.
					ExpeditionCategories[index] = StaticI18N.GetTranslation(enumName switch
					{
						"Exploration" => "FLEET_UI_TYPE_EXPLORE",
						"Diplomacy" => "FLEET_UI_TYPE_TRADING",
						_ => $"FLEET_UI_TYPE_{enumName}"
					});
				}
			}
			else
			{
				foreach ((int _, string enumName) in expeditionCategories)
				{
					ExpeditionCategories.Add(StaticI18N.GetTranslation(enumName switch
					{
						"Exploration" => "FLEET_UI_TYPE_EXPLORE",
						"Diplomacy" => "FLEET_UI_TYPE_TRADING",
						_ => $"FLEET_UI_TYPE_{enumName}"
					}));
				}
			}

			IEnumerable<(int, string)> frigateTypes = Enum.GetNames<FrigateClassEnum>().Index();
			if (Types.Any())
			{
				foreach ((int index, string enumName) in frigateTypes)
				{
					// Adds special keys for Normandy, DeepSpace and DeepSpaceCommon on top of the
					// expedition category mapping.
					Types[index] = StaticI18N.GetTranslation(enumName switch
					{
						"Exploration" => "FLEET_UI_TYPE_EXPLORE",
						"Diplomacy" => "FLEET_UI_TYPE_TRADING",
						"Normandy" => "UI_NORMANDY_NAME",
						"DeepSpace" => "UI_EXPED_ROGUE_FRIG_TITLE",
						"DeepSpaceCommon" => "FLEET_UI_TYPE_DEEP_SPACE",
						_ => $"FLEET_UI_TYPE_{enumName}"
					});
				}
			}
			else
			{
				foreach ((int _, string enumName) in frigateTypes)
				{
					Types.Add(StaticI18N.GetTranslation(enumName switch
					{
						"Exploration" => "FLEET_UI_TYPE_EXPLORE",
						"Diplomacy" => "FLEET_UI_TYPE_TRADING",
						"Normandy" => "UI_NORMANDY_NAME",
						"DeepSpace" => "UI_EXPED_ROGUE_FRIG_TITLE",
						"DeepSpaceCommon" => "FLEET_UI_TYPE_DEEP_SPACE",
						_ => $"FLEET_UI_TYPE_{enumName}"
					}));
				}
			}
		}
	}
}
