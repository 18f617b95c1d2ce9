using System;
using Newtonsoft.Json;
using NomNom.Enums;

namespace NomNom.Models.Database
{
    /// <summary>
    /// Writes an enum as its member name and reads it from the name (any case) or from the
    /// number. Anything that is not a member throws, so a typo in the data fails at load time
    /// instead of becoming 0. Newtonsoft does not use converters for dictionary keys; it parses
    /// enum keys by name itself.
    /// </summary>
    public abstract class EnumNameConverter<TEnum> : JsonConverter where TEnum : struct, Enum
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TEnum) || objectType == typeof(TEnum?);
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null when objectType == typeof(TEnum?):
                    return null;

                case JsonToken.String:
                    var text = (string)reader.Value!;
                    if (Enum.TryParse(text, true, out TEnum parsed) && Enum.IsDefined(parsed))
                    {
                        return parsed;
                    }
                    break;

                case JsonToken.Integer:
                    var number = (TEnum)Enum.ToObject(typeof(TEnum), Convert.ToInt64(reader.Value));
                    if (Enum.IsDefined(number))
                    {
                        return number;
                    }
                    break;
            }

            throw new JsonSerializationException($"'{reader.Value}' is not a {typeof(TEnum).Name} (path {reader.Path}).");
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            if (value is null)
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteValue(((TEnum)value).ToString());
            }
        }
    }

    public class AlienRaceEnumConverter : EnumNameConverter<AlienRaceEnum> { }

    public class FrigateStatTypeEnumConverter : EnumNameConverter<FrigateStatTypeEnum> { }

    public class FrigateTraitStrengthEnumConverter : EnumNameConverter<FrigateTraitStrengthEnum> { }

    public class SettlementStatStrengthEnumConverter : EnumNameConverter<SettlementStatStrengthEnum> { }

    public class SettlementStatTypeEnumConverter : EnumNameConverter<SettlementStatTypeEnum> { }

    public class StatsTypeEnumConverter : EnumNameConverter<StatsTypeEnum> { }

    public class TechnologyCategoryEnumConverter : EnumNameConverter<TechnologyCategoryEnum> { }

    public class TechnologyRarityEnumConverter : EnumNameConverter<TechnologyRarityEnum> { }

    public class WikiCategoryEnumConverter : EnumNameConverter<WikiCategoryEnum> { }
}
