using NomNom.Enums;
using NomNom.Models.Database;

namespace NomNom.Models;

public partial class ItemWrapper : ModelsBase
{
    public ItemWrapper(string id)
    {
        Id = id;
        SetInternationalizationProperties();
    }

    public ItemWrapper(Product product)
    {
        Data = product;
        Id = GetId();
        IsFamiliar = true;
        IsProduct = true;
        InventoryType = InventoryTypeEnum.Product;
        SetInternationalizationProperties();
    }

    public ItemWrapper(Substance substance)
    {
        Data = substance;
        Id = GetId();
        IsFamiliar = true;
        IsSubstance = true;
        InventoryType = InventoryTypeEnum.Substance;
        SetInternationalizationProperties();
    }

    public ItemWrapper(Technology technology)
    {
        Data = technology;
        Id = GetId();
        InventoryOwner = Data.Category;
        IsFamiliar = true;
        IsTechnology = true;
        InventoryType = InventoryTypeEnum.Technology;
        SetInternationalizationProperties();
    }

    public dynamic? Data { get; }

    public string Id { get; }

    public bool IsFamiliar { get; }

    public bool IsProduct { get; }

    public bool IsPurchaseableSpecial { get; }

    public bool IsSubstance { get; }

    public bool IsTechnology { get; }

    public InventoryTypeEnum? InventoryType { get; }

    public TechnologyCategoryEnum InventoryOwner { get; protected set; } =
        TechnologyCategoryEnum.None;


    private int GetCommunityMissionResearchProgress()
    {
        if (!IsPurchaseableSpecial ||
            !Global.GetCommunityMission().Any())
        {
            return 0;
        }

        var communityMission = Global.GetCommunityMission();

        if (communityMission["missionId"] == Data.PurchaseableSpecialData.Mission)
        {
            if (communityMission["currentTier"] == Data.PurchaseableSpecialData.Tier)
            {
                return communityMission["percentage"];
            }

            return communityMission["currentTier"] > Data.PurchaseableSpecialData.Tier
                ? 100
                : 0;
        }

        return communityMission["missionId"] > Data.PurchaseableSpecialData.Mission
            ? 100
            : 0;
    }

    private string GetId()
    {
        return Data?.Id.Split('#')[0] ?? "^";
    }

    public override string ToString()
    {
        return $"{nameof(ItemWrapper)} {Data?.GetType().Name} {Id}";
    }
}
