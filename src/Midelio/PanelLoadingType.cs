/*
 * Where a PanelController gets a panel's object from: its UIPool (Resources), an asset bundle,
 * or the prefab set on the panel entry (Instantiate).
 */
namespace Midelio
{
    public enum PanelLoadingType
    {
        Resources,
        AssetBundle,
        Instantiate
    }
}
