/*
 * Runs one layer of UI panels by listening to static BFEventsGameFlow events, reacting only to
 * those whose panel id equals ID or, for most events, -1. A requested panel is first looked up
 * among instances already cached in _panels. Otherwise its entry in Panels says whether to take an
 * object from UIPool, load it from an asset bundle or instantiate a prefab, and the new instance
 * is cached. Showing usually hides the current top panel and waits for that, then shows the new
 * panel and pushes it onto _panelStack, whose last entry is the top. Back pops and hides the top
 * and re-shows the panel beneath it; with an empty stack it offers the quit dialog. One shared
 * overlay image sits just below the top panel and fades to OverlayAlpha while overlay panels are
 * stacked.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI; 

namespace Midelio {
    /// <summary>
    /// Panel controller manages panels inside a scene.
    /// </summary>
    public class PanelController : MonoBehaviour {

        /// <summary>
        /// Matched against the id carried by each event; handlers that also accept -1 treat it as
        /// addressing every controller, while ShowNewPanel and the show/hide controller events need
        /// an exact match.
        /// </summary>
        public int ID;

        /// <summary>
        /// Read in Start to decide whether the overlay is created at all, and checked again by
        /// OverlayIn and OverlayOut.
        /// </summary>
        public bool UseOverlay;

        // A root transform where the panel game objects will be parented
        [Tooltip("If left empty, the parent will be this gameobject")]
        public GameObject Parent;

        // A set of prefabs for instantiated panels
        [Tooltip("Panels prefabs with their ids to know which one to show/instantiate")]
        public List<Panel> Panels;

        // It this option is filled, the panel to instantiate on start
        [Tooltip("Panel that will be instantiated on start. Choose None, to start with no panel")]
        public string StartingPanelName;

        /// <summary>
        /// Also needs UseBackButton; the dialog shown is the AreYouSure panel.
        /// </summary>
        [Tooltip("If true, PopUp panel with exit description will be shown if there are no panels in the stack, and will exit on Yes")]
        public bool useExitPanel;

        // If true, panel controller will trigger "Back" panel on hardware button press
        public bool UseBackButton;

        /// <summary>
        /// Only matters when the panel being shown is already on top but inactive: if true it is
        /// pushed a second time, otherwise the stack is left as is.
        /// </summary>
        public bool StackEqualPanels;
        /// <summary>
        /// Used only for panels with the Resources loading type: the object it hands out is
        /// reparented and used directly, and Hide returns it with PoolObject instead of switching
        /// it off.
        /// </summary>
        public ObjectPool UIPool;
        /// <summary>
        /// Optional; when a shown panel's animator has CoverCurrency false, OverlayIn moves this
        /// transform to the overlay's slot so it stays above the dimming.
        /// </summary>
        public Transform Currency_UI;
        #region Fields

        // A stack of panels (without panel in the stack)
        private List<Panel> _panels;

        // A stack of currently shown panels (last panel is on top) 
        private List<Panel> _panelStack;

        /// <summary>
        /// Set while Hide runs; BackCoroutine ignores back requests while this is not null, so a
        /// second back cannot pop a panel during another panel's hide.
        /// </summary>
        private GameObject _panelHiding;

        /// <summary>
        /// Marks the quit dialog as requested; cleared by Exit, ExitNo and every accepted back
        /// request.
        /// </summary>
        private bool exitShowing;
        
        /// <summary>
        /// Single dimming object shared by all overlay panels; null when UseOverlay is off or
        /// before Start has run.
        /// </summary>
        private GameObject _overlay;
        private Image _overlayColor;

        /// <summary>
        /// Alpha of the black the overlay fades to, from 0 to 1; 0.5 darkens the screen by half.
        /// </summary>
        public float OverlayAlpha = 0.5f;
        
        #endregion

        #region Unity Callbacks

        /// <summary>
        /// Lists are created here so they exist before OnEnable subscribes the panel events, and
        /// the starting panel is shown here, before Start creates the overlay, so OverlayIn finds
        /// no overlay for it.
        /// </summary>
        private void Awake() {

            _panels = new List<Panel>();
            _panelStack = new List<Panel>();

            if (!string.IsNullOrEmpty(StartingPanelName) && StartingPanelName != IXTERELPanelNames.None) {
                // With an empty stack the coroutine never yields before its last line, so the
                // starting panel is shown and pushed synchronously during Awake.
                StartCoroutine(ShowOrInstantiate(StartingPanelName, null, ID, false, false, false));
            }
            

			// Subscribed here and dropped in OnDestroy, not in OnEnable/OnDisable, because
			// HidePanelController deactivates this object and ShowPanelController must still hear
			// its event to turn it back on.
			BFEventsGameFlow.OnShowPanelController += ShowPanelController;
			BFEventsGameFlow.OnHidePanelController += HidePanelController;

        }

        void Start()
        {
            if (UseOverlay)
            {
                CreateOverlay();
            }

        }

        /// <summary>
        /// Builds a full-screen black Image: anchors from 0 to 1 with a zero sizeDelta stretch it
        /// over the parent rect, and it starts transparent and inactive.
        /// </summary>
        void CreateOverlay()
        {

            _overlay = new GameObject();
            _overlay.name = "OVERLAY";
            // Parented to this object rather than Parent, so the sibling reordering in OverlayIn
            // and OverlayOut only interleaves it with panels that are also children here.
            _overlay.transform.SetParent(transform);
            _overlay.transform.localScale = Vector2.one;

            _overlayColor = _overlay.AddComponent<Image>();

            _overlayColor.rectTransform.anchoredPosition = Vector2.zero;
            _overlayColor.rectTransform.anchorMin = Vector2.zero;
            _overlayColor.rectTransform.anchorMax = Vector2.one;
            _overlayColor.rectTransform.sizeDelta = Vector2.zero;
            _overlayColor.color = new Color(0, 0, 0, 0);
            
            _overlay.SetActive(false);

        }

        /// <summary>
        /// Reached through the OnShowOverlay and OnHideOverlay events; it toggles visibility only
        /// and leaves colour and sibling order untouched.
        /// </summary>
        void ShowOverlay()
        {
            if (_overlay != null)
            {
                _overlay.SetActive(true);
            }
        }

        void HideOverlay()
        {

            if (_overlay != null)
            {
                _overlay.SetActive(false);
            }

        }

        /// <summary>
        /// Called before the previous panel is hidden and before Show moves the new panel last; it
        /// puts the overlay one slot below whatever child was last and resets it to clear so that
        /// Show can fade it in.
        /// </summary>
        void OverlayIn(PanelAnimator panel)
        {

            if (UseOverlay && _overlay != null && panel.ShowOverlay())
            {
                _overlay.SetActive(true);

                _overlay.transform.SetAsLastSibling();

                // With children [A, B, P] after P was just loaded or reparented, SetAsLastSibling
                // gives [A, B, P, O], and index 3 - 1 = 2 gives [A, B, O, P], so everything except
                // P is dimmed.
                int aux = _overlay.transform.GetSiblingIndex() - 1;
                if (aux >= 0)
                {
                    _overlay.transform.SetSiblingIndex(aux);
                }
                _overlayColor.color = Color.clear;
                // If Currency_UI shares the overlay's parent, moving it to the same index pushes
                // the overlay down one slot: [X, C, O, P] becomes [X, O, C, P].
                if (panel.CoverCurrency == false && Currency_UI != null)
                {
                    Currency_UI.SetSiblingIndex(aux);
                }
            }
        }

        /// <summary>
        /// Tweens the overlay towards OverlayAlpha over the panel's show time; Show calls it for
        /// every animated panel.
        /// </summary>
        void OverlayColorAnimationIn(float animTime)
        {

            if (UseOverlay && _overlay != null)
            {
                _overlayColor.DOColor(new Color(0, 0, 0, OverlayAlpha), animTime);
            }

        }

        /// <summary>
        /// Counts stacked overlay panels to choose between fading the overlay out and stepping it
        /// down under the next panel; whether the hiding panel is still counted depends on the
        /// caller, since HidePanel and remove-previous pop it before Hide while BackCoroutine pops
        /// it after. An overlay panel being shown in its place (keepOverlay) is not stacked yet, and
        /// keeps the overlay.
        /// </summary>
        void OverlayOut(PanelAnimator panel, float animTime, bool keepOverlay)
        {

            if (UseOverlay && _overlay != null && panel.ShowOverlay())
            {
                int count = OverlaysActive();
                // At most one overlay panel left: fade to transparent, then deactivate the overlay
                // and move it last so the next OverlayIn starts from the end.
                if (count <= 1 && !keepOverlay)
                {
                    _overlayColor.DOColor(new Color(0, 0, 0, 0), animTime).OnComplete(() =>
                    {
                        _overlay.SetActive(false);
                        _overlay.transform.SetAsLastSibling();
                    });
                }
                else
                {
                    // Otherwise the overlay stays visible and moves one slot down, beneath the
                    // sibling that was directly below it.
                    int aux = _overlay.transform.GetSiblingIndex() - 1;
                    if (aux >= 0)
                    {
                        _overlay.transform.SetSiblingIndex(aux);
                    }
                }
            }
        }

        /// <summary>
        /// Counts _panelStack entries whose PanelAnimator has UseOverlay set; a duplicate entry is
        /// counted each time, and panels without an animator add nothing.
        /// </summary>
        int OverlaysActive()
        {
            int count = 0;

            for (int i = 0; i < _panelStack.Count; i++)
            {
                PanelAnimator pA = _panelStack[i].PanelGO.GetComponent<PanelAnimator>();
                if (pA != null && pA.UseOverlay)
                {
                    count += 1;
                }

            }
            return count;

        }

        /// <summary>
        /// Only an exact ID match toggles this controller; deactivating it also runs OnDisable, so
        /// it stops hearing panel events until it is shown again.
        /// </summary>
        void HidePanelController(int panelId)
        {
            if (ID == panelId)
            {
                gameObject.SetActive(false);
            }
        }

        void ShowPanelController(int panelId)
        {
            if (ID == panelId)
            {
                gameObject.SetActive(true);
            }
        }

        void OnDestroy() {

			BFEventsGameFlow.OnShowPanelController -= ShowPanelController;
			BFEventsGameFlow.OnHidePanelController -= HidePanelController;

        }

        // Subscribe to panel signals
        private void OnEnable() {

            // Panel events are only heard while the object is active, so a hidden controller
            // ignores show, back and hide requests.
            BFEventsGameFlow.OnShowPanel += ShowOrInstantiate;
            BFEventsGameFlow.OnShowPanelAndKeepPrevious += ShowOrInstantiateAndDontHidePrevious;
            BFEventsGameFlow.OnShowPanelAndHidePrevious += ShowOrInstantiateAndHidePrevious;
            BFEventsGameFlow.OnShowPanelAndRemovePrevious += ShowOrInstantiateAndRemovePrevious;
            BFEventsGameFlow.OnShowNewPanel += ShowNewPanel;
            BFEventsGameFlow.OnBack += Back;
            BFEventsGameFlow.OnHidePanel += HidePanel;
            BFEventsGameFlow.OnEnableHardwareBackButton += EnableHardwareBackButton;
            BFEventsGameFlow.OnShowOverlay += ShowOverlay;
            BFEventsGameFlow.OnHideOverlay += HideOverlay;

        }

        // Unsubscribe from panel signals
        private void OnDisable() {

            BFEventsGameFlow.OnShowPanel -= ShowOrInstantiate;
            BFEventsGameFlow.OnShowPanelAndKeepPrevious -= ShowOrInstantiateAndDontHidePrevious;
            BFEventsGameFlow.OnShowPanelAndHidePrevious -= ShowOrInstantiateAndHidePrevious;
            BFEventsGameFlow.OnShowPanelAndRemovePrevious -= ShowOrInstantiateAndRemovePrevious;
            BFEventsGameFlow.OnShowNewPanel -= ShowNewPanel;
            BFEventsGameFlow.OnBack -= Back;
            BFEventsGameFlow.OnHidePanel -= HidePanel;
            BFEventsGameFlow.OnEnableHardwareBackButton -= EnableHardwareBackButton;
            BFEventsGameFlow.OnShowOverlay -= ShowOverlay;
            BFEventsGameFlow.OnHideOverlay -= HideOverlay;

        }

        // Set hardware back button acceptance
        private void EnableHardwareBackButton(bool isEnabled) {

            // Also gates the quit dialog in Update, which needs UseBackButton too.
            UseBackButton = isEnabled;

        }

        // Show new panel
        private void ShowNewPanel(Panel panel, System.Action<GameObject> callback, int panelId) {

            // Unlike most other handlers, this one does not accept -1.
            if (ID.Equals(panelId)) {

                // An entry already registered under the same name wins over the passed panel;
                // otherwise the passed panel is added to Panels for good, so later requests by
                // name find it.
                Panel newPanel = Panels.Where(x => x.PanelName.Equals(panel.PanelName)).FirstOrDefault();
                if (newPanel == null) {

                    newPanel = panel;
                    Panels.Add(panel);
                }

                // Takes the default show path, so the previous panel is hidden but kept in the
                // stack, and nothing happens if this name is already on top.
                ShowOrInstantiate(newPanel.PanelName, callback, panelId);
            }
        }

        /// <summary>
        /// Removes a named panel from anywhere in the stack, searching from the top so the newest
        /// occurrence is chosen; unlike Back it does not re-show the panel underneath, and an
        /// unknown name does nothing.
        /// </summary>
        private void HidePanel(string panel, int panelId) {

            if (panelId == ID || panelId == -1) {

                if (_panelStack != null) {

                    Panel panelToHide = null;
                    for (int i = _panelStack.Count - 1; i >= 0; i--) {
                        if (_panelStack[i].PanelName.Equals(panel)) {
                            panelToHide = _panelStack[i];
                            break;
                        }
                    }

                    if (panelToHide != null) {
                        // Popped before Hide starts, so OverlayOut counts only the remaining
                        // panels.
                        _panelStack.Remove(panelToHide);
                        StartCoroutine(Hide(panelToHide, panelId));
                    }
                }
            }
        }

        /// <summary>
        /// True when the top of the stack already has this name; the four show handlers use it to
        /// ignore repeat requests.
        /// </summary>
        private bool IsSamePanel(string name) {
            if (_panelStack != null && _panelStack.Count > 0 && _panelStack.Last() != null && _panelStack.Last().PanelName == name) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Default show: the previous top is hidden but stays in the stack, so Back returns to it.
        /// </summary>
        private void ShowOrInstantiate(string name, System.Action<GameObject> callback, int panelId) {
            if (panelId == ID || panelId == -1) {
                if (!IsSamePanel(name)) {
                    // ID rather than panelId is passed on, so a -1 request is handled as one
                    // addressed to this controller.
                    StartCoroutine(ShowOrInstantiate(name.ToString(), callback, ID, false, true, false));
                }
        }
        }

        /// <summary>
        /// Hides the previous top and keeps it stacked, the same result as the default path but
        /// reached through the override flags.
        /// </summary>
        private void ShowOrInstantiateAndHidePrevious(string name, System.Action<GameObject> callback, int panelId) {
            if (panelId == ID || panelId == -1) {
                if (!IsSamePanel(name)) {
                    StartCoroutine(ShowOrInstantiate(name.ToString(), callback, ID, true, true, false));
                }
        }
        }

        /// <summary>
        /// Leaves the previous top visible and stacked, so both panels show at once.
        /// </summary>
        private void ShowOrInstantiateAndDontHidePrevious(string name, System.Action<GameObject> callback, int panelId) {
            if (panelId == ID || panelId == -1) {
                if (!IsSamePanel(name)) {
                    StartCoroutine(ShowOrInstantiate(name.ToString(), callback, ID, true, false, false));
                }
        }
        }

        /// <summary>
        /// Hides the previous top and drops it from the stack, so a later Back skips over it.
        /// </summary>
        private void ShowOrInstantiateAndRemovePrevious(string name, System.Action<GameObject> callback, int panelId) {
            if (panelId == ID || panelId == -1) {
                if (!IsSamePanel(name)) {
                    StartCoroutine(ShowOrInstantiate(name.ToString(), callback, ID, true, true, true));
                }
        }
        }

        /// <summary>
        /// Resolves or loads the panel, positions the overlay, optionally hides the current top and
        /// waits for that, then shows, announces and pushes the new panel and hands its GameObject
        /// to callback. The previous top is hidden when overridePreviousPanelBehavior is false, or
        /// when it is true and shouldHidePrevious is true; removeFromStack only acts on a panel
        /// that is being hidden.
        /// </summary>
        private IEnumerator ShowOrInstantiate(string name, System.Action<GameObject> callback, int panelId, bool overridePreviousPanelBehavior, bool shouldHidePrevious, bool removeFromStack) {
            if (panelId == ID || panelId == -1) {

                // _panels caches instances created earlier, so each panel name is loaded once and
                // reused afterwards.
                Panel panelToShow = _panels.Where(p => p.PanelName == name).FirstOrDefault();
                if (panelToShow == null) {

                    Panel newPanel = Panels.Where(p => p.PanelName == name).FirstOrDefault();

                    GameObject prefab = null;

                    Debug.Log("PanelController.cs :: calling : "+name) ;

                    if (newPanel != null && newPanel.LoadingType == PanelLoadingType.Resources) {
                        Debug.Log("PanelController.cs :: "+newPanel.BFPrefab.PrefabName);
                        // The pool hands back a ready object, so this prefab variable holds the
                        // instance itself, which is reparented below instead of instantiated.
                        prefab = UIPool.GetObjectForType(newPanel.BFPrefab.PrefabName, false, string.Empty);
                    } else if (newPanel != null && newPanel.LoadingType == PanelLoadingType.AssetBundle) {
                        prefab = SAssetBundles.LoadFromAssetBundle<GameObject>(newPanel.BFPrefab.BundleName, newPanel.BFPrefab.PrefabName, ".prefab");
                    } else if (newPanel != null && newPanel.LoadingType == PanelLoadingType.Instantiate) {
                        prefab = newPanel.Prefab;
                    }

                    // If no entry matches the name, or loading returned null, panelToShow stays
                    // null and the error below is logged.
                    if (prefab != null) {

                        GameObject go;
                        if (newPanel.LoadingType == PanelLoadingType.Resources) {
                            go = prefab;
                            if (Parent == null) {
                                prefab.transform.SetParent(this.gameObject.transform);
                            } else {
                                prefab.transform.SetParent(Parent.transform);
                            }

                        } else {
                            if (Parent == null) {
                                go = GameObject.Instantiate(prefab, this.gameObject.transform);
                            } else {
                                go = GameObject.Instantiate(prefab, Parent.transform);
                            }

                        }

                        // SetParent above keeps the world transform, which changes local scale
                        // under a scaled parent; this resets it for every loading type.
                        go.transform.localScale = Vector3.one;

                        // GlobalPosition decides whether Position is applied as a world position
                        // or as one relative to the parent.
                        if (newPanel.GlobalPosition) {
                            go.transform.position = newPanel.Position;
                        } else {
                            go.transform.localPosition = newPanel.Position;
                        }

                        // The cached Panel copies the entry's settings but points at this new
                        // instance.
                        panelToShow = new Panel(name, go, newPanel.LoadingType, newPanel.GlobalPosition, newPanel.WaitForPanelAnimations, newPanel.AcceptHardwareBack);
                        _panels.Add(panelToShow);

                    }

                }

                bool show = false;
                bool overlayShown = false;

                // If panel is already shown, don't  show it again or fire events

                if (panelToShow != null) {
                    // Shows unless this very panel is already on top and active in the hierarchy;
                    // for a stack [Shop] with Shop active, show is false, so no events fire and
                    // the callback is not called. A top panel hidden only by a disabled Canvas is
                    // still active in the hierarchy, so it also gives false.
                    if (_panelStack.Count == 0 || _panelStack.Last() != panelToShow || (_panelStack.Last() == panelToShow && !panelToShow.PanelGO.activeInHierarchy)) {
                        show = true;
                    }
                } else {
                    Debug.LogError($"BFPanelController :: The panel you want to instanciate ({name}) wasn't found in the bundle / resource folder");
                }

                if (show)
                {
                    PanelAnimator pA = panelToShow.PanelGO.GetComponent<PanelAnimator>();
                    if (pA != null && pA.ShowOverlay())
                    {
                        OverlayIn(pA);
                        overlayShown = true;
                    }
                }
                // Hide last panel
                if (_panelStack.Count > 0 && _panelStack.Last() != null) {

                    // Simplifies to: hide unless the override flag is set with shouldHidePrevious
                    // false.
                    if (!overridePreviousPanelBehavior || (overridePreviousPanelBehavior && shouldHidePrevious == true)) {
                        Panel p = _panelStack.Last();
                        if (removeFromStack) {
                            _panelStack.Remove(p);
                        }

                        // Waits for Hide, which itself waits for the hide animation when that
                        // panel has WaitForPanelAnimations, so the old panel finishes leaving
                        // before the new one appears.
                        yield return StartCoroutine(Hide(p, panelId, overlayShown));
                    }
                }

                // Show new panel
                if (panelToShow != null) {
                    if (show) {

                        Show(panelToShow.PanelGO, panelToShow.WaitForPanelAnimations);
                        BFEventsGameFlow.PanelShown(panelToShow, panelId);

                        // Pushed unless it is already on top; with StackEqualPanels it is pushed
                        // again, giving a duplicate entry.
                        if (_panelStack.Count == 0 || _panelStack.Last() != panelToShow || (_panelStack.Last() == panelToShow && StackEqualPanels)) {
                            _panelStack.Add(panelToShow);
                        }

                        // The callback receives the GameObject only when something was actually
                        // shown.
                        if (callback != null) {
                            callback(panelToShow.PanelGO);
                        }
                    }
                }
            }

                yield return null;
        }

        // This function uses canvas to show panels, because it preserves references on panels, however it might be slower than
        // using GameObject.SetActive

        // Show panel specified by GO
        private void Show(GameObject go, bool waitForPanelAnimations) {

            // Moved to the last sibling so it draws above the other panels and the overlay.
            go.transform.SetAsLastSibling();

            // When a Canvas is present it is toggled instead of the GameObject, so the object and
            // its components stay active.
            Canvas panelCanvas = go.GetComponent<Canvas>();
            if (panelCanvas != null) {
                panelCanvas.enabled = true;
            } else {
                go.SetActive(true);
            }

            PanelAnimator panelAnimator = go.GetComponent<PanelAnimator>();
            float animDuration = 0f;
            if (panelAnimator != null) {
                panelAnimator.PanelStartedShowing();
                // The duration returned by PlayForward drives both the overlay fade and the delay
                // before PanelFullyShown.
                animDuration = panelAnimator.PlayForward();
                OverlayColorAnimationIn(animDuration);
            }

            PooledPanel pooledPanel = go.GetComponent<PooledPanel>();
            if (pooledPanel != null)
            {
                pooledPanel.PanelShown();
            }

            if (panelAnimator != null)
            {
                // PanelFullyShown is signalled later by a coroutine, so Show itself returns at
                // once.
                StartCoroutine(WaitUntilPanelFullyShown(animDuration, panelAnimator));
            }
        }

        IEnumerator WaitUntilPanelFullyShown(float animDuration, PanelAnimator panelAnimator)
        {
            // A realtime wait, so a paused Time.timeScale does not hold back the notification.
            yield return new WaitForSecondsRealtime(animDuration);
            panelAnimator.PanelFullyShown();
        }

        // Hide panel specified as parameter
        // Hides GameObject assigned inside Panel object passed as parameter, deactivates it and notifies BFEventsGameFlow that it has been removed from Stack.
        private IEnumerator Hide(Panel panel, int panelId, bool keepOverlay = false) {

            // Just in case
            _panelHiding = panel.PanelGO;

            // The backward animation and the overlay fade start together; without
            // WaitForPanelAnimations the panel is switched off at once, cutting its animation
            // short.
            float animDuration = 0f;
            PanelAnimator panelAnimator = _panelHiding.GetComponent<PanelAnimator>();

            if (panelAnimator != null) {
                panelAnimator.PanelStartedHiding();
                animDuration = panelAnimator.PlayBackwards();
                if (panelAnimator.ShowOverlay())
                {
                    OverlayOut(panelAnimator, animDuration, keepOverlay);    
                }
            }

            if (panel.WaitForPanelAnimations) {
                yield return new WaitForSecondsRealtime(animDuration);
            }

            // PanelHidden fires after the wait but before the object is pooled or switched off.
            BFEventsGameFlow.PanelHidden(panel, panelId);

            // The panel's own object, not _panelHiding, which a Hide started meanwhile may have
            // set to another panel.
            if (panel.PanelGO != null) {

                // Pool-loaded panels go back to UIPool; all others are hidden with the Canvas or
                // SetActive, mirroring Show.
                if (panel.LoadingType == PanelLoadingType.Resources && UIPool != null)
                {
                    UIPool.PoolObject(panel.PanelGO, false);        
                }
                else
                {
                    
                    Canvas panelCanvas = panel.PanelGO.GetComponent<Canvas>();
                    if (panelCanvas != null) {
                        panelCanvas.enabled = false;
                    } else {
                        panel.PanelGO.SetActive(false);
                    }
                }
                // Clearing this lets BackCoroutine accept the next back request.
                _panelHiding = null;
            }

            if (panelAnimator != null) {
                panelAnimator.PanelFullyHidden();
            }

            yield return null;
        }

        private void Update() {

            // if there are panels added to stack and back button is enabled, close last panel that has AcceptHardwareBack on Hardware button pressed
            if (UseBackButton && (_panelStack != null) && _panelStack.Count > 0) {

                // Unity reports the Android back key as Escape; only a top panel with
                // AcceptHardwareBack is closed, otherwise the press is ignored.
                Panel p = _panelStack.Last();
                if (p != null) {
                    if (p.AcceptHardwareBack) {
                        if (Input.GetKeyDown(KeyCode.Escape)) {
                            Back(ID);
                        }
                    }
                }
            }

            if (useExitPanel) {

                // With an empty stack the same press opens the quit dialog instead.
                if (UseBackButton && _panelStack.Count == 0) {
                    if (Input.GetKeyDown(KeyCode.Escape)) {
                        exitShowing = true;
                        // The id 0 goes straight to the coroutine, which proceeds only when this
                        // controller's ID is 0; the dialog's Yes calls Exit and No calls ExitNo.
                        StartCoroutine(ShowOrInstantiate(IXTERELPanelNames.AreYouSure, delegate(GameObject x) {
                            x.GetComponent<SmartDialog>().Config("quit_game","quit_game_description", Exit, ExitNo, false);
                        }, 0, false, true, true));
                    }
                }
            }
        }

        // Hide current panel, show next in a row
        public void Back(int panelId) {
            // Runs as a coroutine so the hide can be waited on before the next panel is re-shown.
            StartCoroutine(BackCoroutine(panelId));
        }

        IEnumerator BackCoroutine(int panelId)
        {
            // Ignored while any Hide is still running.
            if (_panelHiding == null)
            {
                if (panelId == ID || panelId == -1)
                {
                    exitShowing = false;
                    if (_panelStack.Count() > 0)
                    {
                        Panel lastPanel = _panelStack.Last();
                        if (lastPanel != null)
                        {
                            // The top is hidden first and only then popped, so OverlayOut still
                            // counts it.
                            yield return StartCoroutine(Hide(lastPanel, panelId));
                
                            _panelStack.Remove(lastPanel);

                            if (_panelStack.Count > 0)
                            {
                                Panel panelToShow = _panelStack.Last();
                                // A canvas-hidden panel is re-enabled and shown again, replaying
                                // its animation; one hidden by SetActive is shown only if it is
                                // inactive, and an already visible one is left alone. PanelShown
                                // fires in every case.
                                Canvas canvas = panelToShow.PanelGO.GetComponent<Canvas>();
                                if (canvas != null)
                                {
                                    canvas.enabled = true;
                                    Show(panelToShow.PanelGO,
                                        panelToShow.WaitForPanelAnimations);
                                }
                                else if (!panelToShow.PanelGO.activeInHierarchy)
                                {
                                    Show(panelToShow.PanelGO, panelToShow.WaitForPanelAnimations);
                                }

                                BFEventsGameFlow.PanelShown(panelToShow, panelId);
                            }
                            else
                            {
                                // Announced when the last panel has been closed.
                                BFEventsGameFlow.PanelStackIsEmpty();
                            }
                        }
                    }
                    else if (useExitPanel)
                    {
                        if (exitShowing == false)
                        {
                            exitShowing = true;
                            // An empty stack with useExitPanel turns the back request into the
                            // quit dialog, again addressed to id 0.
                            yield return StartCoroutine(ShowOrInstantiate(IXTERELPanelNames.AreYouSure, delegate(GameObject x) {
                                x.GetComponent<SmartDialog>().Config("quit_game","quit_game_description", Exit, ExitNo, false);
                            }, 0, false, true, true));
                        }
                    }
                }
            }

            yield return null;
        }
        void ExitCallback(GameObject panel)
        {

        }

        /// <summary>
        /// Yes in the quit dialog clears the flag and calls Application.Quit.
        /// </summary>
        void Exit() {
            exitShowing = false;
            Application.Quit();
        }
        /// <summary>
        /// No in the quit dialog only clears the flag.
        /// </summary>
        void ExitNo()
        {
            exitShowing = false;
        }
        #endregion
    }
}
