/*
 * Fits a UI panel inside the screen's safe area. In Awake, test mode turns on the notch-only
 * objects and insets the panel by fixed inspector values. Otherwise the panel's anchors are set to
 * the safe area, expressed as fractions of the screen size. ExecuteInEditMode makes Awake run in
 * the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NotchHelper : MonoBehaviour
{
    public bool         TestMode;
    public float        TestNotchSize = 90;
    public float        TestBottomSize = 120;

    [Space]
    public NotchValues  Adjust;
    public GameObject[] EnableOnNotch;
    

    [Space]
    public RectTransform   PanelToAdjust;

    private bool            _isAnyIphoneXGen;

    private void Awake()
    {
        Rect safeArea = Screen.safeArea;
        
        if(TestMode)
        {
           TestSafeZone();
        }
        else
        {
            ConfigNotchHelper();
        }
    }

    private void ConfigNotchHelper()
    {
            ApplyAndroidNotchFix();
    }

    #region> Testing 
    /// <summary>
    /// The context menu entry lets the test insets be applied from the inspector without entering
    /// play mode.
    /// </summary>
    [ContextMenu("Test Notch values")]
    private void TestSafeZone()
    {
        for(int i = 0; i < EnableOnNotch.Length; i++)
        {
            // Every listed object is turned on, so a null element in the array throws.
            EnableOnNotch[i].SetActive(true);
        }

        if(PanelToAdjust != null)
        {
            // A positive bottom offset raises the lower edge, and a negative top offset lowers the
            // upper edge. The x values are kept. For example, TestNotchSize 90 moves the top edge
            // 90 units down.
            if(Adjust == NotchValues.ADJUST_ALL || Adjust == NotchValues.ADJUST_BOTTOM)
            {
                PanelToAdjust.offsetMin = new Vector2(PanelToAdjust.offsetMin.x, TestBottomSize);
            }

            if(Adjust == NotchValues.ADJUST_ALL || Adjust == NotchValues.ADJUST_TOP)
            {
                PanelToAdjust.offsetMax = new Vector2(PanelToAdjust.offsetMax.x, -TestNotchSize);
            }
        }
    }
    #endregion

    private void ApplyIphoneXGenerationsNotchFix()
    {
        for(int i = 0; i < EnableOnNotch.Length; i++)
        {
            EnableOnNotch[i].SetActive(true);
        }

        if(PanelToAdjust != null)
        {
            float up = 90;
            float down = 120;

            if(Adjust == NotchValues.ADJUST_ALL || Adjust == NotchValues.ADJUST_BOTTOM)
            {
                PanelToAdjust.offsetMin = new Vector2(PanelToAdjust.offsetMin.x, down);
            }

            if(Adjust == NotchValues.ADJUST_ALL || Adjust == NotchValues.ADJUST_TOP)
            {
                PanelToAdjust.offsetMax = new Vector2(PanelToAdjust.offsetMax.x, -up);
            }
        }
    }

    private void ApplyAndroidNotchFix()
    {
        Rect safeArea = Screen.safeArea;

        if(PanelToAdjust != null)
        {
            // Converts the pixel safe area to normalized anchors. On a screen 1000 pixels high, a
            // safe area starting at y 50 with height 900 gives anchor y values of 0.05 and 0.95.
            Vector2 anchorMin = safeArea.position;
            Vector2 anchorMax = safeArea.position + safeArea.size;

            anchorMin.x /= Screen.width;
            anchorMin.y /= Screen.height;

            anchorMax.x /= Screen.width;
            anchorMax.y /= Screen.height;

            // Only the anchors change, so any existing offsets on the panel still apply on top of
            // the safe area.
            PanelToAdjust.anchorMin = anchorMin;
            PanelToAdjust.anchorMax = anchorMax;
        }
    }
}
