/*
 * Where a prefab is found: the asset bundle that holds it and its name there.
 */
using System;

[Serializable]
public class MidelioPrefab
{
    public string BundleName;
    public string PrefabName;
}
