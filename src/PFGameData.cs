/*
 * Loads PlayFab title data and catalogs into static caches and reports progress through static
 * Action events. When PFHelpers.AreWeOnline is true, data comes from PlayFab and, if
 * PFConfig.UseOffline is set, is also written to local files; otherwise the local copies are read
 * back. Online requests finish asynchronously, so catalog completion is tracked by a counter that
 * LoadAllCatalogs resets and each loaded catalog increments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class PFGameData : Loggable
{
    /// <summary>
    /// Number of catalogs loaded since the last LoadAllCatalogs call, compared against
    /// PFConfig.Catalogs.Count.
    /// </summary>
    private static int _catalogsLoaded;

    private static List<Catalog> Catalogs = new List<Catalog>();

    public static Action OnForceUpdate;
    public static Action OnTitleDataLoaded;
    public static Action<string> OnCatalogLoaded;
    public static Action OnAllCatalogsLoaded;

    /// <summary>
    /// Null until the first title data load completes.
    /// </summary>
    private static Dictionary<string, string> _titleData;

    public static void LoadTitleData()
    {
        if (PFHelpers.AreWeOnline)
        {
            var request = new GetTitleDataRequest();
            // On success the data is cached, saved for offline use when enabled, and then the
            // version gate picks which event to raise; on error only the no-connection screen is
            // shown and no event fires.
            PlayFabClientAPI.GetTitleData(request,
                result =>
                {
                    Log(ELogType.Info, "GetTitleData", "TitleData loaded from Playfab");

                    _titleData = result.Data;
                    SaveOfflineTitleData();

                    var version = GetFromTitleData("version");
                    // A missing version key skips the check; an installed build older than the
                    // server's raises OnForceUpdate instead of OnTitleDataLoaded.
                    if (string.IsNullOrEmpty(version) || IsValidVersion(version))
                    {
                        if (OnTitleDataLoaded != null) OnTitleDataLoaded();
                    }
                    else
                    {
                        if(OnForceUpdate != null) OnForceUpdate();
                    }
                },
                error =>
                {
                    Midelio.Singleton<CNoConnection>.Instance.Show();

                    Log(ELogType.Error, "GetTitleData", "Error: " + error.ErrorMessage);                
                });
        }
        else if (PFConfig.UseOffline)
        {
            GetOfflineTitleData();
        }
    }

    /// <summary>
    /// Compares dotted numeric versions part by part from the left and stops at the first
    /// difference; missing installed parts count as 0. For example, server 1.3 vs installed 1.2.5
    /// is invalid (3 &gt; 2), server 1.2.0 vs installed 1.10 is valid (2 &lt; 10), and equal
    /// versions stay valid.
    /// </summary>
    private static bool IsValidVersion(string version)
    {
        bool isValid = true;

        var latestServer = version.Split('.');
        var installed = Application.version.Split('.');

        for (var i = 0; i < latestServer.Length; i++)
        {
            var serverPart = int.Parse(latestServer[i]);
            var installedPart = i < installed.Length ? int.Parse(installed[i]) : 0;

            if (serverPart > installedPart)
            {
                isValid = false;
                break;
            }

            if (serverPart < installedPart)
                break;
        }

        return isValid;
    }

    public static Dictionary<string, string> GetTitleData()
    {
        return _titleData;
    }

    /// <summary>
    /// Absent keys give an empty string rather than null.
    /// </summary>
    public static string GetFromTitleData(string key)
    {
        if (_titleData.ContainsKey(key))
        {
            return _titleData[key];
        }

        return string.Empty;
    }

    public static string GetServerVersion()
    {
        return Application.version;
    }

    /// <summary>
    /// Starts one load per name in PFConfig.Catalogs; online loads complete later, offline ones
    /// before the loop moves on.
    /// </summary>
    public static void LoadAllCatalogs()
    {
        _catalogsLoaded = 0;
        foreach (var catalog in PFConfig.Catalogs)
        {
            LoadCatalog(catalog);
        }
    }

    public static Catalog GetCatalog(string catalogName)
    {
        // The first catalog with that name wins; if none matches, null is logged and returned.
        Catalog catalog = Catalogs.Where(cat => cat.Name == catalogName).FirstOrDefault();
        if(catalog == null)
            Log(ELogType.Error, "GetCatalog", string.Format("Catalog {0} was not found. Maybe you forgot to load it first? use LoadCatalog", catalogName));

        return catalog;
    }

    public static CatalogItem GetItemFromCatalog(string catalogName, string itemId)
    {
        var items = GetCatalog(catalogName).CatalogItems.Where(i => i.ItemId == itemId);
        return items.FirstOrDefault();
    }

    private static void SaveOfflineTitleData()
    {
        if (PFConfig.UseOffline)
        {
            var path = "titleData";
            var objToSave = new LocalTitleData();
            objToSave.TitleData = JsonConvert.SerializeObject(_titleData);

            PFHelpers.SaveForOffline(path, objToSave);
        }
    }

    private static void GetOfflineTitleData()
    {
        if (PFConfig.UseOffline)
        {
            Log(ELogType.Info, "LoadTitleData", "TitleData Loaded from local");
            // Reads the JSON saved by SaveOfflineTitleData under the same name, and skips the
            // version gate that the online path applies.
            _titleData = JsonConvert.DeserializeObject<Dictionary<string, string>>(PFHelpers.GetFile<LocalTitleData>("titleData").TitleData);

            if (OnTitleDataLoaded != null) OnTitleDataLoaded();
        }
    }

    private static void SaveOfflineCatalog(Catalog catalog)
    {
        if (PFConfig.UseOffline)
        {
            var path = catalog.Name;
            var objToSave = new LocalCatalog();
            objToSave.CatalogData = JsonConvert.SerializeObject(catalog);

            PFHelpers.SaveForOffline(path, objToSave);
        }
    }

    private static void GetOfflineCatalog(string catalogId)
    {
        if (PFConfig.UseOffline)
        {
            Log(ELogType.Info, "LoadCatalog", "Catalog Loaded from local: " + catalogId);
            // Reads the file saved by SaveOfflineCatalog, or a bundled copy found by
            // PFHelpers.GetFile, and adds it like an online result.
            Catalogs.Add(JsonConvert.DeserializeObject<Catalog>(PFHelpers.GetFile<LocalCatalog>(catalogId).CatalogData));

            if (OnCatalogLoaded != null) OnCatalogLoaded(catalogId);
            CheckIfAllCatalogsLoaded();
        }
    }

    private static void LoadCatalog(string catalogId)
    {
        if (PFHelpers.AreWeOnline)
        {
            var request = new GetCatalogItemsRequest { CatalogVersion = catalogId };
            PlayFabClientAPI.GetCatalogItems(request,
                result =>
                {
                    // The catalog name is read back from the request carried on the result.
                    var catalogRequest = (GetCatalogItemsRequest)result.Request;
                    var catalog = new Catalog
                    {
                        Name = catalogRequest.CatalogVersion,
                        CatalogItems = result.Catalog
                    };

                    Catalogs.Add(catalog);
                    SaveOfflineCatalog(catalog);

                    if (OnCatalogLoaded != null) OnCatalogLoaded(catalogId);
                    // A failed request never reaches this point, so in that run the count does not
                    // reach the total.
                    CheckIfAllCatalogsLoaded();
                }, 
                error =>
                {
                    Midelio.Singleton<CNoConnection>.Instance.Show();                    
                    Log(ELogType.Error, "LoadCatalog", error.ErrorMessage);                    
                });
        }
        else
        {
            GetOfflineCatalog(catalogId);
        }
    }

    private static void CheckIfAllCatalogsLoaded()
    {
        _catalogsLoaded += 1;
        // The event fires only when the count equals the configured number of catalogs.
        if (_catalogsLoaded == PFConfig.Catalogs.Count)
        {
            if (OnAllCatalogsLoaded != null) OnAllCatalogsLoaded();
        }
    }

    /// <summary>
    /// These wrappers give the serializer one string field that holds the JSON for the title data
    /// or a catalog.
    /// </summary>
    [Serializable]
    private class LocalTitleData : MidelioSerializableObject
    {
        public string TitleData;
    }

    [Serializable]
    private class LocalCatalog : MidelioSerializableObject
    {
        public string CatalogData;
    }
}
