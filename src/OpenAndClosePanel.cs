  /*
   * Toggle that opens a named panel on one click and calls Back on the next. Any back event,
   * whatever its panel id, resets the state so the next click opens the panel again.
   */
  using Midelio;
  using UnityEngine;

  public class OpenAndClosePanel : MonoBehaviour
  {
      public string PanelToShoww;
      
      private bool _isOpen;

      private void OnEnable()
      {
          BFEventsGameFlow.OnBack += PanelBacked;
      }

      private void OnDisable()
      {
          BFEventsGameFlow.OnBack -= PanelBacked;
      }
      
      private void PanelBacked(int panelId)
      {
          _isOpen = false;
      }
      private void OnClick()
      {
        _isOpen = !_isOpen;

          if (_isOpen)
          {
            BFEventsGameFlow.ShowPanel(PanelToShoww);
          }
          else
          {
            BFEventsGameFlow.Back();
          }
      }
  }
