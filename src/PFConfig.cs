/*
 * Static settings: the offline-cache switch and the catalog versions LoadAllCatalogs requests.
 */
using System.Collections.Generic;

public static class PFConfig {
    public static bool UseOffline = false;

    public static List<string> Catalogs = new List<string> { "Hammers", "Shop", "Chests", "Worlds", "Offers" };
}
