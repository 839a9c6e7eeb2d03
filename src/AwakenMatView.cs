/*
 * Shows one awaken material entry: its owned/needed count, its icon loaded by lowercase type name,
 * and help keys built from the type.
 */
using UnityEngine;

using Sprite = UnityEngine.Sprite;

public class AwakenMatView : MonoBehaviour
{
    private AwakenViewConfig _config;
    public HelpTrigger Trigger;

    public string NeededStatus
    {
        get
        {
            if(_config != null)
            {
                // MyAmount 3 and NeededAmount 5 give "3/5".
                return string.Format("{0}/{1}", _config.MyAmount, _config.NeededAmount) ;
            }
            return string.Empty;
        }
    }

    public Sprite AwakenMatSprite
    {
        get
        {
            return SAssetBundles.LoadEnemyIcon(_config.Type.ToLower());
        }
    }

    public void ConfigAwakenMatView(AwakenViewConfig config)
    {
        _config = config;
        // A Type of X gives the keys X_help_title and X_help_desc.
        Trigger.TitleKey = _config.Type + "_help_title";
        Trigger.DescriptionKey = _config.Type + "_help_desc";
    }
}
