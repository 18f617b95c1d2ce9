using Newtonsoft.Json.Linq;

using NomNom.Enums;
using NomNom.Models;
using NomNom.Models.Database;

using Prism.Commands;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

using WordGroup = NomNom.Models.WordGroup;

namespace NomNom.ViewModels
{
    /// <summary>
    /// Milestone screen of the save editor. Every stat property reads and writes the save JSON
    /// directly, with no cached copy, so each getter queries the save again. Editing any one stat
    /// rebuilds every progress string.
    /// </summary>
    public class EditorSaveMilestoneViewModel : ModelsBase
    {
        #region Internationalization keys

        /// <summary>
        /// Translation key for the rank progress text. It is formatted with 0, the current rank and
        /// the top rank index.
        /// </summary>
        private const string I18N_PROGRESS = "X_OUT_OF_Y";

        #endregion

        #region DelegateCommands

        private DelegateCommand<string> _commandLearnAll;

        #endregion

        #region Backing variables

        /// <summary>
        /// Looked up on every access, so the view model always works on the save currently held by
        /// Global.SaveContainer.
        /// </summary>
        private static JObject JObject => Global.SaveContainer.GetJsonObject();

        #endregion

        #region Properties

        #region Version checkers

        /// <summary>
        /// These version flags gate the stats added in later versions. Both the Is...Max properties
        /// and SetInternationalizationProperties check them.
        /// </summary>
        public bool IsWaypoint => Global.SaveContainer.IsVersion400Waypoint;

        public bool IsEchoes => Global.SaveContainer.IsVersion440Echoes;

        public bool IsXenoArena => Global.SaveContainer.IsVersion630XenoArena;

        #endregion

        #region DelegateCommands

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        public DelegateCommand<string> LearnAllCommand => _commandLearnAll
            ??= new DelegateCommand<string>(LearnAll);

        #endregion

        #region General

        #region Distance

        /// <summary>
        /// Distance Nomad has traveled
        /// </summary>
        public double DistWalked
        {
            get => GetValue("DIST_WALKED");
            // Every editable stat follows this order. First write to the save, then report the
            // change through OnSetSaveProperty. Next notify the value and the three properties
            // derived from it, and finally rebuild all progress strings. The derived properties
            // are computed from the save, so the write has to come first.
            set
            {
                SetValue("DIST_WALKED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(DistWalkedNextRankIn));
                RaisePropertyChanged(nameof(DistWalkedProgress));
                RaisePropertyChanged(nameof(IsDistWalkedMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The distance value required to be reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public double DistWalkedNextRankIn => (int)GetNextRankIn("DIST_WALKED", DistWalked);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string DistWalkedProgress { get; private set; }

        /// <summary>
        /// Whether or not the distance travelled stat is maxed out
        /// </summary>
        public bool IsDistWalkedMax => GetNextRankIn("DIST_WALKED", DistWalked) == -1;

        #endregion

        #region Aliens met

        /// <summary>
        /// Number of aliens Nomad has met
        /// </summary>
        public long AliensMet
        {
            get => (long)GetValue("ALIENS_MET");
            set
            {
                SetValue("ALIENS_MET", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(AliensMetNextRankIn));
                RaisePropertyChanged(nameof(AliensMetProgress));
                RaisePropertyChanged(nameof(IsAliensMetMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The Aliens Met value required to be reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int AliensMetNextRankIn => (int)GetNextRankIn("ALIENS_MET", AliensMet);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string AliensMetProgress { get; private set; }

        /// <summary>
        /// Whether or not the aliens met stat is maxed out
        /// </summary>
        public bool IsAliensMetMax => GetNextRankIn("ALIENS_MET", AliensMet) == -1;

        #endregion

        #region Words learnt

        /// <summary>
        /// Number of words Nomad has learnt
        /// </summary>
        public long WordsLearnt => (long)GetValue("WORDS_LEARNT");

        /// <summary>
        /// The Words Learnt value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int WordsLearntNextRankIn => (int)GetNextRankIn("WORDS_LEARNT", WordsLearnt);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string WordsLearntProgress { get; private set; }

        /// <summary>
        /// Whether or not the Words Learnt stat is maxed out
        /// </summary>
        public bool IsWordsLearntMax => GetNextRankIn("WORDS_LEARNT", WordsLearnt) == -1;

        #endregion

        #region Money

        /// <summary>
        /// Current units Nomad has on hand
        /// </summary>
        public long Money
        {
            get => (long)GetValue("MONEY");
            set
            {
                SetValue("MONEY", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(MoneyNextRankIn));
                RaisePropertyChanged(nameof(MoneyProgress));
                RaisePropertyChanged(nameof(IsMoneyMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The Money value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int MoneyNextRankIn => (int)GetNextRankIn("MONEY", Money);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string MoneyProgress { get; private set; }

        /// <summary>
        /// Whether or not the Money stat is maxed out
        /// </summary>
        public bool IsMoneyMax => GetNextRankIn("MONEY", Money) == -1;

        #endregion

        #region Enemies killed

        /// <summary>
        /// A derived total. The setter is private so that only SetEnemiesKilled writes it, which
        /// keeps it equal to the sum of its parts.
        /// </summary>
        public long EnemiesKilled
        {
            get => (long)GetValue("ENEMIES_KILLED");
            private set
            {
                SetValue("ENEMIES_KILLED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(EnemiesKilledNextRankIn));
                RaisePropertyChanged(nameof(EnemiesKilledProgress));
                RaisePropertyChanged(nameof(IsEnemiesKilledMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The Enemies Killed value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int EnemiesKilledNextRankIn => (int)GetNextRankIn("ENEMIES_KILLED", EnemiesKilled);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string EnemiesKilledProgress { get; private set; }

        /// <summary>
        /// Whether or not the Enemies Killed stat is maxed out
        /// </summary>
        public bool IsEnemiesKilledMax => GetNextRankIn("ENEMIES_KILLED", EnemiesKilled) == -1;

        #endregion

        #region Sentinel kills

        /// <summary>
        /// A derived total. The setter is private so that only SetSentinelKills writes it, which
        /// keeps it equal to the sum of its parts.
        /// </summary>
        public long SentinelKills
        {
            get => (long)GetValue("SENTINEL_KILLS");
            private set
            {
                SetValue("SENTINEL_KILLS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(SentinelKillsNextRankIn));
                RaisePropertyChanged(nameof(SentinelKillsProgress));
                RaisePropertyChanged(nameof(IsSentinelKillsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The Sentinel Kills value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int SentinelKillsNextRankIn => (int)GetNextRankIn("SENTINEL_KILLS", SentinelKills);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string SentinelKillsProgress { get; private set; }

        /// <summary>
        /// Whether or not the Sentinel Kills stat is maxed out
        /// </summary>
        public bool IsSentinelKillsMax => GetNextRankIn("SENTINEL_KILLS", SentinelKills) == -1;

        #endregion

        #region Longest continuous life

        /// <summary>
        /// The longest Survival Mode game Nomad has survived
        /// </summary>
        public double LongestLifeEx
        {
            // GetValue has already divided by the extreme survival factor and rounded to one
            // decimal.
            get => GetValue("LONGEST_LIFE_EX");
            set
            {
                // The save holds this stat multiplied by the extreme survival factor, so the
                // entered amount is scaled up before it is written. OnSetSaveProperty still
                // receives the unscaled amount. Example: with a factor of 4, entering 60 stores
                // 240.
                SetValue("LONGEST_LIFE_EX", value * Global.GetDatabase().Globals.Universe.ExtremeSurvivalFactor);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(LongestLifeExNextRankIn));
                RaisePropertyChanged(nameof(LongestLifeExProgress));
                RaisePropertyChanged(nameof(IsLongestLifeExMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value required to reach the next required in terms of
        /// Longest Life Ex (or -1 if there are no more ranks available)
        /// </summary>
        public double LongestLifeExNextRankIn => GetNextRankIn("LONGEST_LIFE_EX", LongestLifeEx);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string LongestLifeExProgress { get; private set; }

        /// <summary>
        /// Whether or not the Longest Life stat is maxed out
        /// </summary>
        public bool IsLongestLifeExMax => GetNextRankIn("LONGEST_LIFE_EX", LongestLifeEx) == -1;

        #endregion

        #region Warp distance

        /// <summary>
        /// The total distance warped travelled by Nomad
        /// </summary>
        public long DistWarp
        {
            get => (long)GetValue("DIST_WARP");
            set
            {
                SetValue("DIST_WARP", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(DistWarpNextRankIn));
                RaisePropertyChanged(nameof(DistWarpProgress));
                RaisePropertyChanged(nameof(IsDistWarpMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The Warp Travelled value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int DistWarpNextRankIn => (int)GetNextRankIn("DIST_WARP", DistWarp);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string DistWarpProgress { get; private set; }

        /// <summary>
        /// Whether or not the Warp Travelled stat is maxed out
        /// </summary>
        public bool IsDistWarpMax => GetNextRankIn("DIST_WARP", DistWarp) == -1;

        #endregion

        #region Creatures discovered

        /// <summary>
        /// The number of creatures Nomad has scanned
        /// </summary>
        public long DiscAllCreatu
        {
            get => (long)GetValue("DISC_ALL_CREATU");
            set
            {
                SetValue("DISC_ALL_CREATU", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(DiscAllCreatuNextRankIn));
                RaisePropertyChanged(nameof(DiscAllCreatuProgress));
                RaisePropertyChanged(nameof(IsDiscAllCreatuMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The Creatures Discovered value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int DiscAllCreatuNextRankIn => (int)GetNextRankIn("DISC_ALL_CREATU", DiscAllCreatu);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string DiscAllCreatuProgress { get; private set; }

        /// <summary>
        /// Whether or not the Creatures Discovered stat is maxed out
        /// </summary>
        public bool IsDiscAllCreatuMax => GetNextRankIn("DISC_ALL_CREATU", DiscAllCreatu) == -1;

        #endregion

        #region Backing kill tracking properties

        /// <summary>
        /// The raw data for drones killed as reported by the game
        /// </summary>
        /// <remarks>This value is used to calculate Sentinels Killed (Total)</remarks>
        public long DronesKilled
        {
            get => (long)GetValue("DRONES_KILLED");
            set
            {
                SetValue("DRONES_KILLED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                // Drones have no rank of their own on this screen, so setting them only needs to
                // recompute the sentinel total.
                SetSentinelKills();
            }
        }

        /// <summary>
        /// The raw data for police killed as reported by the game
        /// </summary>
        /// <remarks>This value is used to calculate Enemies Killed (Total)</remarks>
        public long PoliceKilled
        {
            get => (long)GetValue("POLICE_KILLED");
            set
            {
                SetValue("POLICE_KILLED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                // Police have no rank of their own on this screen, so setting them only needs to
                // recompute the enemies total.
                SetEnemiesKilled();
            }
        }

        /// <summary>
        /// The raw data for quads killed as reported by the game
        /// </summary>
        /// <remarks>This value is used to calculate Sentinels Killed (Total)</remarks>
        public long QuadsKilled
        {
            get => (long)GetValue("QUADS_KILLED");
            set
            {
                SetValue("QUADS_KILLED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                // Quads have no rank of their own on this screen, so setting them only needs to
                // recompute the sentinel total.
                SetSentinelKills();
            }
        }

        #endregion

        #region Travellers

        /// <summary>
        /// The amount of travellers' standing (their currency) Nomad has
        /// </summary>
        public long TraStanding
        {
            get => (long)GetValue("TRA_STANDING");
            set
            {
                SetValue("TRA_STANDING", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(TraStandingNextRankIn));
                RaisePropertyChanged(nameof(TraStandingProgress));
                RaisePropertyChanged(nameof(IsTraStandingMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The standing required to reach the next rank, or -1
        /// if there are no more ranks available
        /// </summary>
        public int TraStandingNextRankIn => (int)GetNextRankIn("TRA_STANDING", TraStanding);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string TraStandingProgress { get; private set; }

        /// <summary>
        /// Whether or not the Travellers' standing stat is maxed out
        /// </summary>
        public bool IsTraStandingMax => GetNextRankIn("TRA_STANDING", TraStanding) == -1;

        /// <summary>
        /// The number of travellers' missions Nomad has completed
        /// </summary>
        public long TdoneMissions
        {
            get => (long)GetValue("TDONE_MISSIONS");
            set
            {
                SetValue("TDONE_MISSIONS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(TdoneMissionsNextRankIn));
                RaisePropertyChanged(nameof(TdoneMissionsProgress));
                RaisePropertyChanged(nameof(IsTdoneMissionsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value necessary to reach the next rank, or -1
        /// if there are no more ranks available
        /// </summary>
        public int TdoneMissionsNextRankIn => (int)GetNextRankIn("TDONE_MISSIONS", TdoneMissions);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string TdoneMissionsProgress { get; private set; }

        /// <summary>
        /// Whether or not the travellers' missions are maxed out
        /// </summary>
        public bool IsTdoneMissionsMax => GetNextRankIn("TDONE_MISSIONS", TdoneMissions) == -1;

        /// <summary>
        /// The amount of travellers' words known by Nomad
        /// </summary>
        public long TwordsLearnt => (long)GetValue("TWORDS_LEARNT");

        /// <summary>
        /// The amount required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int TwordsLearntNextRankIn => (int)GetNextRankIn("TWORDS_LEARNT", TwordsLearnt);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string TwordsLearntProgress { get; private set; }

        /// <summary>
        /// Whether or not the travellers' words are maxed out
        /// </summary>
        public bool IsTwordsLearntMax => GetNextRankIn("TWORDS_LEARNT", TwordsLearnt) == -1;

        /// <summary>
        /// The number of systems Nomad has travellers' data for
        /// </summary>
        public long TseenSystems
        {
            get => (long)GetValue("TSEEN_SYSTEMS");
            set
            {
                SetValue("TSEEN_SYSTEMS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(TseenSystemsNextRankIn));
                RaisePropertyChanged(nameof(TseenSystemsProgress));
                RaisePropertyChanged(nameof(IsTseenSystemsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int TseenSystemsNextRankIn => (int)GetNextRankIn("TSEEN_SYSTEMS", TseenSystems);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string TseenSystemsProgress { get; private set; }

        /// <summary>
        /// Whether or not the travellers' seen systems are maxed out
        /// </summary>
        public bool IsTseenSystemsMax => GetNextRankIn("TSEEN_SYSTEMS", TseenSystems) == -1;

        #endregion

        #region Traders

        /// <summary>
        /// The smuggling value Nomad has accumulated
        /// </summary>
        public long SmuggleValue
        {
            get => (long)GetValue("SMUGGLE_VALUE");
            set
            {
                SetValue("SMUGGLE_VALUE", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(SmuggleValueNextRankIn));
                RaisePropertyChanged(nameof(SmuggleValueProgress));
                RaisePropertyChanged(nameof(IsSmuggleValueMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int SmuggleValueNextRankIn => (int)GetNextRankIn("SMUGGLE_VALUE", SmuggleValue);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string SmuggleValueProgress { get; private set; }

        /// <summary>
        /// Whether or not the smuggling buisness stat is maxed out
        /// </summary>
        public bool IsSmuggleValueMax => !IsWaypoint
                                         || (IsWaypoint
                                            && GetNextRankIn("SMUGGLE_VALUE", SmuggleValue) == -1);

        #endregion

        #region Korvax (Explorers)

        /// <summary>
        /// The amount of war standing Nomad has
        /// </summary>
        public long WarStanding
        {
            get => (long)GetValue("WAR_STANDING");
            set
            {
                SetValue("WAR_STANDING", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(WarStandingNextRankIn));
                RaisePropertyChanged(nameof(WarStandingProgress));
                RaisePropertyChanged(nameof(IsWarStandingMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int WarStandingNextRankIn => (int)GetNextRankIn("WAR_STANDING", WarStanding);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string WarStandingProgress { get; private set; }

        /// <summary>
        /// Whether or not the war standing stat is maxed out
        /// </summary>
        public bool IsWarStandingMax => GetNextRankIn("WAR_STANDING", WarStanding) == -1;

        /// <summary>
        /// The number of war missions Nomad has completed
        /// </summary>
        public long WdoneMissions
        {
            get => (long)GetValue("WDONE_MISSIONS");
            set
            {
                SetValue("WDONE_MISSIONS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(WdoneMissionsNextRankIn));
                RaisePropertyChanged(nameof(WdoneMissionsProgress));
                RaisePropertyChanged(nameof(IsWdoneMissionsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value necessary to reach the next rank, or -1
        /// if there are no more ranks available
        /// </summary>
        public int WdoneMissionsNextRankIn => (int)GetNextRankIn("WDONE_MISSIONS", WdoneMissions);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string WdoneMissionsProgress { get; private set; }

        /// <summary>
        /// Whether or not the war mission stat is maxed out
        /// </summary>
        public bool IsWdoneMissionsMax => GetNextRankIn("WDONE_MISSIONS", WdoneMissions) == -1;

        /// <summary>
        /// The number of war words Nomad currently
        /// has knowledge of
        /// </summary>
        public long WwordsLearnt => (long)GetValue("WWORDS_LEARNT");

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int WwordsLearntNextRankIn => (int)GetNextRankIn("WWORDS_LEARNT", WwordsLearnt);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string WwordsLearntProgress { get; private set; }

        /// <summary>
        /// Whether or not this stat is maxed out
        /// </summary>
        public bool IsWwordsLearntMax => GetNextRankIn("WWORDS_LEARNT", WwordsLearnt) == -1;

        /// <summary>
        /// The number of systems Nomad has korvax data for
        /// </summary>
        public long WseenSystems
        {
            get => (long)GetValue("WSEEN_SYSTEMS");
            set
            {
                SetValue("WSEEN_SYSTEMS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(WseenSystemsNextRankIn));
                RaisePropertyChanged(nameof(WseenSystemsProgress));
                RaisePropertyChanged(nameof(IsWseenSystemsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int WseenSystemsNextRankIn => (int)GetNextRankIn("WSEEN_SYSTEMS", WseenSystems);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string WseenSystemsProgress { get; private set; }

        /// <summary>
        /// Whether or not the war seen systems stat is maxed out
        /// </summary>
        public bool IsWseenSystemsMax => GetNextRankIn("WSEEN_SYSTEMS", WseenSystems) == -1;

        #endregion

        #region Walkers

        /// <summary>
        /// The number of walkers killed by Nomad
        /// </summary>
        public long WalkersKilled
        {
            get => (long)GetValue("WALKERS_KILLED");
            set
            {
                SetValue("WALKERS_KILLED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(WalkersKilledNextRankIn));
                RaisePropertyChanged(nameof(WalkersKilledProgress));
                RaisePropertyChanged(nameof(IsWalkersKilledMax));

                SetInternationalizationProperties();
                // Walkers count towards SENTINEL_KILLS as well as towards their own rank.
                SetSentinelKills();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int WalkersKilledNextRankIn => (int)GetNextRankIn("WALKERS_KILLED", WalkersKilled);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string WalkersKilledProgress { get; private set; }

        /// <summary>
        /// Whether or not the Walkers Killed stat is maxed out
        /// </summary>
        public bool IsWalkersKilledMax => !IsWaypoint
                                          || (IsWaypoint
                                              && GetNextRankIn("WALKERS_KILLED", WalkersKilled) == -1);

        #endregion

        #region Atlas

        /// <summary>
        /// The amount of exploration standing Nomad has
        /// </summary>
        public long ExpStanding
        {
            get => (long)GetValue("EXP_STANDING");
            set
            {
                SetValue("EXP_STANDING", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ExpStandingNextRankIn));
                RaisePropertyChanged(nameof(ExpStandingProgress));
                RaisePropertyChanged(nameof(IsExpStandingMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int ExpStandingNextRankIn => (int)GetNextRankIn("EXP_STANDING", ExpStanding);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string ExpStandingProgress { get; private set; }

        /// <summary>
        /// Whether or not the explorers standing stat is maxed out
        /// </summary>
        public bool IsExpStandingMax => GetNextRankIn("EXP_STANDING", ExpStanding) == -1;

        /// <summary>
        /// The number of exploration missions Nomad has completed
        /// </summary>
        public long EdoneMissions
        {
            get => (long)GetValue("EDONE_MISSIONS");
            set
            {
                SetValue("EDONE_MISSIONS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(EdoneMissionsNextRankIn));
                RaisePropertyChanged(nameof(EdoneMissionsProgress));
                RaisePropertyChanged(nameof(IsEdoneMissionsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value necessary to reach the next rank, or -1
        /// if there are no more ranks available
        /// </summary>
        public int EdoneMissionsNextRankIn => (int)GetNextRankIn("EDONE_MISSIONS", EdoneMissions);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string EdoneMissionsProgress { get; private set; }

        /// <summary>
        /// Whether or not the exploration missions stat is maxed out
        /// </summary>
        public bool IsEdoneMissionsMax => GetNextRankIn("EDONE_MISSIONS", EdoneMissions) == -1;

        /// <summary>
        /// The number of exploration words Nomad currently
        /// has knowledge of
        /// </summary>
        public long EwordsLearnt => (long)GetValue("EWORDS_LEARNT");

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int EwordsLearntNextRankIn => (int)GetNextRankIn("EWORDS_LEARNT", EwordsLearnt);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string EwordsLearntProgress { get; private set; }

        /// <summary>
        /// Whether or not the exploration words stat is
        /// maxed out
        /// </summary>
        public bool IsEwordsLearntMax => GetNextRankIn("EWORDS_LEARNT", EwordsLearnt) == -1;

        /// <summary>
        /// The number of systems Nomad has seen
        /// </summary>
        public long EseenSystems
        {
            get => (long)GetValue("ESEEN_SYSTEMS");
            set
            {
                SetValue("ESEEN_SYSTEMS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(EseenSystemsNextRankIn));
                RaisePropertyChanged(nameof(EseenSystemsProgress));
                RaisePropertyChanged(nameof(IsEseenSystemsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int EseenSystemsNextRankIn => (int)GetNextRankIn("ESEEN_SYSTEMS", EseenSystems);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string EseenSystemsProgress { get; private set; }

        /// <summary>
        /// Whether or not this stat is maxed out
        /// </summary>
        public bool IsEseenSystemsMax => GetNextRankIn("ESEEN_SYSTEMS", EseenSystems) == -1;

        #endregion

        #region Builders

        /// <summary>
        /// The total amount of nanites Nomad has ever obtained
        /// </summary>
        public long NanitesEver
        {
            get => (long)GetValue("NANITES_EVER");
            set
            {
                SetValue("NANITES_EVER", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(NanitesEverNextRankIn));
                RaisePropertyChanged(nameof(NanitesEverProgress));
                RaisePropertyChanged(nameof(IsNanitesEverMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The maximum nanites that can be obtained at the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int NanitesEverNextRankIn => (int)GetNextRankIn("NANITES_EVER", NanitesEver);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string NanitesEverProgress { get; private set; }

        /// <summary>
        /// Whether or not the nanites ever stat is maxed out
        /// </summary>
        public bool IsNanitesEverMax => !IsWaypoint
                                        || (IsWaypoint
                                            && GetNextRankIn("NANITES_EVER", NanitesEver) == -1);

        /// <summary>
        /// The amount of builders' standing (their currency) Nomad has
        /// </summary>
        public long BuiStanding
        {
            get => (long)GetValue("BUI_STANDING");
            set
            {
                SetValue("BUI_STANDING", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(BuiStandingNextRankIn));
                RaisePropertyChanged(nameof(BuiStandingProgress));
                RaisePropertyChanged(nameof(IsBuiStandingMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The standing required to reach the next rank, or -1
        /// if there are no more ranks available
        /// </summary>
        public int BuiStandingNextRankIn => (int)GetNextRankIn("BUI_STANDING", BuiStanding);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string BuiStandingProgress { get; private set; }

        /// <summary>
        /// Whether or not the builders' standing stat is maxed out
        /// </summary>
        public bool IsBuiStandingMax => !IsEchoes
                                        || (IsEchoes
                                            && GetNextRankIn("BUI_STANDING", BuiStanding) == -1);

        /// <summary>
        /// The number of builders' missions Nomad has completed
        /// </summary>
        public long BdoneMissions
        {
            get => (long)GetValue("BDONE_MISSIONS");
            set
            {
                SetValue("BDONE_MISSIONS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(BdoneMissionsNextRankIn));
                RaisePropertyChanged(nameof(BdoneMissionsProgress));
                RaisePropertyChanged(nameof(IsBdoneMissionsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value necessary to reach the next rank, or -1
        /// if there are no more ranks available
        /// </summary>
        public int BdoneMissionsNextRankIn => (int)GetNextRankIn("BDONE_MISSIONS", BdoneMissions);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string BdoneMissionsProgress { get; private set; }

        /// <summary>
        /// Whether or not the builders' missions are maxed out
        /// </summary>
        public bool IsBdoneMissionsMax => !IsEchoes
                                          || (IsEchoes
                                            && GetNextRankIn("BDONE_MISSIONS", BdoneMissions) == -1);

        /// <summary>
        /// The amount of builders' words known by Nomad
        /// </summary>
        public long BwordsLearnt => (long)GetValue("BWORDS_LEARNT");

        /// <summary>
        /// The amount required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int BwordsLearntNextRankIn => (int)GetNextRankIn("BWORDS_LEARNT", BwordsLearnt);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string BwordsLearntProgress { get; private set; }

        /// <summary>
        /// Whether or not the builders' words are maxed out
        /// </summary>
        public bool IsBwordsLearntMax => !IsEchoes
                                         || (IsEchoes
                                             && GetNextRankIn("BWORDS_LEARNT", BwordsLearnt) == -1);

        /// <summary>
        /// The number of drone shards Nomad has collected
        /// </summary>
        public long DroneShards
        {
            get => (long)GetValue("DRONE_SHARDS");
            set
            {
                SetValue("DRONE_SHARDS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(DroneShardsNextRankIn));
                RaisePropertyChanged(nameof(DroneShardsProgress));
                RaisePropertyChanged(nameof(IsDroneShardsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The amount required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int DroneShardsNextRankIn => (int)GetNextRankIn("DRONE_SHARDS", DroneShards);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string DroneShardsProgress { get; private set; }

        /// <summary>
        /// Whether or not the drone shards stat is maxed out
        /// </summary>
        public bool IsDroneShardsMax => !IsEchoes
                                        || (IsEchoes
                                            && GetNextRankIn("DRONE_SHARDS", DroneShards) == -1);

        /// <summary>
        /// The number of head repairs Nomad has made
        /// </summary>
        public long HeadRepairs
        {
            get => (long)GetValue("HEAD_REPAIRS");
            set
            {
                SetValue("HEAD_REPAIRS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HeadRepairsNextRankIn));
                RaisePropertyChanged(nameof(HeadRepairsProgress));
                RaisePropertyChanged(nameof(IsHeadRepairsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The amount required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int HeadRepairsNextRankIn => (int)GetNextRankIn("HEAD_REPAIRS", HeadRepairs);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string HeadRepairsProgress { get; private set; }

        /// <summary>
        /// Whether or not the head repairs stat is maxed out
        /// </summary>
        public bool IsHeadRepairsMax => !IsEchoes
                                        || (IsEchoes
                                            && GetNextRankIn("HEAD_REPAIRS", HeadRepairs) == -1);

        #endregion

        #region Gek (Travellers)

        /// <summary>
        /// The amount of gek standing Nomad has
        /// </summary>
        public long TguildStand
        {
            get => (long)GetValue("TGUILD_STAND");
            set
            {
                SetValue("TGUILD_STAND", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(TguildStandNextRankIn));
                RaisePropertyChanged(nameof(TguildStandProgress));
                RaisePropertyChanged(nameof(IsTguildStandMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int TguildStandNextRankIn => (int)GetNextRankIn("TGUILD_STAND", TguildStand);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string TguildStandProgress { get; private set; }

        /// <summary>
        /// Whether or not the gek standing stat is maxed out
        /// </summary>
        public bool IsTguildStandMax => GetNextRankIn("TGUILD_STAND", TguildStand) == -1;

        /// <summary>
        /// The number of gek missions Nomad has completed
        /// </summary>
        public long TgdoneMissions
        {
            get => (long)GetValue("TGDONE_MISSIONS");
            set
            {
                SetValue("TGDONE_MISSIONS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(TgdoneMissionsNextRankIn));
                RaisePropertyChanged(nameof(TgdoneMissionsProgress));
                RaisePropertyChanged(nameof(IsTgdoneMissionsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value necessary to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int TgdoneMissionsNextRankIn => (int)GetNextRankIn("TGDONE_MISSIONS", TgdoneMissions);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string TgdoneMissionsProgress { get; private set; }

        /// <summary>
        /// Whether or not the gek mission stat is maxed out
        /// </summary>
        public bool IsTgdoneMissionsMax => GetNextRankIn("TGDONE_MISSIONS", TgdoneMissions) == -1;

        /// <summary>
        /// The number of krav plants planted Nomad has
        /// </summary>
        public long PlantsPlanted
        {
            get => (long)GetValue("PLANTS_PLANTED");
            set
            {
                SetValue("PLANTS_PLANTED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PlantsPlantedNextRankIn));
                RaisePropertyChanged(nameof(PlantsPlantedProgress));
                RaisePropertyChanged(nameof(IsPlantsPlantedMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int PlantsPlantedNextRankIn => (int)GetNextRankIn("PLANTS_PLANTED", PlantsPlanted);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string PlantsPlantedProgress { get; private set; }

        /// <summary>
        /// Whether or not the plants planted stat is maxed out
        /// </summary>
        public bool IsPlantsPlantedMax => GetNextRankIn("PLANTS_PLANTED", PlantsPlanted) == -1;

        /// <summary>
        /// The number of processed products Nomad has created
        /// </summary>
        public long ProcProds
        {
            get => (long)GetValue("PROC_PRODS");
            set
            {
                SetValue("PROC_PRODS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(ProcProdsNextRankIn));
                RaisePropertyChanged(nameof(ProcProdsProgress));
                RaisePropertyChanged(nameof(IsProcProdsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int ProcProdsNextRankIn => (int)GetNextRankIn("PROC_PRODS", ProcProds);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string ProcProdsProgress { get; private set; }

        /// <summary>
        /// Whether or not the Processed Products stat is maxed out
        /// </summary>
        public bool IsProcProdsMax => !IsWaypoint
                                      || (IsWaypoint
                                          && GetNextRankIn("PROC_PRODS", ProcProds) == -1);

        #endregion

        #region Vykeen (Warriors)

        /// <summary>
        /// The amount of wg standing Nomad has
        /// </summary>
        public long WguildStand
        {
            get => (long)GetValue("WGUILD_STAND");
            set
            {
                SetValue("WGUILD_STAND", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(WguildStandNextRankIn));
                RaisePropertyChanged(nameof(WguildStandProgress));
                RaisePropertyChanged(nameof(IsWguildStandMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int WguildStandNextRankIn => (int)GetNextRankIn("WGUILD_STAND", WguildStand);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string WguildStandProgress { get; private set; }

        /// <summary>
        /// Whether or not the wg standing stat is maxed out
        /// </summary>
        public bool IsWguildStandMax => GetNextRankIn("WGUILD_STAND", WguildStand) == -1;

        /// <summary>
        /// The number of wg missions Nomad has completed
        /// </summary>
        public long WgdoneMissions
        {
            get => (long)GetValue("WGDONE_MISSIONS");
            set
            {
                SetValue("WGDONE_MISSIONS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(WgdoneMissionsNextRankIn));
                RaisePropertyChanged(nameof(WgdoneMissionsProgress));
                RaisePropertyChanged(nameof(IsWgdoneMissionsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value necessary to reach the next rank, or -1
        /// if there are no more ranks available
        /// </summary>
        public int WgdoneMissionsNextRankIn => (int)GetNextRankIn("WGDONE_MISSIONS", WgdoneMissions);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string WgdoneMissionsProgress { get; private set; }

        /// <summary>
        /// Whether or not the wg mission stat is maxed out
        /// </summary>
        public bool IsWgdoneMissionsMax => GetNextRankIn("WGDONE_MISSIONS", WgdoneMissions) == -1;

        /// <summary>
        /// The number of pirates killed by Nomad
        /// </summary>
        public long PiratesKilled
        {
            get => (long)GetValue("PIRATES_KILLED");
            set
            {
                SetValue("PIRATES_KILLED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PiratesKilledNextRankIn));
                RaisePropertyChanged(nameof(PiratesKilledProgress));
                RaisePropertyChanged(nameof(IsPiratesKilledMax));

                // Pirates also count towards ENEMIES_KILLED.
                SetEnemiesKilled();
                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int PiratesKilledNextRankIn => (int)GetNextRankIn("PIRATES_KILLED", PiratesKilled);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string PiratesKilledProgress { get; private set; }

        /// <summary>
        /// Whether or not the Pirates Killed stat is maxed out
        /// </summary>
        public bool IsPiratesKilledMax => GetNextRankIn("PIRATES_KILLED", PiratesKilled) == -1;

        /// <summary>
        /// The number of fiends killed by Nomad
        /// </summary>
        public long FiendsKilled
        {
            get => (long)GetValue("FIENDS_KILLED");
            set
            {
                SetValue("FIENDS_KILLED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(FiendsKilledNextRankIn));
                RaisePropertyChanged(nameof(FiendsKilledProgress));
                RaisePropertyChanged(nameof(IsFiendsKilledMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int FiendsKilledNextRankIn => (int)GetNextRankIn("FIENDS_KILLED", FiendsKilled);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string FiendsKilledProgress { get; private set; }

        /// <summary>
        /// Whether or not the Fiends Killed stat is maxed out
        /// </summary>
        public bool IsFiendsKilledMax => !IsWaypoint
                                         || (IsWaypoint
                                             && GetNextRankIn("FIENDS_KILLED", FiendsKilled) == -1);

        /// <summary>
        /// The amount of eg standing Nomad has
        /// </summary>
        public long EguildStand
        {
            get => (long)GetValue("EGUILD_STAND");
            set
            {
                SetValue("EGUILD_STAND", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(EguildStandNextRankIn));
                RaisePropertyChanged(nameof(EguildStandProgress));
                RaisePropertyChanged(nameof(IsEguildStandMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int EguildStandNextRankIn => (int)GetNextRankIn("EGUILD_STAND", EguildStand);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string EguildStandProgress { get; private set; }

        /// <summary>
        /// Whether or not the eg standing stat is maxed out
        /// </summary>
        public bool IsEguildStandMax => GetNextRankIn("EGUILD_STAND", EguildStand) == -1;

        /// <summary>
        /// The number of eg missions Nomad has completed
        /// </summary>
        public long EgdoneMissions
        {
            get => (long)GetValue("EGDONE_MISSIONS");
            set
            {
                SetValue("EGDONE_MISSIONS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(EgdoneMissionsNextRankIn));
                RaisePropertyChanged(nameof(EgdoneMissionsProgress));
                RaisePropertyChanged(nameof(IsEgdoneMissionsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value necessary to reach the next rank, or -1
        /// if there are no more ranks available
        /// </summary>
        public int EgdoneMissionsNextRankIn => (int)GetNextRankIn("EGDONE_MISSIONS", EgdoneMissions);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string EgdoneMissionsProgress { get; private set; }

        /// <summary>
        /// Whether or not the eg mission stat is maxed out
        /// </summary>
        public bool IsEgdoneMissionsMax => GetNextRankIn("EGDONE_MISSIONS", EgdoneMissions) == -1;

        #endregion

        #region Atlas

        /// <summary>
        /// The number of rare creatures Nomad has scanned
        /// </summary>
        public long RareScanned
        {
            get => (long)GetValue("RARE_SCANNED");
            set
            {
                SetValue("RARE_SCANNED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(RareScannedNextRankIn));
                RaisePropertyChanged(nameof(RareScannedProgress));
                RaisePropertyChanged(nameof(IsRareScannedMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int RareScannedNextRankIn => (int)GetNextRankIn("RARE_SCANNED", RareScanned);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string RareScannedProgress { get; private set; }

        /// <summary>
        /// Whether or not the rare scanned stat is
        /// maxed out
        /// </summary>
        public bool IsRareScannedMax => GetNextRankIn("RARE_SCANNED", RareScanned) == -1;

        /// <summary>
        /// The number of flora Nomad has discovered
        /// </summary>
        public long DiscFlora
        {
            get => (long)GetValue("DISC_FLORA");
            set
            {
                SetValue("DISC_FLORA", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(DiscFloraNextRankIn));
                RaisePropertyChanged(nameof(DiscFloraProgress));
                RaisePropertyChanged(nameof(IsDiscFloraMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int DiscFloraNextRankIn => (int)GetNextRankIn("DISC_FLORA", DiscFlora);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string DiscFloraProgress { get; private set; }

        /// <summary>
        /// Whether or not this stat is maxed out
        /// </summary>
        public bool IsDiscFloraMax => !IsWaypoint || IsWaypoint && GetNextRankIn("DISC_FLORA", DiscFlora) == -1;

        #endregion

        #region XenoArena

        /// <summary>
        /// The number of boss battles won by Nomad
        /// </summary>
        public long PbBossWins
        {
            get => (long)GetValue("PB_BOSS_WINS");
            set
            {
                SetValue("PB_BOSS_WINS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PbBossWinsNextRankIn));
                RaisePropertyChanged(nameof(PbBossWinsProgress));
                RaisePropertyChanged(nameof(IsPbBossWinsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int PbBossWinsNextRankIn => (int)GetNextRankIn("PB_BOSS_WINS", PbBossWins);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string PbBossWinsProgress { get; private set; }

        /// <summary>
        /// Whether or not the Boss Battles Won stat is maxed out
        /// </summary>
        public bool IsPbBossWinsMax => !IsXenoArena || GetNextRankIn("PB_BOSS_WINS", PbBossWins) == -1;

        /// <summary>
        /// The maximum number of pets maxed out by Nomad
        /// </summary>
        public long PbPetsMaxed
        {
            get => (long)GetValue("PB_PETS_MAXED");
            set
            {
                SetValue("PB_PETS_MAXED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PbPetsMaxedNextRankIn));
                RaisePropertyChanged(nameof(PbPetsMaxedProgress));
                RaisePropertyChanged(nameof(IsPbPetsMaxedMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The maximum pets that can be maxed out at the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int PbPetsMaxedNextRankIn => (int)GetNextRankIn("PB_PETS_MAXED", PbPetsMaxed);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string PbPetsMaxedProgress { get; private set; }

        /// <summary>
        /// Whether or not the Pets Maxed Out stat is maxed out
        /// </summary>
        public bool IsPbPetsMaxedMax => !IsXenoArena || GetNextRankIn("PB_PETS_MAXED", PbPetsMaxed) == -1;

        /// <summary>
        /// The total number of XenoArena battles won by Nomad
        /// </summary>
        public long PbWins
        {
            get => (long)GetValue("PB_WINS");
            set
            {
                SetValue("PB_WINS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PbWinsNextRankIn));
                RaisePropertyChanged(nameof(PbWinsProgress));
                RaisePropertyChanged(nameof(IsPbWinsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The total wins required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int PbWinsNextRankIn => (int)GetNextRankIn("PB_WINS", PbWins);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string PbWinsProgress { get; private set; }

        /// <summary>
        /// Whether or not the Battles Won stat is maxed out
        /// </summary>
        public bool IsPbWinsMax => !IsXenoArena || GetNextRankIn("PB_WINS", PbWins) == -1;

        /// <summary>
        /// The number of XenoArena eggs Nomad has hatched thus far
        /// </summary>
        public long EggsHatched
        {
            get => (long)GetValue("EGGS_HATCHED");
            set
            {
                SetValue("EGGS_HATCHED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(EggsHatchedNextRankIn));
                RaisePropertyChanged(nameof(EggsHatchedProgress));
                RaisePropertyChanged(nameof(IsEggsHatchedMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number of eggs necessary to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int EggsHatchedNextRankIn => (int)GetNextRankIn("EGGS_HATCHED", EggsHatched);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string EggsHatchedProgress { get; private set; }

        /// <summary>
        /// Whether or not the Eggs Hatched stat is maxed out
        /// </summary>
        public bool IsEggsHatchedMax => !IsXenoArena || GetNextRankIn("EGGS_HATCHED", EggsHatched) == -1;

        /// <summary>
        /// The number of arena challenged completed by Nomad
        /// on D-Mode
        /// </summary>
        public long PbDNexus
        {
            get => (long)GetValue("PB_D_NEXUS");
            set
            {
                SetValue("PB_D_NEXUS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PbDNexusNextRankIn));
                RaisePropertyChanged(nameof(PbDNexusProgress));
                RaisePropertyChanged(nameof(IsPbDNexusMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int PbDNexusNextRankIn => (int)GetNextRankIn("PB_D_NEXUS", PbDNexus);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string PbDNexusProgress { get; private set; }

        /// <summary>
        /// Whether or not this stat is maxed out
        /// </summary>
        public bool IsPbDNexusMax => !IsXenoArena || GetNextRankIn("PB_D_NEXUS", PbDNexus) == -1;

        #endregion

        #region Pirates

        /// <summary>
        /// The amount of Pirate standing Nomad has
        /// </summary>
        public long PirateStand
        {
            get => (long)GetValue("PIRATE_STAND");
            set
            {
                SetValue("PIRATE_STAND", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PirateStandNextRankIn));
                RaisePropertyChanged(nameof(PirateStandProgress));
                RaisePropertyChanged(nameof(IsPirateStandMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int PirateStandNextRankIn => (int)GetNextRankIn("PIRATE_STAND", PirateStand);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string PirateStandProgress { get; private set; }

        /// <summary>
        /// Whether or not the Pirate standing stat is maxed out
        /// </summary>
        public bool IsPirateStandMax => !IsEchoes
                                        || (IsEchoes
                                            && GetNextRankIn("PIRATE_STAND", PirateStand) == -1);

        /// <summary>
        /// The number of Pirate missions Nomad has completed
        /// </summary>
        public long PirateMissions
        {
            get => (long)GetValue("PIRATE_MISSIONS");
            set
            {
                SetValue("PIRATE_MISSIONS", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(PirateMissionsNextRankIn));
                RaisePropertyChanged(nameof(PirateMissionsProgress));
                RaisePropertyChanged(nameof(IsPirateMissionsMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The value necessary to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int PirateMissionsNextRankIn => (int)GetNextRankIn("PIRATE_MISSIONS", PirateMissions);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string PirateMissionsProgress { get; private set; }

        /// <summary>
        /// Whether or not the Pirate Missions stat is maxed out
        /// </summary>
        public bool IsPirateMissionsMax => !IsEchoes
                                           || (IsEchoes
                                               && GetNextRankIn("PIRATE_MISSIONS", PirateMissions) == -1);

        /// <summary>
        /// The number of bounties Nomad has completed
        /// </summary>
        public long Bounties
        {
            get => (long)GetValue("BOUNTIES");
            set
            {
                SetValue("BOUNTIES", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(BountiesNextRankIn));
                RaisePropertyChanged(nameof(BountiesProgress));
                RaisePropertyChanged(nameof(IsBountiesMax));

                SetInternationalizationProperties();
            }
        }

        /// <summary>
        /// The amount required to reach the next rank, or -1 if
        /// there are no more ranks available
        /// </summary>
        public int BountiesNextRankIn => (int)GetNextRankIn("BOUNTIES", Bounties);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string BountiesProgress { get; private set; }

        /// <summary>
        /// Whether or not the bounties stat is maxed out
        /// </summary>
        public bool IsBountiesMax => !IsEchoes
                                     || (IsEchoes
                                         && GetNextRankIn("BOUNTIES", Bounties) == -1);

        /// <summary>
        /// The number of traders killed by Nomad
        /// </summary>
        public long TradersKilled
        {
            get => (long)GetValue("TRADERS_KILLED");
            set
            {
                SetValue("TRADERS_KILLED", value);
                OnSetSaveProperty(value);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(TradersKilledNextRankIn));
                RaisePropertyChanged(nameof(TradersKilledProgress));
                RaisePropertyChanged(nameof(IsTradersKilledMax));

                SetInternationalizationProperties();
                // Traders killed also count towards ENEMIES_KILLED.
                SetEnemiesKilled();
            }
        }

        /// <summary>
        /// The number required to reach the next rank, or -1 if there
        /// are no more ranks available
        /// </summary>
        public int TradersKilledNextRankIn => (int)GetNextRankIn("TRADERS_KILLED", TradersKilled);

        /// <summary>
        /// Human-readable progress bar information
        /// </summary>
        public string TradersKilledProgress { get; private set; }

        /// <summary>
        /// Whether or not the Traders Killed stat is maxed out
        /// </summary>
        public bool IsTradersKilledMax => !IsEchoes || (IsEchoes && GetNextRankIn("TRADERS_KILLED", TradersKilled) == -1);

        #endregion

        #region Encounters

        #region Racial data sources

        /// <summary>
        /// The list of atlas words
        /// </summary>
        private readonly List<WordGroup> _atlas = [];

        /// <summary>
        /// The ICollectionView for atlas words used to display
        /// in the words grid
        /// </summary>
        public ICollectionView AtlasWordsViewSource { get; private set; }

        /// <summary>
        /// The list of builders words
        /// </summary>
        private readonly List<WordGroup> _builders = [];

        /// <summary>
        /// The ICollectionView for builders words used to display
        /// in the words grid
        /// </summary>
        public ICollectionView BuildersWordsViewSource { get; private set; }

        /// <summary>
        /// The list of gek words
        /// </summary>
        private readonly List<WordGroup> _gek = [];

        /// <summary>
        /// The ICollectionView for gek words used to display
        /// in the words grid
        /// </summary>
        public ICollectionView GekWordsViewSource { get; private set; }

        /// <summary>
        /// The list of korvax words
        /// </summary>
        private readonly List<WordGroup> _korvax = [];

        /// <summary>
        /// The ICollectionView for korvax words used to display
        /// in the words grid
        /// </summary>
        public ICollectionView KorvaxWordsViewSource { get; private set; }

        /// <summary>
        /// The list of vykeen words
        /// </summary>
        private readonly List<WordGroup> _vykeen = [];

        /// <summary>
        /// The ICollectionView for vykeen words used to display
        /// in the words grid
        /// </summary>
        public ICollectionView VykeenWordsViewSource { get; private set; }

        #endregion

        #region Internationalization-ready word grid progress strings

        #region Builders

        /// <summary>
        /// Builders word grid headers, set in SetInternationalizationProperties. The Any string
        /// counts LORE words.
        /// </summary>
        public string WordsBuildersAnyProgress { get; private set; }

        public string WordsBuildersMiscProgress { get; private set; }

        public string WordsBuildersDirectProgress { get; private set; }

        public string WordsBuildersHelpProgress { get; private set; }

        public string WordsBuildersTechProgress { get; private set; }

        public string WordsBuildersThreatProgress { get; private set; }

        public string WordsBuildersTradeProgress { get; private set; }

        #endregion

        #region Gek

        /// <summary>
        /// Gek word grid headers, set in SetInternationalizationProperties. The Any string counts
        /// LORE words.
        /// </summary>
        public string WordsTradersAnyProgress { get; private set; }

        public string WordsTradersMiscProgress { get; private set; }

        public string WordsTradersDirectProgress { get; private set; }

        public string WordsTradersHelpProgress { get; private set; }

        public string WordsTradersTechProgress { get; private set; }

        public string WordsTradersThreatProgress { get; private set; }

        public string WordsTradersTradeProgress { get; private set; }

        #endregion

        #region Korvax

        /// <summary>
        /// Korvax word grid headers, set in SetInternationalizationProperties. The Any string
        /// counts LORE words.
        /// </summary>
        public string WordsExplorersAnyProgress { get; private set; }

        public string WordsExplorersMiscProgress { get; private set; }

        public string WordsExplorersDirectProgress { get; private set; }

        public string WordsExplorersHelpProgress { get; private set; }

        public string WordsExplorersTechProgress { get; private set; }

        public string WordsExplorersThreatProgress { get; private set; }

        public string WordsExplorersTradeProgress { get; private set; }

        #endregion

        #region Vykeen

        /// <summary>
        /// Vykeen word grid headers, set in SetInternationalizationProperties. The Any string
        /// counts LORE words.
        /// </summary>
        public string WordsWarriorsAnyProgress { get; private set; }

        public string WordsWarriorsMiscProgress { get; private set; }

        public string WordsWarriorsDirectProgress { get; private set; }

        public string WordsWarriorsHelpProgress { get; private set; }

        public string WordsWarriorsTechProgress { get; private set; }

        public string WordsWarriorsThreatProgress { get; private set; }

        public string WordsWarriorsTradeProgress { get; private set; }

        #endregion

        #region Atlas

        /// <summary>
        /// The only Atlas word grid header, counting the MISC category.
        /// </summary>
        public string WordsAtlasMiscProgress { get; private set; }

        #endregion

        #endregion

        #endregion

        #endregion

        #endregion

        #region Constructor

        /// <inheritdoc />
        public EditorSaveMilestoneViewModel()
        {
            // Wraps every speech entry of the database in a WordGroup and files it under its race.
            // Entries of any race not listed below are left out of every list.
            foreach (var wordGroup in Global.GetDatabase().Speech.Values)
            {
                var viewModel = new WordGroup(wordGroup);

                switch (wordGroup.Race)
                {
                    case AlienRaceEnum.Traders:
                        // Any property change on a Traders word group re-raises the overall and
                        // Traders word stats and refreshes the strings. WordsLearnt and
                        // TwordsLearnt are read from the save and have no setter here, so this
                        // handler is what tells the view they may have changed.
                        viewModel.PropertyChanged += (sender, e) =>
                        {
                            RaisePropertyChanged(nameof(WordsLearnt));
                            RaisePropertyChanged(nameof(WordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(WordsLearntProgress));
                            RaisePropertyChanged(nameof(IsWordsLearntMax));

                            RaisePropertyChanged(nameof(TwordsLearnt));
                            RaisePropertyChanged(nameof(TwordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(TwordsLearntProgress));
                            RaisePropertyChanged(nameof(IsTwordsLearntMax));

                            SetInternationalizationProperties();

                            RaisePropertyChanged(nameof(WordsTradersAnyProgress));
                            RaisePropertyChanged(nameof(WordsTradersMiscProgress));
                            RaisePropertyChanged(nameof(WordsTradersDirectProgress));
                            RaisePropertyChanged(nameof(WordsTradersHelpProgress));
                            RaisePropertyChanged(nameof(WordsTradersTechProgress));
                            RaisePropertyChanged(nameof(WordsTradersThreatProgress));
                            RaisePropertyChanged(nameof(WordsTradersTradeProgress));
                        };

                        _gek.Add(viewModel);
                        break;

                    case AlienRaceEnum.Warriors:
                        // Same as the Traders handler, for Warriors words and the WwordsLearnt
                        // stat.
                        viewModel.PropertyChanged += (sender, e) =>
                        {
                            RaisePropertyChanged(nameof(WordsLearnt));
                            RaisePropertyChanged(nameof(WordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(WordsLearntProgress));
                            RaisePropertyChanged(nameof(IsWordsLearntMax));

                            RaisePropertyChanged(nameof(WwordsLearnt));
                            RaisePropertyChanged(nameof(WwordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(WwordsLearntProgress));
                            RaisePropertyChanged(nameof(IsWwordsLearntMax));

                            SetInternationalizationProperties();

                            RaisePropertyChanged(nameof(WordsWarriorsAnyProgress));
                            RaisePropertyChanged(nameof(WordsWarriorsMiscProgress));
                            RaisePropertyChanged(nameof(WordsWarriorsDirectProgress));
                            RaisePropertyChanged(nameof(WordsWarriorsHelpProgress));
                            RaisePropertyChanged(nameof(WordsWarriorsTechProgress));
                            RaisePropertyChanged(nameof(WordsWarriorsThreatProgress));
                            RaisePropertyChanged(nameof(WordsWarriorsTradeProgress));
                        };

                        _vykeen.Add(viewModel);
                        break;

                    case AlienRaceEnum.Explorers:
                        // Same as the Traders handler, for Explorers words and the EwordsLearnt
                        // stat.
                        viewModel.PropertyChanged += (sender, e) =>
                        {
                            RaisePropertyChanged(nameof(WordsLearnt));
                            RaisePropertyChanged(nameof(WordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(WordsLearntProgress));
                            RaisePropertyChanged(nameof(IsWordsLearntMax));

                            RaisePropertyChanged(nameof(EwordsLearnt));
                            RaisePropertyChanged(nameof(EwordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(EwordsLearntProgress));
                            RaisePropertyChanged(nameof(IsEwordsLearntMax));

                            SetInternationalizationProperties();

                            RaisePropertyChanged(nameof(WordsExplorersAnyProgress));
                            RaisePropertyChanged(nameof(WordsExplorersMiscProgress));
                            RaisePropertyChanged(nameof(WordsExplorersDirectProgress));
                            RaisePropertyChanged(nameof(WordsExplorersHelpProgress));
                            RaisePropertyChanged(nameof(WordsExplorersTechProgress));
                            RaisePropertyChanged(nameof(WordsExplorersThreatProgress));
                            RaisePropertyChanged(nameof(WordsExplorersTradeProgress));
                        };

                        _korvax.Add(viewModel);
                        break;
                    case AlienRaceEnum.Builders:
                        // Same as the Traders handler, for Builders words and the BwordsLearnt
                        // stat.
                        viewModel.PropertyChanged += (sender, e) =>
                        {
                            RaisePropertyChanged(nameof(WordsLearnt));
                            RaisePropertyChanged(nameof(WordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(WordsLearntProgress));
                            RaisePropertyChanged(nameof(IsWordsLearntMax));

                            RaisePropertyChanged(nameof(BwordsLearnt));
                            RaisePropertyChanged(nameof(BwordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(BwordsLearntProgress));
                            RaisePropertyChanged(nameof(IsBwordsLearntMax));

                            SetInternationalizationProperties();

                            RaisePropertyChanged(nameof(WordsBuildersAnyProgress));
                            RaisePropertyChanged(nameof(WordsBuildersMiscProgress));
                            RaisePropertyChanged(nameof(WordsBuildersDirectProgress));
                            RaisePropertyChanged(nameof(WordsBuildersHelpProgress));
                            RaisePropertyChanged(nameof(WordsBuildersTechProgress));
                            RaisePropertyChanged(nameof(WordsBuildersThreatProgress));
                            RaisePropertyChanged(nameof(WordsBuildersTradeProgress));
                        };

                        _builders.Add(viewModel);
                        break;

                    case AlienRaceEnum.Atlas:
                        // Atlas words only affect the overall WordsLearnt, since there is no
                        // separate Atlas word stat.
                        viewModel.PropertyChanged += (sender, e) =>
                        {
                            RaisePropertyChanged(nameof(WordsLearnt));
                            RaisePropertyChanged(nameof(WordsLearntNextRankIn));
                            RaisePropertyChanged(nameof(WordsLearntProgress));
                            RaisePropertyChanged(nameof(IsWordsLearntMax));

                            SetInternationalizationProperties();

                            RaisePropertyChanged(nameof(WordsAtlasMiscProgress));
                        };

                        _atlas.Add(viewModel);
                        break;
                }
            }

            // GetDefaultView returns the shared default view of each list, so the sorting set
            // below applies wherever the same list is bound.
            AtlasWordsViewSource = CollectionViewSource.GetDefaultView(_atlas);
            BuildersWordsViewSource = CollectionViewSource.GetDefaultView(_builders);
            GekWordsViewSource = CollectionViewSource.GetDefaultView(_gek);
            KorvaxWordsViewSource = CollectionViewSource.GetDefaultView(_korvax);
            VykeenWordsViewSource = CollectionViewSource.GetDefaultView(_vykeen);

            // Category comes first so that words stay grouped by category, then sorted by word
            // within each category.
            AtlasWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Category), ListSortDirection.Ascending));
            AtlasWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Word), ListSortDirection.Ascending));
            AtlasWordsViewSource.Refresh();

            BuildersWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Category), ListSortDirection.Ascending));
            BuildersWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Word), ListSortDirection.Ascending));
            BuildersWordsViewSource.Refresh();

            GekWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Category), ListSortDirection.Ascending));
            GekWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Word), ListSortDirection.Ascending));
            GekWordsViewSource.Refresh();

            KorvaxWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Category), ListSortDirection.Ascending));
            KorvaxWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Word), ListSortDirection.Ascending));
            KorvaxWordsViewSource.Refresh();

            VykeenWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Category), ListSortDirection.Ascending));
            VykeenWordsViewSource.SortDescriptions.Add(new SortDescription(nameof(WordGroup.Word), ListSortDirection.Ascending));
            VykeenWordsViewSource.Refresh();

            // Runs last because the word progress strings count the lists filled above. Until this
            // call, every progress property is null.
            SetInternationalizationProperties();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unlocks every word of one race. race is the command parameter and must be one of the
        /// race names below; any other string changes nothing.
        /// </summary>
        private void LearnAll(string race)
        {
            IEnumerable<WordGroup> wordGroups;

            switch (race)
            {
                // Command parameters use race names that differ from the list names: Traders map
                // to the gek list, Explorers to the korvax list and Warriors to the vykeen list.
                case "Traders":
                    wordGroups = _gek;
                    break;

                case "Explorers":
                    wordGroups = _korvax;
                    break;

                case "Warriors":
                    wordGroups = _vykeen;
                    break;

                case "Atlas":
                    wordGroups = _atlas;
                    break;

                case "Builders":
                    wordGroups = _builders;
                    break;

                // An unknown race name yields an empty sequence, so the loop below does nothing.
                default:
                    wordGroups = [];
                    break;
            }

            foreach (var wordGroup in wordGroups)
            {
                wordGroup.Unlocked = true;
            }
        }

        /// <summary>
        /// Sets all properties that display user-visible strings
        /// </summary>
        public override void SetInternationalizationProperties()
        {
            // Each progress string passes 0, the current rank and the top rank index (level count
            // minus one) to the X_OUT_OF_Y translation. Example: a stat with 11 levels at rank 4
            // passes 0, 4 and 10. Every LeveledStats lookup here uses the indexer, so a stat
            // missing from the database throws.
            DistWalkedProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("DIST_WALKED", DistWalked), Global.GetDatabase().LeveledStats["DIST_WALKED"].Levels.Length - 1);
            RaisePropertyChanged(nameof(DistWalkedProgress));

            AliensMetProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("ALIENS_MET", AliensMet), Global.GetDatabase().LeveledStats["ALIENS_MET"].Levels.Length - 1);
            RaisePropertyChanged(nameof(AliensMetProgress));

            WordsLearntProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("WORDS_LEARNT", WordsLearnt), Global.GetDatabase().LeveledStats["WORDS_LEARNT"].Levels.Length - 1);
            RaisePropertyChanged(nameof(WordsLearntProgress));

            MoneyProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("MONEY", Money), Global.GetDatabase().LeveledStats["MONEY"].Levels.Length - 1);
            RaisePropertyChanged(nameof(MoneyProgress));

            EnemiesKilledProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("ENEMIES_KILLED", EnemiesKilled), Global.GetDatabase().LeveledStats["ENEMIES_KILLED"].Levels.Length - 1);
            RaisePropertyChanged(nameof(EnemiesKilledProgress));

            SentinelKillsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("SENTINEL_KILLS", SentinelKills), Global.GetDatabase().LeveledStats["SENTINEL_KILLS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(SentinelKillsProgress));

            LongestLifeExProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("LONGEST_LIFE_EX", LongestLifeEx), Global.GetDatabase().LeveledStats["LONGEST_LIFE_EX"].Levels.Length - 1);
            RaisePropertyChanged(nameof(LongestLifeExProgress));

            DistWarpProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("DIST_WARP", DistWarp), Global.GetDatabase().LeveledStats["DIST_WARP"].Levels.Length - 1);
            RaisePropertyChanged(nameof(DistWarpProgress));

            DiscAllCreatuProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("DISC_ALL_CREATU", DiscAllCreatu), Global.GetDatabase().LeveledStats["DISC_ALL_CREATU"].Levels.Length - 1);
            RaisePropertyChanged(nameof(DiscAllCreatuProgress));

            TraStandingProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("TRA_STANDING", TraStanding), Global.GetDatabase().LeveledStats["TRA_STANDING"].Levels.Length - 1);
            RaisePropertyChanged(nameof(TraStandingProgress));

            TdoneMissionsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("TDONE_MISSIONS", TdoneMissions), Global.GetDatabase().LeveledStats["TDONE_MISSIONS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(TdoneMissionsProgress));

            TwordsLearntProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("TWORDS_LEARNT", TwordsLearnt), Global.GetDatabase().LeveledStats["TWORDS_LEARNT"].Levels.Length - 1);
            RaisePropertyChanged(nameof(TwordsLearntProgress));

            TseenSystemsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("TSEEN_SYSTEMS", TseenSystems), Global.GetDatabase().LeveledStats["TSEEN_SYSTEMS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(TseenSystemsProgress));

            // Stats that only exist from the Waypoint version on get an empty string on older
            // saves. Their Is...Max properties also report true there, so they show as complete.
            SmuggleValueProgress = IsWaypoint ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("SMUGGLE_VALUE", SmuggleValue), Global.GetDatabase().LeveledStats["SMUGGLE_VALUE"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(SmuggleValueProgress));

            WarStandingProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("WAR_STANDING", WarStanding), Global.GetDatabase().LeveledStats["WAR_STANDING"].Levels.Length - 1);
            RaisePropertyChanged(nameof(WarStandingProgress));

            WdoneMissionsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("WDONE_MISSIONS", WdoneMissions), Global.GetDatabase().LeveledStats["WDONE_MISSIONS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(WdoneMissionsProgress));

            WwordsLearntProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("WWORDS_LEARNT", WwordsLearnt), Global.GetDatabase().LeveledStats["WWORDS_LEARNT"].Levels.Length - 1);
            RaisePropertyChanged(nameof(WwordsLearntProgress));

            WseenSystemsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("WSEEN_SYSTEMS", WseenSystems), Global.GetDatabase().LeveledStats["WSEEN_SYSTEMS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(WseenSystemsProgress));

            WalkersKilledProgress = IsWaypoint ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("WALKERS_KILLED", WalkersKilled), Global.GetDatabase().LeveledStats["WALKERS_KILLED"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(WalkersKilledProgress));

            ExpStandingProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("EXP_STANDING", ExpStanding), Global.GetDatabase().LeveledStats["EXP_STANDING"].Levels.Length - 1);
            RaisePropertyChanged(nameof(ExpStandingProgress));

            EdoneMissionsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("EDONE_MISSIONS", EdoneMissions), Global.GetDatabase().LeveledStats["EDONE_MISSIONS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(EdoneMissionsProgress));

            EwordsLearntProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("EWORDS_LEARNT", EwordsLearnt), Global.GetDatabase().LeveledStats["EWORDS_LEARNT"].Levels.Length - 1);
            RaisePropertyChanged(nameof(EwordsLearntProgress));

            EseenSystemsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("ESEEN_SYSTEMS", EseenSystems), Global.GetDatabase().LeveledStats["ESEEN_SYSTEMS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(EseenSystemsProgress));

            NanitesEverProgress = IsWaypoint ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("NANITES_EVER", NanitesEver), Global.GetDatabase().LeveledStats["NANITES_EVER"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(NanitesEverProgress));

            // The same rule applies to stats that only exist from the Echoes version on.
            BuiStandingProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("BUI_STANDING", BuiStanding), Global.GetDatabase().LeveledStats["BUI_STANDING"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(BuiStandingProgress));

            BdoneMissionsProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("BDONE_MISSIONS", BdoneMissions), Global.GetDatabase().LeveledStats["BDONE_MISSIONS"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(BdoneMissionsProgress));

            BwordsLearntProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("BWORDS_LEARNT", BwordsLearnt), Global.GetDatabase().LeveledStats["BWORDS_LEARNT"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(BwordsLearntProgress));

            DroneShardsProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("DRONE_SHARDS", DroneShards), Global.GetDatabase().LeveledStats["DRONE_SHARDS"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(DroneShardsProgress));

            HeadRepairsProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("HEAD_REPAIRS", HeadRepairs), Global.GetDatabase().LeveledStats["HEAD_REPAIRS"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(HeadRepairsProgress));

            TguildStandProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("TGUILD_STAND", TguildStand), Global.GetDatabase().LeveledStats["TGUILD_STAND"].Levels.Length - 1);
            RaisePropertyChanged(nameof(TguildStandProgress));

            TgdoneMissionsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("TGDONE_MISSIONS", TgdoneMissions), Global.GetDatabase().LeveledStats["TGDONE_MISSIONS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(TgdoneMissionsProgress));

            PlantsPlantedProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PLANTS_PLANTED", PlantsPlanted), Global.GetDatabase().LeveledStats["PLANTS_PLANTED"].Levels.Length - 1);
            RaisePropertyChanged(nameof(PlantsPlantedProgress));

            ProcProdsProgress = IsWaypoint ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PROC_PRODS", ProcProds), Global.GetDatabase().LeveledStats["PROC_PRODS"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(ProcProdsProgress));

            WguildStandProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("WGUILD_STAND", WguildStand), Global.GetDatabase().LeveledStats["WGUILD_STAND"].Levels.Length - 1);
            RaisePropertyChanged(nameof(WguildStandProgress));

            WgdoneMissionsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("WGDONE_MISSIONS", WgdoneMissions), Global.GetDatabase().LeveledStats["WGDONE_MISSIONS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(WgdoneMissionsProgress));

            PiratesKilledProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PIRATES_KILLED", PiratesKilled), Global.GetDatabase().LeveledStats["PIRATES_KILLED"].Levels.Length - 1);
            RaisePropertyChanged(nameof(PiratesKilledProgress));

            FiendsKilledProgress = IsWaypoint ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("FIENDS_KILLED", FiendsKilled), Global.GetDatabase().LeveledStats["FIENDS_KILLED"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(FiendsKilledProgress));

            EguildStandProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("EGUILD_STAND", EguildStand), Global.GetDatabase().LeveledStats["EGUILD_STAND"].Levels.Length - 1);
            RaisePropertyChanged(nameof(EguildStandProgress));

            EgdoneMissionsProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("EGDONE_MISSIONS", EgdoneMissions), Global.GetDatabase().LeveledStats["EGDONE_MISSIONS"].Levels.Length - 1);
            RaisePropertyChanged(nameof(EgdoneMissionsProgress));

            RareScannedProgress = StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("RARE_SCANNED", RareScanned), Global.GetDatabase().LeveledStats["RARE_SCANNED"].Levels.Length - 1);
            RaisePropertyChanged(nameof(RareScannedProgress));

            DiscFloraProgress = IsWaypoint ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("DISC_FLORA", DiscFlora), Global.GetDatabase().LeveledStats["DISC_FLORA"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(DiscFloraProgress));

            PirateStandProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PIRATE_STAND", PirateStand), Global.GetDatabase().LeveledStats["PIRATE_STAND"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(PirateStandProgress));

            PirateMissionsProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PIRATE_MISSIONS", PirateMissions), Global.GetDatabase().LeveledStats["PIRATE_MISSIONS"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(PirateMissionsProgress));

            BountiesProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("BOUNTIES", Bounties), Global.GetDatabase().LeveledStats["BOUNTIES"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(BountiesProgress));

            TradersKilledProgress = IsEchoes ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("TRADERS_KILLED", TradersKilled), Global.GetDatabase().LeveledStats["TRADERS_KILLED"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(TradersKilledProgress));

            PbBossWinsProgress = IsXenoArena ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PB_BOSS_WINS", PbBossWins), Global.GetDatabase().LeveledStats["PB_BOSS_WINS"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(PbBossWinsProgress));

            PbPetsMaxedProgress = IsXenoArena ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PB_PETS_MAXED", PbPetsMaxed), Global.GetDatabase().LeveledStats["PB_PETS_MAXED"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(PbPetsMaxedProgress));

            PbWinsProgress = IsXenoArena ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PB_WINS", PbWins), Global.GetDatabase().LeveledStats["PB_WINS"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(PbWinsProgress));

            EggsHatchedProgress = IsXenoArena ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("EGGS_HATCHED", EggsHatched), Global.GetDatabase().LeveledStats["EGGS_HATCHED"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(EggsHatchedProgress));

            PbDNexusProgress = IsXenoArena ? StaticI18N.GetTranslation(I18N_PROGRESS, 0, GetRank("PB_D_NEXUS", PbDNexus), Global.GetDatabase().LeveledStats["PB_D_NEXUS"].Levels.Length - 1) : "";
            RaisePropertyChanged(nameof(PbDNexusProgress));

            // The word grid strings are assigned here without change notifications. The per-race
            // handlers in the constructor raise them after calling this method.
            WordsBuildersAnyProgress = GetWordsProgressInternationalization(_builders, "LORE");
            WordsBuildersMiscProgress = GetWordsProgressInternationalization(_builders, "MISC");
            WordsBuildersDirectProgress = GetWordsProgressInternationalization(_builders, "DIRECTIONS");
            WordsBuildersHelpProgress = GetWordsProgressInternationalization(_builders, "HELP");
            WordsBuildersTechProgress = GetWordsProgressInternationalization(_builders, "TECH");
            WordsBuildersThreatProgress = GetWordsProgressInternationalization(_builders, "THREAT");
            WordsBuildersTradeProgress = GetWordsProgressInternationalization(_builders, "TRADE");

            WordsTradersAnyProgress = GetWordsProgressInternationalization(_gek, "LORE");
            WordsTradersMiscProgress = GetWordsProgressInternationalization(_gek, "MISC");
            WordsTradersDirectProgress = GetWordsProgressInternationalization(_gek, "DIRECTIONS");
            WordsTradersHelpProgress = GetWordsProgressInternationalization(_gek, "HELP");
            WordsTradersTechProgress = GetWordsProgressInternationalization(_gek, "TECH");
            WordsTradersThreatProgress = GetWordsProgressInternationalization(_gek, "THREAT");
            WordsTradersTradeProgress = GetWordsProgressInternationalization(_gek, "TRADE");

            WordsExplorersAnyProgress = GetWordsProgressInternationalization(_korvax, "LORE");
            WordsExplorersMiscProgress = GetWordsProgressInternationalization(_korvax, "MISC");
            WordsExplorersDirectProgress = GetWordsProgressInternationalization(_korvax, "DIRECTIONS");
            WordsExplorersHelpProgress = GetWordsProgressInternationalization(_korvax, "HELP");
            WordsExplorersTechProgress = GetWordsProgressInternationalization(_korvax, "TECH");
            WordsExplorersThreatProgress = GetWordsProgressInternationalization(_korvax, "THREAT");
            WordsExplorersTradeProgress = GetWordsProgressInternationalization(_korvax, "TRADE");

            WordsWarriorsAnyProgress = GetWordsProgressInternationalization(_vykeen, "LORE");
            WordsWarriorsMiscProgress = GetWordsProgressInternationalization(_vykeen, "MISC");
            WordsWarriorsDirectProgress = GetWordsProgressInternationalization(_vykeen, "DIRECTIONS");
            WordsWarriorsHelpProgress = GetWordsProgressInternationalization(_vykeen, "HELP");
            WordsWarriorsTechProgress = GetWordsProgressInternationalization(_vykeen, "TECH");
            WordsWarriorsThreatProgress = GetWordsProgressInternationalization(_vykeen, "THREAT");
            WordsWarriorsTradeProgress = GetWordsProgressInternationalization(_vykeen, "TRADE");

            // Atlas words are counted only in the MISC category.
            WordsAtlasMiscProgress = GetWordsProgressInternationalization(_atlas, "MISC");
        }

        /// <summary>
        /// Converts a saved LONGEST_LIFE_EX amount to display units by dividing by the extreme
        /// survival factor and rounding to one decimal. Example: with a factor of 4, a saved 250
        /// becomes 62.5.
        /// </summary>
        private static double ReformatHazardTimeAlive(double value)
        {
            return Math.Round(value / Global.GetDatabase().Globals.Universe.ExtremeSurvivalFactor, 1);
        }

        /// <summary>
        /// Safely gets a stat's value
        /// </summary>
        /// <param name="id">The stat to get</param>
        /// <returns>The stat's current value, or 0 if it doesn't exist</returns>
        private double GetValue(string id)
        {
            // A stat unknown to the database reads as 0, so every stat getter returns a number
            // instead of throwing. This lookup uses Global.SaveContainerWrapper.Database, while
            // GetRank, GetNextRankIn and SetValue use Global.GetDatabase().
            if (!Global.SaveContainerWrapper.Database.LeveledStats.TryGetValue(id, out var leveledStat))
                return 0;

            // Selects the Value object of the stat with this Id inside the stat group whose
            // GroupId is '^GLOBAL_STATS', under the path prefix from Global.SaveContainerContext.
            // The Id is inserted into the JSONPath filter exactly as stored in the database.
            var jToken = JObject.SelectToken(Global.SaveContainerContext +
                                            ".PlayerStateData.Stats[?(@.GroupId=='^GLOBAL_STATS')].Stats[?(@.Id=='" +
                                            leveledStat.Id + "')].Value");

            // A missing stat entry, or a Value with no child properties, reads as 0 instead of
            // throwing.
            if (jToken == null || !jToken.HasValues)
                return 0;

            // Get floats if saved as floats
            double value = jToken[leveledStat.IsFloat ? "FloatValue" : "IntValue"].Value<double>();

            // LONGEST_LIFE_EX is saved multiplied by the extreme survival factor. It is divided
            // back here for display, and GetRank and GetNextRankIn multiply it again before
            // comparing it with thresholds.
            if (id == "LONGEST_LIFE_EX")
                return ReformatHazardTimeAlive(value);

            return value;
        }

        /// <summary>
        /// Gets the rank the current stat is at, whilst taking the difficulty
        /// into account
        /// </summary>
        /// <param name="id">The stat name to get the rank for</param>
        /// <param name="value">The stat's current value</param>
        /// <returns>The rank that value is associated with
        /// (or 0 if it can't be found)</returns>
        private static int GetRank(string id, double value)
        {
            // Longest life is stored scaled by the extreme survival factor
            if (id == "LONGEST_LIFE_EX")
                value *= Global.GetDatabase().Globals.Universe.ExtremeSurvivalFactor;

            // An unknown stat id reports rank 0 rather than throwing.
            if(!Global.GetDatabase().LeveledStats.TryGetValue(id,
                   out LeveledStat? leveledStat))
            {
                return 0;
            }

            // Index pairs each level with its position before reversing, so the returned i is
            // still the rank counted from the lowest level. The levels are taken to be in
            // ascending threshold order, and the search relies on that.
            var reverse = leveledStat.Levels.Index().Reverse();

            // Must match the hardMode check in GetNextRankIn.
            bool hardMode = !Global.SaveContainer.IsVersion400Waypoint
                            && Global.SaveContainer.Difficulty >= libNOM.io.Enums.DifficultyPresetTypeEnum.HARDCORE;

            // The first threshold met from the top is the highest rank reached. Example: with
            // thresholds 0, 10 and 50, a value of 30 skips 50 and stops at 10, returning rank 1. A
            // value of 50 or more returns 2.
            foreach (var (i, leveledStatLevel)in reverse)
            {
                if (value >= leveledStatLevel.Value[hardMode ? "HardMode" : "NormalMode"])
                    return i;
            }

            // Only reached when value is below even the lowest threshold.
            return 0;
        }

        /// <summary>
        /// Gets the next rank/level a saved stat needs to be at
        /// </summary>
        /// <param name="id">The stat to get the next rank for</param>
        /// <param name="value">The value to calculate with</param>
        /// <returns>The absolute difference of value and target rank,
        /// or -1 if value is already at the highest rank.</returns>
        private static double GetNextRankIn(string id, double value)
        {
            // Longest life is stored scaled by the extreme survival factor
            if (id == "LONGEST_LIFE_EX")
                value *= Global.GetDatabase().Globals.Universe.ExtremeSurvivalFactor;

            if (!Global.GetDatabase().LeveledStats.TryGetValue(id,
                    out LeveledStat? leveledStat))
            {
                // An unknown stat yields 0 here, not -1, so its Is...Max property reads false.
                return 0;
            }

            var reversed = Enumerable.Reverse(leveledStat.Levels).ToArray();

            // Hard Mode thresholds apply only to saves older than Waypoint with Hard difficulty or
            // above. Waypoint saves always use NormalMode. This check must stay identical to the
            // one in GetRank, or the shown rank and the distance to the next rank disagree.
            bool hardMode = !Global.SaveContainer.IsVersion400Waypoint
                            && Global.SaveContainer.Difficulty >= libNOM.io.Enums.DifficultyPresetTypeEnum.HARDCORE;

            // Levels are read highest first, so reversed[0] is the top threshold. Reaching it
            // means no rank is left, and -1 is returned. Levels must hold at least one entry,
            // because the first element is read without a check.
            if (value >= reversed[0].Value[hardMode ? "HardMode" : "NormalMode"])
                return -1; // We know this is the highest rank

            // Walks down from the second-highest threshold. The first threshold that value meets
            // is the current rank, and the one just above it, reversed[i - 1], is the next target.
            // Example: with thresholds 0, 10 and 50 and a value of 30, reversed is 50, 10, 0. At i
            // = 1 the threshold 10 is met, so 50 - 30 = 20 is returned.
            for (int i = 1; i < reversed.Length; i++)
            {
                var threshold = reversed[i].Value[hardMode ? "HardMode" : "NormalMode"];

                if (value >= threshold)
                {
                    double nextThreshold = reversed[i - 1].Value[hardMode ? "HardMode" : "NormalMode"];
                    var output = nextThreshold - value;

                    // The gap was computed in saved, scaled units, so it is divided back by the
                    // survival factor and rounded. This puts it in the same units that
                    // LongestLifeEx shows.
                    if (id == "LONGEST_LIFE_EX")
                        return ReformatHazardTimeAlive(output);

                    return output;
                }
            }

            // Reached only when value is below every threshold, including the lowest, which is then
            // the next target.
            double lowest = reversed[^1].Value[hardMode ? "HardMode" : "NormalMode"] - value;

            return id == "LONGEST_LIFE_EX" ? ReformatHazardTimeAlive(lowest) : lowest;
        }

        /// <summary>
        /// Safely sets a stat's value
        /// </summary>
        /// <param name="id">The stat to set</param>
        /// <param name="value">The value to set</param>
        private void SetValue(string id, double value)
        {
            // Unlike GetValue, an id unknown to the database throws from the dictionary indexer
            // instead of being skipped.
            var leveledStat = Global.GetDatabase().LeveledStats[id];

            // Uses the same JSONPath as GetValue. The stat entry must already exist in the save,
            // because jToken is indexed without a null check.
            var jToken = JObject.SelectToken(Global.SaveContainerContext +
                                         ".PlayerStateData.Stats[?(@.GroupId=='^GLOBAL_STATS')].Stats[?(@.Id=='" +
                                         leveledStat.Id + "')].Value");

            // Float stats keep the double as given. Every other stat is cast to long, which drops
            // any fraction.
            if (leveledStat.IsFloat)
                jToken["FloatValue"] = value;

            else
                jToken["IntValue"] = (long)value;
        }

        /// <summary>
        /// Keeps ENEMIES_KILLED equal to pirates + police + traders killed and writes it back to
        /// the save. Example: 3 pirates, 2 police and 5 traders give 10. Only the setters of those
        /// three parts call this, so the total is not recomputed when a save is merely opened.
        /// </summary>
        private void SetEnemiesKilled()
        {
            EnemiesKilled = PiratesKilled + PoliceKilled + TradersKilled;
            RaisePropertyChanged(nameof(EnemiesKilled));
            SetInternationalizationProperties();
        }

        /// <summary>
        /// Keeps SENTINEL_KILLS equal to drones + quads + walkers killed and writes it back to the
        /// save. Example: 4 drones, 1 quad and 2 walkers give 7. Only the setters of those three
        /// parts call this.
        /// </summary>
        private void SetSentinelKills()
        {
            SentinelKills = DronesKilled + QuadsKilled + WalkersKilled;
            RaisePropertyChanged(nameof(SentinelKills));
            SetInternationalizationProperties();
        }

        /// <summary>
        /// Builds a grid header made of the translated label followed by a count such as "(3 /
        /// 12)": the words of the given category that are unlocked, out of all words of that
        /// category in the list. An empty list or an unmatched category gives "(0 / 0)".
        /// </summary>
        private static string GetWordsProgressInternationalization(IEnumerable<WordGroup> wordGroups,
            string category)
        {
            // Category names map directly onto the translation key, except LORE and DIRECTIONS,
            // which use the ANY and DIRECT keys. This is why the ...AnyProgress properties count
            // LORE words.
            string I18N_WORD_GET_GENERIC = category switch
            {
                "LORE" => "ALL_NPC_OPT_WORD_GET_ANY",
                "DIRECTIONS" => "ALL_NPC_OPT_WORD_GET_DIRECT",
                _ => "ALL_NPC_OPT_WORD_GET_" + category
            };

            int all = 0, allUnlocked = 0;

            foreach (var wordGroup in wordGroups)
            {
                // Matches on CategoryRaw by exact, case-sensitive string comparison.
                if(wordGroup.CategoryRaw == category)
                {
                    all++;

                    if (wordGroup.Unlocked)
                        allUnlocked++;
                }
            }

            return $"{StaticI18N.GetTranslation(I18N_WORD_GET_GENERIC)} ({allUnlocked} / {all})";
        }

        #endregion
    }
}
