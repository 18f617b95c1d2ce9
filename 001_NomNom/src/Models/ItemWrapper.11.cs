using System.Collections.Generic;
using libNOM.io;

namespace NomNom.Models
{
    public partial class ItemWrapper : ModelsBase
    {
        public Dictionary<string, long> GetRequirementsBaseIngredients()
        {
            var ret = new Dictionary<string, long>();

            foreach (var req in Data.Requirements)
            {
                var reqItem = Global.GetItem(req.Id);

                if (reqItem.HasRequirements)
                {
                    foreach (var nestedIngredient in reqItem.GetRequirementsBaseIngredients())
                    {
                        if (ret.ContainsKey(nestedIngredient.Key))
                        {
                            ret[nestedIngredient.Key] += req.Amount * nestedIngredient.Value;
                        }
                        else
                        {
                            ret.Add(nestedIngredient.Key, req.Amount * nestedIngredient.Value);
                        }
                    }

                    continue;
                }

                if (ret.ContainsKey(req.Id))
                {
                    ret[req.Id] += req.Amount;
                }
                else
                {
                    ret.Add(req.Id, req.Amount);
                }
            }

            return ret;
        }
    }
}
