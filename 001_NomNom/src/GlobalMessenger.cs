/*
 * Prism events; MainPropertyChanged and SettingsChanged carry a property name, the others nothing.
 */
using Prism.Events;

namespace NomNom
{
    public class MainPropertyChangedEvent : PubSubEvent<string?>;

    public class SavePathChangedEvent : PubSubEvent;

    public class SavedEvent : PubSubEvent;

    public class SettingsChangedEvent : PubSubEvent<string?>;
}
