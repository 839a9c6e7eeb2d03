/*
 * Turns the Worlds catalog into level records. Each key-value pair in an item's CustomData JSON
 * becomes one BaseLevelDTO, built from the key, the item's id and the value as text, and the full
 * list then configures CLevels.
 */
using Midelio;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System.Collections.Generic;

public class Loader_Levels : ILoadable
{
    public override void StartLoading()
    {
        Catalog catalog = PFGameData.GetCatalog("Worlds");

        var list = new List<BaseLevelDTO>();

        for (int i = 0; i< catalog.CatalogItems.Count; i++)
        {
            var tempDict = JsonWrapper.DeserializeObject<Dictionary<string, object>>(catalog.CatalogItems[i].CustomData);

            foreach (var item in tempDict)
            {
                BaseLevelDTO model = new BaseLevelDTO(item.Key, catalog.CatalogItems[i].ItemId, item.Value.ToString());

                list.Add(model);
            }
        }
        Singleton<CLevels>.Instance.ConfigCLevels(list);

        FinishedLoading();
    }
}
