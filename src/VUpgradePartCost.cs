/*
 * Shows one part needed for an upgrade, as an icon with an owned/required count. It hides itself
 * when no part is needed, and HasParts reports whether the player owns enough of the part.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VUpgradePartCost : MonoBehaviour
{
    public Image Icon;
    public TextMeshProUGUI Amount;

    private MPart _UpgradePart;
    private MPart _playerPart; 
    

    public void ConfigVUpgradePartCost(MPart part, MPart playerPart)
    {
        _UpgradePart = part;
        _playerPart = playerPart;

        if (_UpgradePart != null)
        {
            gameObject.SetActive(true);
            Icon.sprite = SAssetBundles.LoadPartIcon(_UpgradePart.K);           
            // The placeholders are swapped on purpose to read owned/required: 5 required and 3
            // owned shows "3/5", and no player part shows "0/5".
            Amount.text = string.Format("{1}/{0}", _UpgradePart.A.ToString(), (_playerPart != null ? _playerPart.A : 0).ToString());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public bool HasParts()
    {
        // True when nothing is required, or when the player has the part in at least the required
        // amount; a requirement with no player part gives false.
        return (_UpgradePart==null || (_UpgradePart!=null && _playerPart!=null && _UpgradePart.A<=_playerPart.A));
    }
}
