/*
 * Maps one JSON slot entry: an item's game id and its quantity.
 */
using Newtonsoft.Json;

namespace NomNom.Assistant;

public class Slot
{
    [JsonProperty("gameId")]
    public string GameId
    {
        get; set;
    }

    [JsonProperty("quantity")]
    public long Quantity
    {
        get; set;
    }
}
