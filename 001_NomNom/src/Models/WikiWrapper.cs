/*
 * Wraps one wiki topic from the database for display, giving its icon, its translated category and
 * name, and two flags backed by the loaded account JSON. The flags are found by matching Id
 * against elements of the UserSettingsData.SeenWikiTopics and UnlockedWikiTopics arrays through
 * JSONPath filters, so their values live in the account document, not in this object. Translations
 * are taken at construction and refreshed whenever SetInternationalizationProperties runs again.
 */
using CMN = libNOM.collect.Common;
using JSON = Newtonsoft.Json;

using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using NomNom.Models.Database;


namespace NomNom.Models
{
    public class WikiWrapper : ModelsBase
    {
        private readonly Wiki _data;
        /// <summary>
        /// Looked up again from the topic's icon key on every get; nothing is cached here.
        /// </summary>
        public BitmapSource Icon { get { return Global.GetResourceImage(_data.Icon); } }
        public string Id { get; }
        public bool IsTopicSeen
        {
            // The null-conditional makes this false when no account is loaded; otherwise it is
            // true only if some array element equals Id.
            get => Global.AccountContainer?.GetJsonObject().SelectToken($"UserSettingsData.SeenWikiTopics[?(@=='{Id}')]") is not null;
            set
            {
                // Unlike the getter, the setter needs a loaded account, because the container is
                // used without a null check.
                JObject account = Global.AccountContainer.GetJsonObject();

                if (value)
                {
                    // Appends only when the array exists and lacks Id, so repeated sets leave a
                    // single copy and the removal filter matches one token; if the array is
                    // missing, nothing is recorded.
                    if (account.SelectToken($"UserSettingsData.SeenWikiTopics") is JArray array && !array.Any(j => j.Value<string>() == Id))
                        array.Add(Id);
                }
                else
                {
                    account.SelectToken($"UserSettingsData.SeenWikiTopics[?(@=='{Id}')]")?.Remove();
                }

                // Called only after the JSON has changed, so the account hook and the change
                // notification both see the new state.
                OnSetAccountProperty(value);
                RaisePropertyChanged();
            }
        }
        public bool IsTopicUnlocked
        {
            get => Global.AccountContainer?.GetJsonObject().SelectToken($"UserSettingsData.UnlockedWikiTopics[?(@=='{Id}')]") is not null;
            set
            {
                JObject account = Global.AccountContainer.GetJsonObject();

                if (value)
                {
                    if (account.SelectToken($"UserSettingsData.UnlockedWikiTopics") is JArray array && !array.Any(j => j.Value<string>() == Id))
                        array.Add(Id);
                }
                else
                {
                    account.SelectToken($"UserSettingsData.UnlockedWikiTopics[?(@=='{Id}')]")?.Remove();
                }

                OnSetAccountProperty(value);
                RaisePropertyChanged();
            }
        }
        private string _category;
        public string Category { get => _category; private set => SetProperty(ref _category, value); }
        private string _name;
        public string Name { get => _name; private set => SetProperty(ref _name, value); }



        public WikiWrapper(Wiki topic)
        {
            // _data is assigned first because SetInternationalizationProperties reads its Category
            // and Name keys.
            _data = topic;
            Id = topic.Id;
            SetInternationalizationProperties();
        }
        public override string ToString()
        {
            return "WikiWrapper " + Id;
        }

        public override void SetInternationalizationProperties()
        {
            Category = StaticI18N.GetTranslation(_data.Category);
            Name = StaticI18N.GetTranslation(_data.Name);
        }
    }
}
