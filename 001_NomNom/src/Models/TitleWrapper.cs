/*
 * Presents one database title with a localized name and description, and reads or toggles whether
 * the title is listed in the account data's UserSettingsData.UnlockedTitles array. The description
 * text depends on the unlocked state. For that reason the setter changes the array first, then
 * recomputes the texts, reports the change to OnSetAccountProperty and raises notification.
 */
using Newtonsoft.Json.Linq;

namespace NomNom.Models
{
    public class TitleWrapper : ModelsBase
    {
        private readonly Database.Title _data;
        private          string         _description;
        private          string         _name;

        public TitleWrapper(Database.Title title)
        {
            _data = title;
            Id    = title.Id;

            SetInternationalizationProperties();
        }

        public string Id { get; }

        public bool IsTitleUnlocked {
            get {
                // False when no account container is loaded or it is not compatible; otherwise a
                // JSONPath filter looks for an array element equal to Id.
                return (Global.AccountContainer?.IsCompatible ?? false) && Global.AccountContainer?.GetJsonObject().SelectToken("UserSettingsData.UnlockedTitles[?(@=='" + Id + "')]") != null;
            }

            set {
                var jobject = Global.AccountContainer.GetJsonObject();
                if (value)
                {
                    // Nothing is added if the array is absent, and an Id already present is not
                    // added twice.
                    if (jobject.SelectToken("UserSettingsData.UnlockedTitles") is JArray unlockedTitles)
                    {
                        if (!unlockedTitles.Any(j => j.Value<string>() == Id))
                            unlockedTitles.Add(Id);
                    }
                }
                else
                {
                    // When no element matches, the null-conditional call makes this a no-op.
                    jobject.SelectToken("UserSettingsData.UnlockedTitles[?(@=='" + Id + "')]")?.Remove();
                }

                SetInternationalizationProperties();
                OnSetAccountProperty(value);
                RaisePropertyChanged(nameof(IsTitleUnlocked));
            }
        }

        public string Description {
            get => _description;
            private set => SetProperty(ref _description, value);
        }

        public string Name {
            get => _name;
            private set => SetProperty(ref _name, value);
        }

        public override string ToString()
        {
            return "TitleWrapper " + Id;
        }

        public override void SetInternationalizationProperties()
        {
            // The translation key switches between the already-unlocked and the unlock-instruction
            // text.
            var key = IsTitleUnlocked ? _data.AlreadyUnlockedDescription : _data.UnlockDescription;
            // %NUM% is replaced by the stat value with group separators in Settings.Culture, e.g.
            // 12000 becomes "12,000" under an English culture.
            Description = StaticI18N.GetTranslation(key)
                                    .Replace("%NUM%", _data.UnlockedByStatValue.ToString("N0", Settings.Culture));

            // Without a platform the placeholder is replaced by itself, so %NAME% stays in the
            // text.
            var usn = Global.Platform?.PlatformUserIdentification.USN ?? "%NAME%";
            Name = StaticI18N.GetTranslation(_data.Name)
                                .Replace("%NAME%", usn);
        }
    }
}
