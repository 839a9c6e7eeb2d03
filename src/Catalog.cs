/*
 * Pairs a catalog name with its list of PlayFab catalog items.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;

public class Catalog
{
    public string Name;
    public List<CatalogItem> CatalogItems;
}
