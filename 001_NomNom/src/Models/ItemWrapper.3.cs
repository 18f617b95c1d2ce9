using NomNom.Common;
using NomNom.Extensions;
using NomNom.Extensions.LibNOM;
using NomNom.Localisation;
using NomNom.Services;
using libNOM.map;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Prism.Commands;

namespace NomNom.Models;

public partial class ItemWrapper
	: ModelsBase
{
	public bool IsLearnable => IsProduct && Data.IsCraftable && !Data.IsProcedural || IsSpecial || (IsTechnology && (!IsProcedural && !Category.Equals(MAINTENANCE, StringComparison.OrdinalIgnoreCase) || IsPortalGlyph));

	public bool IsPortalGlyph => IsTechnology && Data?.IsPortalGlyph == true;

	public bool IsProduct { get; }

	public bool IsPurchaseableSpecial => IsProduct && Data?.IsSpecial == true;

	public bool IsSeenBaseBuildingObject
	{
		get
		{
			JObject saveData = Global.SaveContainer.GetJsonObject();
			return saveData != null && IsFamiliar && saveData.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.SeenBaseBuildingObjects[?(@=='" + Id + "')]").Any();
		}

		set
		{
			if (!IsFamiliar)
				return;

			JObject saveData = Global.SaveContainer.GetJsonObject();

			if (value is true)
			{
				if (saveData.SelectToken(Global.SaveContainerContext + ".PlayerStateData.SeenBaseBuildingObjects") is JArray list && !list.Any((JToken j) => j.Value<string>() == Id))
					list.Add(Id);
			}
			else
			{
				foreach (JToken jtoken in saveData.SelectTokens(Global.SaveContainerContext + ".PlayerStateData.SeenBaseBuildingObjects[?(@=='" + Id + "')]").ToArray())
					jtoken.Remove();
			}

			RaisePropertyChanged(nameof(IsSeenBaseBuildingObject));
		}
	}

	public bool IsSpecial => IsProduct && Data.TradeCategory == "SpecialShop";

	public bool IsSubstance { get; }

	public bool IsTechnology { get; }
}
