/*
 * Event area on the map. SetupVisible reveals it when any adjacent level is PLAYED or ATTACKED;
 * otherwise it puts the HARD overlay on its hexagons and enables Overlay. A click opens the events
 * panel whether or not the area is fogged.
 */
using UnityEngine;
using UnityEngine.UI;

public class CEventMap : MonoBehaviour , IClickableMap
{

    public CLevelMap[] Adjacents;
    public Hexagon[]   Hexagons;
    public GameObject  Overlay;

    private bool _visible;

    public void OnClick() {
        Midelio.BFEventsGameFlow.ShowPanel(Midelio.IXTERELPanelNames.EventsUI);
    }
    
    public void ConfigEvents()
    {
        SetupVisible();
    }

    public void SetupVisible()
    {
        // Visibility is recomputed from scratch on each call; with no adjacents the area stays
        // fogged.
        _visible = false;
        for (int i = 0; i < Adjacents.Length; i++)
        {
            if (Adjacents[i].State == LevelState.PLAYED || Adjacents[i].State == LevelState.ATTACKED)
            {
                _visible = true;
            }
        }
        if (_visible)
        {
            ClearOverlay();
        }
        else
        {
            ShowOverlayHard();
        }
    }

    private void ShowOverlayHard()
    {
        for (int i = 0; i < Hexagons.Length; i++)
        {
            // Each hexagon's overlay is set here, while the shared Overlay object is toggled after
            // the loop.
            Hexagons[i].SetOverlay(OverlayValues.HARD);
        }
        Overlay.SetActive(true);
    }

    private void ClearOverlay()
    {
        for (int i = 0; i < Hexagons.Length; i++)
        {
            Hexagons[i].SetOverlay(OverlayValues.DISABLED);
        }
        Overlay.SetActive(false);
    }
}
