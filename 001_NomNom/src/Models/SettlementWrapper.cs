/*
 * Presents one settlement entry of the loaded save's JSON as bindable properties. Every property
 * reads and writes the array element at a fixed position under PlayerStateData.SettlementStatesV2,
 * fetching the JSON again on each access instead of keeping a copy. Setters write into that shared
 * JSON object, report the change through OnSetSaveProperty and raise property-changed events; perk
 * setters also refresh the Proc and Seed properties that read the same slot. Each perk slot is a
 * string holding an id, optionally followed by '#' and an integer seed, or "^" for an empty slot.
 * The Perks list built from the database's perk table is matched back to those strings by prefix.
 */
using NomNom.Extensions;
using NomNom.Interfaces;
using NomNom.Models.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using NomNom.Models.Database.Locale;
using libNOM.collect;
using libNOM.collect.Enums;
using libNOM.io.Enums;

namespace NomNom.Models;
public class SettlementWrapper : InventoryModelsBase, IRenamable
{
	/// <summary>
	/// Label shown for this settlement, rebuilt by SetInternationalizationProperties whenever the
	/// name or language changes.
	/// </summary>
	private string _displayName;
	/// <summary>
	/// Position of this settlement in SettlementStatesV2. It is fixed at construction, and every
	/// read and write path is built from it.
	/// </summary>
	private readonly int _index;
	/// <summary>
	/// Obtained in the constructor from the settlement collection; Export forwards to it through a
	/// null check.
	/// </summary>
	public CollectionItem CollectionData { get; set; }
	
	public string Name
	{
		// Yields an empty string when the save, the entry or its Name is missing, which makes
		// DisplayName fall back to the generic label.
		get { return JObject?.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Name")?.Value<string>() ?? string.Empty; }
		set
		{
			// The value passes through IRenamable.AdjustName before it is stored. DisplayName is
			// then rebuilt, so the list label and the name field change together.
			var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Name"] = ((IRenamable)this).AdjustName(value);
			SetInternationalizationProperties();
			OnSetSaveProperty(token);
			RaisePropertyChanged();
		}
	}

	public string Seed
	{
		get { return JObject?.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].SeedValue")?.Value<string>() ?? string.Empty; }
		set
		{
			// Normalises the input before validation: " 0x1a2b " becomes "0X1A2B" after trimming
			// and upper-casing, then "0x1A2B". Input that fails IsValidHexSeed is dropped with no
			// write and no notification.
			value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
			if (value.IsValidHexSeed())
			{
				var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["SeedValue"] = value;
				OnSetSaveProperty(token);
				RaisePropertyChanged();
			}
		}
	}

	/// <summary>
	/// Resolved from the global save container on every access, so every wrapper works on whichever
	/// save is currently loaded.
	/// </summary>
	private static JObject JObject
	{
		get { return Global.SaveContainer.GetJsonObject(); }
	}

	public bool Perk1Proc
	{
		get
		{
			// Returns false when the Perks array is missing or has no element at this slot.
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 1 } perks)
				return false;
			// A slot such as "XABC#42" splits into "XABC" and "42". The id part keeps a
			// one-character prefix that the database keys lack, so the lookup below uses "ABC".
			var perk = perks[0].Value<string>()?.Split('#');
			if (perk == null || perk[0] == "^")
				return false;
			return Global.GetDatabase().Globals.Settlements.Perks[perk[0][1..]].IsProc;
		}
	}

	/// <summary>
	/// Maps slot 0 to the matching entry of the Perks list through GetTraitSelection; the result is
	/// null when the slot is absent.
	/// </summary>
	public TraitComboBoxMapper Perk1Id
	{
		get
		{
			return GetTraitSelection(0);
		}
		set
		{
			// Null is ignored: a perk box sends it when its list is swapped or emptied, as on a change
			// of settlement. The empty id "^" clears the slot.
			if (value == null)
				return;
			// Clearing writes the bare "^" and drops any seed that the slot held.
			if (value.Id == "^")
			{
				JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][0] = "^";
			}
			else
			{
				// An id that is not in the database leaves the slot unchanged, but the
				// notifications below are still raised.
				if (Global.GetDatabase().Globals.Settlements.Perks.TryGetValue(value.Id[1..], out var perk))
				{
					// For a proc perk, the current Perk1Seed is read before the write and kept.
					// Switching from slot "XA#7" to proc perk "XB" therefore writes "XB#7". If the
					// old slot had no seed, Perk1Seed is -1 and the slot becomes "XB#-1".
					JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][0] = perk.IsProc ? $"{perk.Id}#{Perk1Seed}" : perk.Id;
				}
			}

			// Reports the chosen id, not the string that was written into the slot.
			OnSetSaveProperty(value?.Id ?? "^");
			RaisePropertyChanged();
			// Proc and Seed are derived from the same slot string, so bound controls must be told
			// to re-read them.
			RaisePropertyChanged(nameof(Perk1Proc));
			RaisePropertyChanged(nameof(Perk1Seed));
		}
	}

	public int Perk1Seed
	{
		get
		{
			// Returns -1 when the slot is missing or holds no '#' part, for example a non-proc
			// perk or "^".
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 1 } perks)
				return -1;
			var perk = perks[0].Value<string>()?.Split('#');
			if (perk is not { Length: > 1 })
				return -1;
			// Parses the text after '#'; a non-numeric suffix makes Convert.ToInt32 throw a
			// FormatException.
			return Convert.ToInt32(perk[1]);
		}
		set
		{
			// Rebuilds the slot from the id of the list entry that currently matches, plus the new
			// seed. With Perk1Id "XA" and value 12, the slot becomes "XA#12".
			var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][0] = $"{Perk1Id.Id}#{value}";
			OnSetSaveProperty(token);
			RaisePropertyChanged();
		}
	}

	/// <summary>
	/// Slots two to six repeat slot one. The array index is the slot number minus one, and the
	/// Count guard equals the slot number.
	/// </summary>
	public bool Perk2Proc
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 2 } perks)
				return false;
			var perk = perks[1].Value<string>()?.Split('#');
			if (perk == null || perk[0] == "^")
				return false;
			return Global.GetDatabase().Globals.Settlements.Perks[perk[0][1..]].IsProc;
		}
	}

	public TraitComboBoxMapper Perk2Id
	{
		get
		{
			return GetTraitSelection(1);
		}
		set
		{
			// Null is ignored here for the same reason as in slot one: the perk box sends null
			// when its list is swapped or emptied.
			if (value == null)
				return;
			if (value.Id == "^")
			{
				JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][1] = "^";
			}
			else
			{
				if (Global.GetDatabase().Globals.Settlements.Perks.TryGetValue(value.Id[1..], out var perk))
				{
					JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][1] = perk.IsProc ? $"{perk.Id}#{Perk2Seed}" : perk.Id;
				}
			}

			OnSetSaveProperty(value?.Id ?? "^");
			RaisePropertyChanged();
			RaisePropertyChanged(nameof(Perk2Proc));
			RaisePropertyChanged(nameof(Perk2Seed));
		}
	}

	public int Perk2Seed
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 2 } perks)
				return -1;
			var perk = perks[1].Value<string>()?.Split('#');
			if (perk is not { Length: > 1 })
				return -1;
			return Convert.ToInt32(perk[1]);
		}
		set
		{
			var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][1] = $"{Perk2Id.Id}#{value}";
			OnSetSaveProperty(token);
			RaisePropertyChanged();
		}
	}

	public bool Perk3Proc
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 3 } perks)
				return false;
			var perk = perks[2].Value<string>()?.Split('#');
			if (perk == null || perk[0] == "^")
				return false;
			return Global.GetDatabase().Globals.Settlements.Perks[perk[0][1..]].IsProc;
		}
	}

	public TraitComboBoxMapper Perk3Id
	{
		get
		{
			return GetTraitSelection(2);
		}
		set
		{
			if (value == null)
				return;
			if (value.Id == "^")
			{
				JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][2] = "^";
			}
			else
			{
				if (Global.GetDatabase().Globals.Settlements.Perks.TryGetValue(value.Id[1..], out var perk))
				{
					JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][2] = perk.IsProc ? $"{perk.Id}#{Perk3Seed}" : perk.Id;
				}
			}

			OnSetSaveProperty(value?.Id ?? "^");
			RaisePropertyChanged();
			RaisePropertyChanged(nameof(Perk3Proc));
			RaisePropertyChanged(nameof(Perk3Seed));
		}
	}

	public int Perk3Seed
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 3 } perks)
				return -1;
			var perk = perks[2].Value<string>()?.Split('#');
			if (perk is not { Length: > 1 })
				return -1;
			return Convert.ToInt32(perk[1]);
		}
		set
		{
			var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][2] = $"{Perk3Id.Id}#{value}";
			OnSetSaveProperty(token);
			RaisePropertyChanged();
		}
	}

	public bool Perk4Proc
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 4 } perks)
				return false;
			var perk = perks[3].Value<string>()?.Split('#');
			if (perk == null || perk[0] == "^")
				return false;
			return Global.GetDatabase().Globals.Settlements.Perks[perk[0][1..]].IsProc;
		}
	}

	public TraitComboBoxMapper Perk4Id
	{
		get
		{
			return GetTraitSelection(3);
		}
		set
		{
			if (value == null)
				return;
			if (value.Id == "^")
			{
				JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][3] = "^";
			}
			else
			{
				if (Global.GetDatabase().Globals.Settlements.Perks.TryGetValue(value.Id[1..], out var perk))
				{
					JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][3] = perk.IsProc ? $"{perk.Id}#{Perk4Seed}" : perk.Id;
				}
			}

			OnSetSaveProperty(value?.Id ?? "^");
			RaisePropertyChanged();
			RaisePropertyChanged(nameof(Perk4Proc));
			RaisePropertyChanged(nameof(Perk4Seed));
		}
	}

	public int Perk4Seed
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 4 } perks)
				return -1;
			var perk = perks[3].Value<string>()?.Split('#');
			if (perk is not { Length: > 1 })
				return -1;
			return Convert.ToInt32(perk[1]);
		}
		set
		{
			var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][3] = $"{Perk4Id.Id}#{value}";
			OnSetSaveProperty(token);
			RaisePropertyChanged();
		}
	}

	public bool Perk5Proc
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 5 } perks)
				return false;
			var perk = perks[4].Value<string>()?.Split('#');
			if (perk == null || perk[0] == "^")
				return false;
			return Global.GetDatabase().Globals.Settlements.Perks[perk[0][1..]].IsProc;
		}
	}

	public TraitComboBoxMapper Perk5Id
	{
		get
		{
			return GetTraitSelection(4);
		}
		set
		{
			if (value == null)
				return;
			if (value.Id == "^")
			{
				JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][4] = "^";
			}
			else
			{
				if (Global.GetDatabase().Globals.Settlements.Perks.TryGetValue(value.Id[1..], out var perk))
				{
					JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][4] = perk.IsProc ? $"{perk.Id}#{Perk5Seed}" : perk.Id;
				}
			}

			OnSetSaveProperty(value?.Id ?? "^");
			RaisePropertyChanged();
			RaisePropertyChanged(nameof(Perk5Proc));
			RaisePropertyChanged(nameof(Perk5Seed));
		}
	}

	public int Perk5Seed
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 5 } perks)
				return -1;
			var perk = perks[4].Value<string>()?.Split('#');
			if (perk is not { Length: > 1 })
				return -1;
			return Convert.ToInt32(perk[1]);
		}
		set
		{
			var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][4] = $"{Perk5Id.Id}#{value}";
			OnSetSaveProperty(token);
			RaisePropertyChanged();
		}
	}

	public bool Perk6Proc
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 6 } perks)
				return false;
			var perk = perks[5].Value<string>()?.Split('#');
			if (perk == null || perk[0] == "^")
				return false;
			return Global.GetDatabase().Globals.Settlements.Perks[perk[0][1..]].IsProc;
		}
	}

	public TraitComboBoxMapper Perk6Id
	{
		get
		{
			return GetTraitSelection(5);
		}
		set
		{
			if (value == null)
				return;
			if (value.Id == "^")
			{
				JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][5] = "^";
			}
			else
			{
				if (Global.GetDatabase().Globals.Settlements.Perks.TryGetValue(value.Id[1..], out var perk))
				{
					JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][5] = perk.IsProc ? $"{perk.Id}#{Perk6Seed}" : perk.Id;
				}
			}

			OnSetSaveProperty(value?.Id ?? "^");
			RaisePropertyChanged();
			RaisePropertyChanged(nameof(Perk6Proc));
			RaisePropertyChanged(nameof(Perk6Seed));
		}
	}

	public int Perk6Seed
	{
		get
		{
			if (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks") is not JArray { Count: >= 6 } perks)
				return -1;
			var perk = perks[5].Value<string>()?.Split('#');
			if (perk is not { Length: > 1 })
				return -1;
			return Convert.ToInt32(perk[1]);
		}
		set
		{
			var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Perks"][5] = $"{Perk6Id.Id}#{value}";
			OnSetSaveProperty(token);
			RaisePropertyChanged();
		}
	}

	public int StatsPopulation
	{
		get
		{
			// Saves of this version keep population in its own Population field instead of the
			// Stats array; the setter follows the same switch.
			if (Global.SaveContainer.IsVersion570Beacon)
				return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Population")?.Value<int>() ?? 0;
			// Stats is indexed by the stat enum cast to int. The enum order must match both the
			// array layout in the save and the keys array in SetInternationalizationProperties. A
			// missing value reads as 0.
			return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Stats[{(int)Enums.SettlementStatTypeEnum.Population}]")?.Value<int>() ?? 0;
		}
		set
		{
			if (Global.SaveContainer.IsVersion570Beacon)
				JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Population"] = value;
			else
				JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Stats"][(int)Enums.SettlementStatTypeEnum.Population] = value;
			OnSetSaveProperty(value);
			RaisePropertyChanged();
		}
	}

	public int StatsHappiness
	{
		get
		{
			// Stat reads fall back to 0 when the Stats array or the element is missing.
			return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Stats[{(int)Enums.SettlementStatTypeEnum.Happiness}]")?.Value<int>() ?? 0;
		}
		set
		{
			JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Stats"][(int)Enums.SettlementStatTypeEnum.Happiness] = value;
			OnSetSaveProperty(value);
			RaisePropertyChanged();
		}
	}

	public int StatsProduction
	{
		get
		{
			return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Stats[{(int)Enums.SettlementStatTypeEnum.Production}]")?.Value<int>() ?? 0;
		}
		set
		{
			JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Stats"][(int)Enums.SettlementStatTypeEnum.Production] = value;
			OnSetSaveProperty(value);
			RaisePropertyChanged();
		}
	}

	public int StatsUpkeep
	{
		get
		{
			return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Stats[{(int)Enums.SettlementStatTypeEnum.Upkeep}]")?.Value<int>() ?? 0;
		}
		set
		{
			JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Stats"][(int)Enums.SettlementStatTypeEnum.Upkeep] = value;
			OnSetSaveProperty(value);
			RaisePropertyChanged();
		}
	}

	public int StatsSentinels
	{
		get
		{
			return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Stats[{(int)Enums.SettlementStatTypeEnum.Sentinels}]")?.Value<int>() ?? 0;
		}
		set
		{
			JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Stats"][(int)Enums.SettlementStatTypeEnum.Sentinels] = value;
			OnSetSaveProperty(value);
			RaisePropertyChanged();
		}
	}

	public int StatsDebt
	{
		get
		{
			return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Stats[{(int)Enums.SettlementStatTypeEnum.Debt}]")?.Value<int>() ?? 0;
		}
		set
		{
			JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Stats"][(int)Enums.SettlementStatTypeEnum.Debt] = value;
			OnSetSaveProperty(value);
			RaisePropertyChanged();
		}
	}

	public int StatsAlert
	{
		get
		{
			return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Stats[{(int)Enums.SettlementStatTypeEnum.Alert}]")?.Value<int>() ?? 0;
		}
		set
		{
			JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["Stats"][(int)Enums.SettlementStatTypeEnum.Alert] = value;
			OnSetSaveProperty(value);
			RaisePropertyChanged();
		}
	}

	public int PendingDecision
	{
		get
		{
			// The pending decision is stored as an enum member name. An absent value and an
			// unmatched name both read as -1.
			var judgementType = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].PendingJudgementType.SettlementJudgementType")?.Value<string>();
			if (judgementType is null)
				return -1;
			try
			{
				// Humanizer's DehumanizeTo throws NoMatchFoundException when no enum member
				// matches; that exception is caught below.
				return (int)judgementType.DehumanizeToString<Enums.SettlementJudgementTypeEnum>();
			}
			catch (Humanizer.NoMatchFoundException)
			{
				return -1;
			}
		}
		set
		{
			// Converts the selected index back to the enum and stores the member name. The enum
			// value, not the index, is what gets reported.
			var judgementType = value.DenumerateTo<Enums.SettlementJudgementTypeEnum>();
			JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["PendingJudgementType"]["SettlementJudgementType"] = judgementType.ToString();
			OnSetSaveProperty(judgementType);
			RaisePropertyChanged();
		}
	}

	public DateTime LastDecisionTime
	{
		get
		{
			// LastJudgementTime holds Unix seconds, which are converted to local time for display.
			// A stored 3600 is one hour after the epoch, shown in the machine's zone.
			var unixTimeSeconds = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].LastJudgementTime").Value<long>();
			var dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(unixTimeSeconds);
			dateTimeOffset = dateTimeOffset.ToLocalTime();
			return dateTimeOffset.DateTime;
		}
		set
		{
			// Skips a write when a binding echoes back the value it just read. Sub-second
			// differences still pass this check, but they are lost anyway because only whole
			// seconds are stored.
			if (value.Equals(LastDecisionTime))
				return;

			// ToUniversalTime treats an Unspecified kind as local time. The cast to DateTimeOffset
			// then has a zero offset, and ToUnixTimeSeconds truncates the fractional second.
			var token = JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index]["LastJudgementTime"] = ((DateTimeOffset) value.ToUniversalTime()).ToUnixTimeSeconds();
			OnSetSaveProperty(token);
			RaisePropertyChanged();
		}
	}

	public string DisplayName
	{
		get { return _displayName; }
		set { SetProperty(ref _displayName, value); }
	}

	public int Index
	{
		get { return _index; }
	}

	/// <summary>
	/// Returns the first Perks entry whose id begins the slot string, so "XA#7" matches the entry
	/// "XA"; it returns null when the slot is absent.
	/// </summary>
	private TraitComboBoxMapper GetTraitSelection(int traitIndex)
	{
		var traitId = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.SettlementStatesV2[{_index}].Perks[{traitIndex}]")?.Value<string>();
		if (traitId == null)
		{
			return null;
		}

		return Perks.FirstOrDefault(t => traitId.StartsWith(t.Id));
	}

	/// <summary>
	/// The same collection instance is kept for the wrapper's lifetime. It is filled once, and
	/// later language refreshes replace its entries in place so bound combo boxes keep their
	/// source.
	/// </summary>
	private ObservableCollection<TraitComboBoxMapper> _perks = new();
	public ObservableCollection<TraitComboBoxMapper> Perks => _perks;

	/// <summary>
	/// The order matters: the index must be set before any JSON path is built, and the inventories
	/// are filled before the display strings are produced.
	/// </summary>
	public SettlementWrapper(int index)
	{
		_index = index;

		// Registers this settlement's JSON entry with the shared collection, or fetches the
		// existing record for it.
		CollectionData = Global.SettlementCollection.GetOrAdd(JObject, index);

		FillInventories();

		SetInternationalizationProperties();
	}

	public override string ToString()
	{
		return $"Settlement [{_index}]";
	}

	public override void SetInternationalizationProperties()
	{
		var settlementLabel = StaticI18N.GetTranslation(LocaleAccessor.UI_SETTLEMENT_LABEL);
		// Index 3 with a blank name gives "[3] " plus the translated label; with a name it gives
		// "[3] " plus that name.
		DisplayName = string.IsNullOrWhiteSpace(Name) ? $"[{_index}] {settlementLabel}" : $"[{_index}] {Name}";

		var settlementPerks = Global.GetDatabase().Globals.Settlements.Perks.Values;
		var keys = new[]
		{
			LocaleAccessor.UI_SETTLEMENT_STAT_POP,
			LocaleAccessor.UI_SETTLEMENT_STAT_HAPPINESS,
			LocaleAccessor.UI_SETTLEMENT_STAT_PRODUCTION,
			LocaleAccessor.UI_SETTLEMENT_STAT_UPKEEP,
			LocaleAccessor.UI_SETTLEMENT_STAT_SENTINELS,
			LocaleAccessor.UI_SETTLEMENT_STAT_DEBT,
			LocaleAccessor.UI_SETTLEMENT_STAT_ALERT,
		};

		// The first call adds one entry per database perk. Later calls overwrite by position,
		// which assumes the database's perk order and count have not changed since the list was
		// filled.
		if (Perks.Any())
		{
			foreach (var (i, perk) in settlementPerks.Index())
			{
				List<string> statChanges = [];
				foreach (var statChange in perk.StatChanges)
				{
					// PerkStatStrengthValues is indexed by the strength enum, and its first two
					// values form the shown range. The sign comes from whether the strength's name
					// starts with "Negative". A negative strength whose range is 1 and 3 appears
					// as the stat label followed by "- 1..3".
					var perkStatStrength = Global.GetDatabase().Globals.Settlements.Stats[statChange.Type].PerkStatStrengthValues[(int)statChange.Strength];
					statChanges.Add($"{StaticI18N.GetTranslation(keys[(int)statChange.Type])}{(statChange.Strength.ToString().StartsWith("Negative") ? "-" : "+")} {perkStatStrength[0]}..{perkStatStrength[1]}");
				}

				// Negative perks are shown in IndianRed and all others in RoyalBlue, both passed
				// as colour names.
				Perks[i] = new TraitComboBoxMapper
				{
					DisplayColor = perk.IsNegative ? System.Drawing.Color.IndianRed.Name : System.Drawing.Color.RoyalBlue.Name,
					DisplayName = $"{StaticI18N.GetTranslation(perk.Name)} ({string.Join(", ", statChanges)})",
					Id = perk.Id
				};
			}
		}
		else
		{
			// Same text building as above, used on the first call while the list is still empty.
			foreach (var perk in settlementPerks)
			{
				List<string> statChanges = [];
				foreach (var statChange in perk.StatChanges)
				{
					var perkStatStrength = Global.GetDatabase().Globals.Settlements.Stats[statChange.Type].PerkStatStrengthValues[(int)statChange.Strength];
					statChanges.Add($"{StaticI18N.GetTranslation(keys[(int)statChange.Type])}{(statChange.Strength.ToString().StartsWith("Negative") ? "-" : "+")} {perkStatStrength[0]}..{perkStatStrength[1]}");
				}
				Perks.Add(new TraitComboBoxMapper
				{
					DisplayColor = perk.IsNegative ? System.Drawing.Color.IndianRed.Name : System.Drawing.Color.RoyalBlue.Name,
					DisplayName = $"{StaticI18N.GetTranslation(perk.Name)} ({string.Join(", ", statChanges)})",
					Id = perk.Id
				});
			}
		}
	}

	/// <summary>
	/// Hands the export to the collection record, then rebuilds the labels and perk texts.
	/// </summary>
	public void Export(JObject json, FormatEnum format, string path)
	{
		CollectionData?.Export(json, format, path);
		SetInternationalizationProperties();
	}

	/// <summary>
	/// Registers one inventory scope, the settlement type name paired with this index, through the
	/// base class.
	/// </summary>
	protected override void FillInventories()
	{
		List<(string scope, int index)> members = [(nameof(Settlement), _index)];
			
		AddToInventories<InventorySettlement>(members);
	}

	/// <summary>
	/// Removes this settlement's element from the array, which moves every later entry down one
	/// position.
	/// </summary>
	public void Invalidate()
	{
		JObject[Global.SaveContainerContext]["PlayerStateData"]["SettlementStatesV2"][_index].Remove();
		// The removal is reported with this wrapper's index as the changed value.
		OnSetSaveProperty(_index);
	}
}
