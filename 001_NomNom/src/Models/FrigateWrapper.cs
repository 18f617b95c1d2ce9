/*
 * Presents one frigate from the loaded save as a bindable view-model. Each property reads or
 * writes a JSON path under the active context's PlayerStateData.FleetFrigates at the wrapper's
 * position. Expedition properties first find the FleetExpeditions entry whose AllFrigateIndices
 * holds that position. Most setters write the JSON, then call OnSetSaveProperty and raise change
 * notifications, including for derived properties such as the level-up counters. Class, trait
 * choices and titles come from trait IDs matched against the game database, and
 * SetInternationalizationProperties rebuilds the trait pool and display name after type, name,
 * class or position changes. Invalidate deletes the entry and renumbers expedition index lists,
 * and RebuildIndex moves a surviving wrapper's position down to match.
 */
using Humanizer;
using Newtonsoft.Json.Linq;
using NomNom.Enums;
using NomNom.Extensions;
using NomNom.Interfaces;
using NomNom.Models.Database;
using libNOM.collect;
using libNOM.collect.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using static libNOM.io.Enums.SaveContextQueryEnum;

namespace NomNom.Models;

/// <summary>
/// Apart from the display name, the trait option list and the collection item, nothing is cached:
/// each getter reads the save JSON afresh through the static JObject accessor, so values follow the
/// document the save container currently returns.
/// </summary>
public class FrigateWrapper : ModelsBase, IRenamable
{
    /// <summary>
    /// Backing field for DisplayName, filled by SetInternationalizationProperties.
    /// </summary>
    private string _displayName = string.Empty;
    /// <summary>
    /// Position of this frigate in the FleetFrigates array, also matched against expedition index
    /// lists; it changes only through RebuildIndex.
    /// </summary>
    private int _index;

    public FrigateWrapper(int index)
    {
        _index = index;

        // CollectionData is looked up only while the Main context is active; otherwise it stays
        // null, and Export and RebuildIndex then skip it.
        if (Global.SaveContainer.ActiveContext == Main)
        {
            CollectionData = Global.FrigateCollection.GetOrAdd(JObject, index);
        }

        // Builds the trait option pool and the display name once at construction, so bound combo
        // boxes and titles have data before any setter runs.
        SetInternationalizationProperties();
    }

    public int Class
    {
        get
        {
            // Trait database keyed by ID without its first character, which is why the lookups
            // below use e[1..].
            var traits = Global.GetDatabase().Globals.Frigates.Traits;
            // Scores every assigned trait ID: -1 when the database entry's strength name starts
            // with "Negative" or the ID contains "BAD", +1 otherwise; the condition groups as
            // (found && negative) || BAD before the ternary.
            var sumTraits = JObject
                .SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].TraitIDs")!
                .Select(e => e.Value<string>()!)
                .Where(e => !e.IsEmptyOrUnassigned())
                .Select(e => traits.TryGetValue(e[1..], out var trait) && trait.Strength.ToString().StartsWith("Negative") || e.Contains("BAD") ? -1 : 1)
                .Sum();

            // Net trait score to class letter. Five positive traits give 5, so S; four positive
            // and one empty slot give 4, so A; four positive and one negative give 3, so B;
            // anything else, including zero or negative totals, is C.
            return sumTraits switch
            {
                5 => (int)InventoryClassEnum.S,
                4 => (int)InventoryClassEnum.A,
                3 => (int)InventoryClassEnum.B,
                _ => (int)InventoryClassEnum.C
            };
        }
        set
        {
            // Requests equal to the current class or below zero are ignored, so no write or
            // notification happens.
            if (value.Equals(Class) || value < 0)
            {
                return;
            }

            // Same scoring as the getter, repeated so the class derived from the current traits is
            // known here.
            var traits = Global.GetDatabase().Globals.Frigates.Traits;
            var sumTraits = JObject
                .SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].TraitIDs")!
                .Select(e => e.Value<string>()!)
                .Where(e => !e.IsEmptyOrUnassigned())
                .Select(e => traits.TryGetValue(e[1..], out var trait) && trait.Strength.ToString().StartsWith("Negative") || e.Contains("BAD") ? -1 : 1)
                .Sum();
            var oldValueSum = (InventoryClassEnum)(sumTraits switch
            {
                5 => (int)InventoryClassEnum.S,
                4 => (int)InventoryClassEnum.A,
                3 => (int)InventoryClassEnum.B,
                _ => (int)InventoryClassEnum.C
            });

            // Stores the name of the trait-derived class in the frigate's InventoryClass field;
            // the assignment's result is the JToken passed on to OnSetSaveProperty.
            var token =
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["InventoryClass"]!["InventoryClass"] =
                    oldValueSum.ToString();
            // The display title includes the class letter for procedural types, so it is rebuilt
            // after the write.
            SetInternationalizationProperties();
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Entry in the global frigate collection for this position; set only in the Main context.
    /// </summary>
    public CollectionItem? CollectionData { get; set; }

    public string HomeSeed
    {
        // The seed is the second element of the HomeSystemSeed array; a missing path yields an
        // empty string.
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].HomeSystemSeed[1]")?.Value<string>() ?? string.Empty;
        set
        {
            // Normalises the input before validation: " 0xab12 " becomes "0XAB12", then "0xAB12",
            // so only the prefix stays lowercase.
            value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
            // Strings that fail the hex-seed check are dropped silently, leaving the save
            // unchanged and raising no notification.
            if (!value.IsValidHexSeed())
            {
                return;
            }

            var token = JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["HomeSystemSeed"]![1] =
                value;
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    public string ModelSeed 
    {
        // Reads the second element of ResourceSeed; an absent path gives an empty string.
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].ResourceSeed[1]")?.Value<string>() ?? string.Empty;
        set
        {
            // Same normalisation and validation as HomeSeed: trimmed, uppercased hex with a
            // lowercase 0x prefix, invalid input ignored.
            value = value.Trim().ToUpperInvariant().Replace("0X", "0x");
            if (!value.IsValidHexSeed())
            {
                return;
            }

            var token = JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["ResourceSeed"]![1] =
                value;
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    public string Name
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].CustomName")?.Value<string>() ?? string.Empty;
        set
        {
            // The entered name passes through the IRenamable AdjustName call before it is stored
            // in CustomName.
            var token = JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["CustomName"] =
                ((IRenamable)this).AdjustName(value);
            // The display name embeds the custom name in quotes, so it is rebuilt after every
            // rename.
            SetInternationalizationProperties();
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    public int Race
    {
        get
        {
            // Race is stored as the enum member's name in Race.AlienRace; a missing value maps to
            // -1.
            var s = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Race.AlienRace")?.Value<string>();

            if (s is null) return -1;

            try
            {
                // Converts the stored text back to the enum and then to its numeric index for
                // binding; text with no matching member also yields -1.
                return s.DehumanizeToString<AlienRaceEnum>().Numerate();
            }
            catch (NoMatchFoundException)
            {
                return -1;
            }
        }
        set
        {
            // Negative indices, such as the -1 "none" value from the getter, are not written.
            if (value < 0) return;

            var race = value.DenumerateTo<AlienRaceEnum>();

            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Race"]!["AlienRace"] = race.ToString();
            // Unlike most setters, this passes the enum value rather than the JSON token to
            // OnSetSaveProperty.
            OnSetSaveProperty(race);
            RaisePropertyChanged();
        }
    }

    public int Type
    {
        get
        {
            // Reads FrigateClass.FrigateClass as text; absent or unmatched values give -1.
            var s = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].FrigateClass.FrigateClass")?.Value<string>();

            if (s is null) return -1;

            try
            {
                return s.DehumanizeToString<FrigateClassEnum>().Numerate();
            }
            catch (NoMatchFoundException)
            {
                return -1;
            }
        }
        set
        {
            // Only -1 is filtered out; any other value is turned into an enum member and written.
            if (value == -1) return;

            // The old type is read before the write because the branches below pick the trait
            // reset by the transition from old to new.
            var oldType = Type.DenumerateTo<FrigateClassEnum>();

            var newType = value.DenumerateTo<FrigateClassEnum>();

            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["FrigateClass"]!["FrigateClass"] =
                newType.ToString();
            // The trait pool follows Type, which now reads the new class, so the Trait getters
            // notified at the end resolve against the new pool.
            SetInternationalizationProperties();

            // Classes with their own trait rules; transitions into or out of this group decide how
            // much of TraitIDs is rewritten.
            var specialClasses = new[] { FrigateClassEnum.Normandy, FrigateClassEnum.DeepSpace, FrigateClassEnum.DeepSpaceCommon };

            // Branches are tested in order, so a move into Normandy, DeepSpace or DeepSpaceCommon
            // from any other class is caught by one of the first three, whatever the old class
            // was.
            if (oldType != FrigateClassEnum.Normandy && newType == FrigateClassEnum.Normandy)
            {
                // Copies the fixed Normandy trait list into TraitIDs slot by slot, overwriting as
                // many slots as that list has entries.
                foreach (var (traitIndex, traitId) in Global.GetDatabase().Globals.Frigates.NormandyTraits.Index())
                {
                    JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![traitIndex] = traitId;
                }
            }
            else if (oldType != FrigateClassEnum.DeepSpace && newType == FrigateClassEnum.DeepSpace)
            {
                foreach (var (traitIndex, traitId) in Global.GetDatabase().Globals.Frigates.DeepSpaceTraits.Index())
                {
                    JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![traitIndex] = traitId;
                }
            }
            else if (oldType != FrigateClassEnum.DeepSpaceCommon && newType == FrigateClassEnum.DeepSpaceCommon)
            {
                // Picks the first database trait flagged deep-space-common with Primary strength
                // for slot 0; First throws if the database has none.
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![0] =
                    Global.GetDatabase().Globals.Frigates.Traits.Values.First(t => t is { IsDeepSpaceCommon: true, Strength: FrigateTraitStrengthEnum.Primary }).Id;

                // Slots 1 to 4 are set to "^", the value this class also uses for an empty trait
                // slot.
                for (var i = 1; i < 5; i++)
                {
                    JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![i] = "^";
                }
            }
            else if (specialClasses.Contains(oldType) && !specialClasses.Contains(newType))
            {
                // Maps the frigate class to the stat its primary trait must affect; any class
                // outside these five throws.
                var traitType = newType switch
                {
                    FrigateClassEnum.Combat => FrigateStatTypeEnum.Combat,
                    FrigateClassEnum.Exploration => FrigateStatTypeEnum.Exploration,
                    FrigateClassEnum.Mining => FrigateStatTypeEnum.Mining,
                    FrigateClassEnum.Diplomacy => FrigateStatTypeEnum.Diplomatic,
                    FrigateClassEnum.Support => FrigateStatTypeEnum.FuelCapacity,
                    _ => throw new NotImplementedException()
                };

                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![0] =
                    Global.GetDatabase().Globals.Frigates.Traits.Values.First(t =>
                        t.Type == traitType && t.Strength == FrigateTraitStrengthEnum.Primary).Id;

                for (var i = 1; i < 5; i++)
                {
                    JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![i] = "^";
                }
            }
            else if (!specialClasses.Contains(oldType) && !specialClasses.Contains(newType))
            {
                var traitType = newType switch
                {
                    FrigateClassEnum.Combat => FrigateStatTypeEnum.Combat,
                    FrigateClassEnum.Exploration => FrigateStatTypeEnum.Exploration,
                    FrigateClassEnum.Mining => FrigateStatTypeEnum.Mining,
                    FrigateClassEnum.Diplomacy => FrigateStatTypeEnum.Diplomatic,
                    FrigateClassEnum.Support => FrigateStatTypeEnum.FuelCapacity,
                    _ => throw new NotImplementedException()
                };

                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![0] =
                    Global.GetDatabase().Globals.Frigates.Traits.Values.First(t =>
                        t.Type == traitType && t.Strength == FrigateTraitStrengthEnum.Primary).Id;
            }

            // Trait slots and IsNonProcedural depend on the type, so bindings for them are
            // refreshed as well.
            OnSetSaveProperty(newType);
            RaisePropertyChanged();
            RaisePropertyChanged(nameof(IsNonProcedural));
            RaisePropertyChanged(nameof(TraitPrimary));
            RaisePropertyChanged(nameof(Trait2));
            RaisePropertyChanged(nameof(Trait3));
            RaisePropertyChanged(nameof(Trait4));
            RaisePropertyChanged(nameof(Trait5));
        }
    }

    public int NumberOfExpeditions
    {
        // Missing counters read as 0 through default.
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].TotalNumberOfExpeditions")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TotalNumberOfExpeditions"] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
            // Both level-up values derive from the expedition count, so their bindings are
            // refreshed too.
            RaisePropertyChanged(nameof(LevelUpIn));
            RaisePropertyChanged(nameof(LevelUpsRemaining));
        }
    }

    public int NumberOfTimesDamaged
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].NumberOfTimesDamaged")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["NumberOfTimesDamaged"] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    public int NumberOfSuccessfulEvents
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].TotalNumberOfSuccessfulEvents")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TotalNumberOfSuccessfulEvents"] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    public int NumberOfFailedEvents
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].TotalNumberOfFailedEvents")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TotalNumberOfFailedEvents"] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Expeditions still needed for the next level. With ascending thresholds [5, 10, 20] and 7
    /// expeditions, the first threshold above 7 is 10, giving 3; at 20 or more no threshold remains
    /// and the result is -1.
    /// </summary>
    public long LevelUpIn
    {
        get
        {
            var expeditionsCount = Global.GetDatabase().Globals.Frigates.LevelVictoriesRequired.Length;
            for (var i = 0; i < expeditionsCount; i++)
            {
                var levelEx = Global.GetDatabase().Globals.Frigates.LevelVictoriesRequired[i];
                if (NumberOfExpeditions < levelEx)
                {
                    return levelEx - NumberOfExpeditions;
                }
            }

            return -1;
        }
    }

    /// <summary>
    /// Number of thresholds from the first one above the current count to the end. With [5, 10, 20]
    /// and 7 expeditions, index 1 is the first above, so 3 - 1 = 2; with no threshold above, 0.
    /// </summary>
    public long LevelUpsRemaining
    {
        get
        {
            var expeditionsCount = Global.GetDatabase().Globals.Frigates.LevelVictoriesRequired.Length;
            for (var i = 0; i < expeditionsCount; i++)
            {
                if (Global.GetDatabase().Globals.Frigates.LevelVictoriesRequired[i] > NumberOfExpeditions)
                {
                    return expeditionsCount - i;
                }
            }

            return 0;
        }
    }

    public bool IsOnExpeditionDamaged
    {
        get
        {
            // The expedition lookup is meaningful only when the frigate is in some expedition, so
            // the membership test comes first.
            if (IsOnExpedition)
            {
                // True when this frigate's position appears in the expedition's
                // DamagedFrigateIndices; an absent list counts as false.
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}].DamagedFrigateIndices")?.Any(i => i.Value<int>() == _index) ?? false;
            }
            return false;
        }
    }

    public bool IsOnExpeditionDestroyed
    {
        get
        {
            if (IsOnExpedition)
            {
                // Same test against DestroyedFrigateIndices.
                return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}].DestroyedFrigateIndices")?.Any(i => i.Value<int>() == _index) ?? false;
            }
            return false;
        }
    }

    public int ExpeditionCategory
    {
        get
        {
            // -1 stands for "no expedition" or a missing category value.
            if (!IsOnExpedition) return -1;

            var s = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}].ExpeditionCategory.ExpeditionCategory")?.Value<string>();
            if (s is null) return -1;

            return s.DehumanizeToString<ExpeditionCategoryEnum>().Numerate();
        }
    }

    public DateTime ExpeditionStartTime
    {
        // StartTime is stored as Unix seconds and shown as local time; off expedition the getter
        // returns default(DateTime).
        get => IsOnExpedition ? DateTimeOffset.FromUnixTimeSeconds(JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}].StartTime")!.Value<long>()).LocalDateTime : default;
        set
        {
            if (IsOnExpedition)
            {
                // The edited value is treated as local time before conversion, mirroring the
                // getter's LocalDateTime, so a round trip keeps the same second.
                var startTime = (DateTimeOffset)DateTime.SpecifyKind(value, DateTimeKind.Local);
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetExpeditions"]![GetExpeditionIndex()]!["StartTime"] = startTime.ToUnixTimeSeconds();
                OnSetSaveProperty(value);
                RaisePropertyChanged();
            }
        }
    }
    public int ExpeditionEventsProgress
    {
        // Off expedition this returns 0, while a missing NextEventToTrigger on an active
        // expedition returns -1.
        get => IsOnExpedition ? JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}].NextEventToTrigger")?.Value<int>() ?? -1 : 0;
        set
        {
            if (IsOnExpedition)
            {
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetExpeditions"]![GetExpeditionIndex()]!["NextEventToTrigger"] = value;
                OnSetSaveProperty(value);
                RaisePropertyChanged();
            }
        }
    }
    public int ExpeditionEventsTotal
    {
        get
        {
            if (!IsOnExpedition)
            {
                return -1;
            }

            // Counts entries in the expedition's Events array; -1 when not on an expedition or the
            // array is absent.
            return JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}].Events")?.Count() ?? -1;
        }
    }
    public int ExpeditionEventsSuccessful
    {
        // -1 both off expedition and when the counter is missing; the setter writes only while the
        // frigate is on an expedition.
        get => IsOnExpedition ? JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}].NumberOfSuccessfulEventsThisExpedition")?.Value<int>() ?? -1 : -1;
        set
        {
            if (IsOnExpedition)
            {
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetExpeditions"]![GetExpeditionIndex()]!["NumberOfSuccessfulEventsThisExpedition"] = value;
                OnSetSaveProperty(value);
                RaisePropertyChanged();
            }
        }
    }
    public int ExpeditionEventsFailed
    {
        // Same pattern as ExpeditionEventsSuccessful, for the failed-event counter.
        get => IsOnExpedition ? JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}].NumberOfFailedEventsThisExpedition")?.Value<int>() ?? -1 : -1;
        set
        {
            if (IsOnExpedition)
            {
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetExpeditions"]![GetExpeditionIndex()]!["NumberOfFailedEventsThisExpedition"] = value;
                OnSetSaveProperty(value);
                RaisePropertyChanged();
            }
        }
    }

    public bool IsLevelUpRemaining => LevelUpsRemaining > 0;
    /// <summary>
    /// True for every type value other than Normandy and DeepSpace, including -1 and
    /// DeepSpaceCommon.
    /// </summary>
    public bool IsNonProcedural => Type is not ((int)FrigateClassEnum.Normandy or (int)FrigateClassEnum.DeepSpace);
    /// <summary>
    /// A missing DamageTaken counts as 0, so not damaged.
    /// </summary>
    public bool IsDamaged => (JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].DamageTaken")?.Value<int>() ?? 0) > 0;
    /// <summary>
    /// Scans the frigate lists of all expeditions, not just one, for this position.
    /// </summary>
    public bool IsOnExpedition => JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[*].AllFrigateIndices[*]").Any(e => e.Value<int>() == _index);
    public int State
    {
        get
        {
            // Priority: an expedition outranks damage, so a damaged frigate that is out on an
            // expedition reports an expedition state.
            var state = FrigateStateEnum.Idle;

            if (IsOnExpedition)
            {
                var expedition = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[{GetExpeditionIndex()}]");
                // Debrief is pending once the next event index equals the event count: with 3
                // events, NextEventToTrigger 3 gives AwaitingDebrief and 2 gives OnExpedition. If
                // both values are missing, the two nulls compare equal and the state is
                // AwaitingDebrief.
                if (expedition!["NextEventToTrigger"]?.Value<int>() == expedition!["Events"]?.Count())
                    state = FrigateStateEnum.AwaitingDebrief;
                else
                    state = FrigateStateEnum.OnExpedition;
            }
            else if (IsDamaged)
            {
                state = FrigateStateEnum.Damaged;
            }

            return state.Numerate();
        }
    }

    /// <summary>
    /// Fetched from the save container on every access, so each read and write uses the document
    /// the container holds at that moment.
    /// </summary>
    private static JObject JObject => Global.SaveContainer.GetJsonObject();
    public int StatsCombat 
    {
        // Stats is a fixed-position array: 0 combat, 1 exploration, 2 mining, 3 diplomatic, 4 fuel
        // burn rate, 5 fuel capacity, 6 speed, 7 extra loot, 8 repair, 9 invulnerable, 10 stealth;
        // missing entries read as 0.
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[0]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![0] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsExploration 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[1]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![1] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsMining 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[2]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![2] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsDiplomatic 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[3]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![3] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsFuelBurnRate 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[4]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![4] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsFuelCapacity 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[5]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![5] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsSpeed 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[6]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![6] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsExtraLoot 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[7]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![7] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsRepair 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[8]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![8] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsInvulnerable 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[9]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![9] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }
    public int StatsStealth 
    {
        get => JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].Stats[10]")?.Value<int>() ?? default;
        set
        {
            JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["Stats"]![10] = value;
            OnSetSaveProperty(value);
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Options for the trait combo boxes, filled and refreshed by
    /// SetInternationalizationProperties.
    /// </summary>
    public ObservableCollection<TraitComboBoxMapper> Traits { get; } = [];

    public TraitComboBoxMapper? TraitPrimary
    {
        // Slot 0 of TraitIDs holds the primary trait.
        get => GetTraitSelection(0);
        set
        {
            // A null selection, which a combo box can send while its list is rebuilt, is ignored,
            // as is reselecting the same mapper.
            if (value is null || value.Equals(TraitPrimary))
            {
                return;
            }
            var token =
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![0] = value?.Id ?? "^";
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    public TraitComboBoxMapper? Trait2
    {
        // Slots 1 to 4 of TraitIDs back Trait2 to Trait5 with the same write rules as
        // TraitPrimary.
        get => GetTraitSelection(1);
        set
        {
            if (value is null || value.Equals(Trait2))
            {
                return;
            }
            var token =
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![1] = value?.Id ?? "^";
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    public TraitComboBoxMapper? Trait3
    {
        get => GetTraitSelection(2);
        set
        {
            if (value is null || value.Equals(Trait3))
            {
                return;
            }
            var token =
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![2] = value?.Id ?? "^";
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    public TraitComboBoxMapper? Trait4
    {
        get => GetTraitSelection(3);
        set
        {
            if (value is null || value.Equals(Trait4))
            {
                return;
            }
            var token =
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![3] = value?.Id ?? "^";
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    public TraitComboBoxMapper? Trait5
    {
        get => GetTraitSelection(4);
        set
        {
            if (value is null || value.Equals(Trait5))
            {
                return;
            }
            var token =
                JObject[Global.SaveContainerContext]!["PlayerStateData"]!["FleetFrigates"]![_index]!["TraitIDs"]![4] = value?.Id ?? "^";
            OnSetSaveProperty(token);
            RaisePropertyChanged();
        }
    }

    public string DisplayName
    {
        get => _displayName;
        // SetProperty raises the change notification for the title.
        set => SetProperty(ref _displayName, value);
    }

    public int Index => _index;

    public int GetExpeditionIndex()
    {
        // Pairs each expedition with its position and returns the position of the first one whose
        // AllFrigateIndices contains this frigate; every caller in this class checks
        // IsOnExpedition first, so a match exists there.
        return JObject.SelectTokens($"{Global.SaveContainerContext}.PlayerStateData.FleetExpeditions[*]")
            ?.Index()
            .FirstOrDefault(e => e.Item2["AllFrigateIndices"]?.Value<JArray>()?.Any(i => i.Value<int>() == _index) == true, default)
            .Item1 ?? -1;
    }

    private TraitComboBoxMapper? GetTraitSelection(int traitIndex)
    {
        // A missing slot gives null; an ID not in the current pool, such as the empty marker "^",
        // also gives null from FirstOrDefault.
        var traitId = JObject.SelectToken($"{Global.SaveContainerContext}.PlayerStateData.FleetFrigates[{_index}].TraitIDs[{traitIndex}]")?.Value<string>();
        if (traitId == null)
        {
            return null;
        }
        return Traits.FirstOrDefault(t => t.Id == traitId);
    }

    public override string ToString()
    {
        return $"Frigate [{_index}]";
    }

    public override void SetInternationalizationProperties()
    {
        IEnumerable<FrigateTrait> frigateTraits;
        // Normandy and DeepSpace use their fixed lists resolved through the database,
        // DeepSpaceCommon gets deep-space-common traits outside those lists, and every other type
        // gets traits outside all three groups.
        switch (Type)
        {
            case (int)FrigateClassEnum.Normandy:
                frigateTraits = Global.GetDatabase().Globals.Frigates.NormandyTraits.Select(t =>
                    Global.GetDatabase().Globals.Frigates.Traits[t[1..]]);
                break;

            case (int)FrigateClassEnum.DeepSpace:
                frigateTraits = Global.GetDatabase().Globals.Frigates.DeepSpaceTraits.Select(t =>
                    Global.GetDatabase().Globals.Frigates.Traits[t[1..]]);
                break;

            case (int)FrigateClassEnum.DeepSpaceCommon:
                frigateTraits = Global.GetDatabase().Globals.Frigates.Traits.Values.Where(t => t.IsDeepSpaceCommon && !(Global.GetDatabase().Globals.Frigates.DeepSpaceTraits.Contains(t.Id) || Global.GetDatabase().Globals.Frigates.NormandyTraits.Contains(t.Id)));
                break;

            default:
                frigateTraits = Global.GetDatabase().Globals.Frigates.Traits.Values.Where(t => !(t.IsDeepSpaceCommon || Global.GetDatabase().Globals.Frigates.DeepSpaceTraits.Contains(t.Id) || Global.GetDatabase().Globals.Frigates.NormandyTraits.Contains(t.Id)));
                break;
        }
        // Another type offers another pool: the list starts again.
        if (!frigateTraits.Select(t => t.Id).SequenceEqual(Traits.Select(t => t.Id)))
        {
            Traits.Clear();
        }
        foreach (var (i, t) in frigateTraits.Index())
        {
            // The trait's stat supplies the size of its change, indexed by the trait's strength
            // value.
            var stat = Global.GetDatabase().Globals.Frigates.Stats[t.Type];
            // Format "+0;-0" forces a sign: 15 becomes "+15", -10 becomes "-10", and 0 uses the
            // first section, "+0".
            var amount = stat.Alterations[(int)t.Strength].ToString("+0;-0", Settings.Culture);
            var traitMapper = new TraitComboBoxMapper
            {
                DisplayColor = t.Strength.ToString().StartsWith("Negative") || t.Id.Contains("BAD") ? Color.IndianRed.Name : Color.RoyalBlue.Name,
                DisplayName = $"{StaticI18N.GetTranslation(t.Name)} ({StaticI18N.GetTranslation(stat.Name).Replace("%AMOUNT%", amount)})",
                Id = t.Id
            };
            // Entries are appended past the current count. A mapper of the same pool is replaced
            // by position only when its text changed, as after a language switch.
            if (i >= Traits.Count)
            {
                Traits.Add(traitMapper);
            }
            else if (Traits[i].DisplayName != traitMapper.DisplayName)
            {
                Traits[i] = traitMapper;
            }
        }

        // Procedural classes get a title key ending in the class letter, for example a combat
        // frigate of class S uses the key ending "_S"; an unknown type yields an empty key.
        string frigateClassTitle = Type switch
        {
            (int)FrigateClassEnum.Combat => $"FLEET_UI_COMBAT_SHIP_TITLE_{(InventoryClassEnum)Class}",
            (int)FrigateClassEnum.Exploration => $"FLEET_UI_EXPLORE_SHIP_TITLE_{(InventoryClassEnum)Class}",
            (int)FrigateClassEnum.Mining => $"FLEET_UI_MINING_SHIP_TITLE_{(InventoryClassEnum)Class}",
            (int)FrigateClassEnum.Diplomacy => $"FLEET_UI_TRADE_SHIP_TITLE_{(InventoryClassEnum)Class}",
            (int)FrigateClassEnum.Support => $"FLEET_UI_SUPPORT_SHIP_TITLE_{(InventoryClassEnum)Class}",
            (int)FrigateClassEnum.Normandy => "UI_NORMANDY_NAME",
            (int)FrigateClassEnum.DeepSpace => "UI_DEEP_SPACE_FRIG_CLASS",
            (int)FrigateClassEnum.DeepSpaceCommon => "FLEET_UI_TYPE_DEEP_SPACE",
            _ => ""
        };
        var frigateClassName = StaticI18N.GetTranslation(frigateClassTitle);

        // Gives, for example, [3] followed by the class title, with the custom name in quotes
        // appended when one is set.
        DisplayName = string.IsNullOrWhiteSpace(Name) ? $"[{_index}] {frigateClassName}" : $"[{_index}] {frigateClassName} \"{Name}\"";
    }

    public void Export(JObject json, FormatEnum format, string path)
    {
        // Only the Main context has collection data to export; the display properties are
        // refreshed afterwards.
        CollectionData?.Export(json, format, path);
        SetInternationalizationProperties();
    }

    public void RebuildIndex(int removedIndex)
    {
        // Only frigates above the removed position move down: after removing 2, index 5 becomes 4,
        // while 1 and 2 stay as they are.
        if (_index > removedIndex)
        {
            _index--;
            // The collection item and the display name name the position too.
            if (CollectionData is not null) CollectionData = Global.FrigateCollection.GetOrAdd(JObject, _index);
            SetInternationalizationProperties();
        }
    }

    /// <summary>
    /// Removes this frigate from FleetFrigates. Expeditions name frigates by position, so it leaves
    /// their index lists, and later frigates there move down by one.
    /// </summary>
    public void Invalidate()
    {
        var playerState = JObject[Global.SaveContainerContext]!["PlayerStateData"]!;
        // Removing the array element shifts every later frigate down by one position in
        // FleetFrigates.
        playerState["FleetFrigates"]![_index]!.Remove();

        // Collects every array under FleetExpeditions held by a property whose name ends in
        // "FrigateIndices", such as AllFrigateIndices, DamagedFrigateIndices and
        // DestroyedFrigateIndices, at any depth.
        var lists = (playerState["FleetExpeditions"] as JContainer)?.Descendants().OfType<JProperty>().Where(p => p.Name.EndsWith("FrigateIndices")).Select(p => p.Value).OfType<JArray>().ToList() ?? [];
        foreach (var list in lists)
        {
            // Matches are copied to a list first because removing tokens while enumerating the
            // array would change it mid-loop.
            foreach (var entry in list.Where(e => e.Value<int>() == _index).ToList())
            {
                entry.Remove();
            }
            // With this frigate at 2, a list [1, 2, 4] becomes [1, 4] and then [1, 3]. Wrappers of
            // later frigates keep their old index until RebuildIndex is called on them.
            foreach (var entry in list.OfType<JValue>().Where(e => e.Value<int>() > _index))
            {
                entry.Value = entry.Value<int>() - 1;
            }
        }

        OnSetSaveProperty(_index);
    }
}
