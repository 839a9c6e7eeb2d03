/*
 * Shows one hammer as a selectable tile in a collection grid. ConfigVHammer sets the name and icon
 * from the hammer id, then looks the id up in the player's "hammer" inventory: owned hammers get
 * default materials and a Hammer_Instance, unowned ones are greyed and cannot be selected.
 * Selection goes out through GameEvents, and every enabled tile listens on OnSelectedHammer, so
 * only the tile whose id matches turns on its glow, outline and animator. CheckIfUnlocked assigns
 * _defaultUIMaterial, which only OnEnable creates, so a tile should be enabled before it is
 * configured.
 */
using DarkTonic.MasterAudio;
using PlayFab.ClientModels;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VHammer : MonoBehaviour
{
    public string SelectSound = "boton";
    public TextMeshProUGUI Name;
    public Image Icon;
    public TextMeshProUGUI Amount;

    [Space]
    public GameObject Glow;
    public Material GrayscaleMaterial;
    public Material DesaturedMaterial;
    public Material OutlineMaterial;

    [Space]
    public Animator HammerSelectedAnim;

    /// <summary>
    /// Stays null for hammers the player does not own, which makes ButtonSelectThisHammer play its
    /// sound and do nothing else.
    /// </summary>
    private Hammer_Instance _hammerInstance;
    private Material _defaultUIMaterial;
    /// <summary>
    /// The icon material to put back when the tile is deselected: grayscale if locked, default if
    /// owned.
    /// </summary>
    private Material _currentMaterial;
    private Image _backFrame;
    private int _id;

	void OnEnable ()
    {
        GameEvents.OnSelectedHammer += SelectedHammer;
        _defaultUIMaterial = new Material(Shader.Find("UI/Default"));
	}

    void OnDisable()
    {
        GameEvents.OnSelectedHammer -= SelectedHammer;
    }

    public void ConfigVHammer(Hammer_Model model, int id)
    {
        _id = id;
        // Cleared so that a tile reused for a hammer the player lacks does not keep the previous
        // hammer's instance.
        _hammerInstance = null;
        Name.text = Localization.Get(string.Format("hammer_{0}", _id));
        Icon.sprite = SAssetBundles.LoadHammerIcon(_id.ToString());

        _backFrame = GetComponent<Image>();

        // Order matters: CheckIfUnlocked sets _currentMaterial, which CheckIfSelected's
        // non-selected branch puts on the icon.
        CheckIfUnlocked();
        CheckIfSelected();
    }

    public void ButtonSelectThisHammer()
    {
        MasterAudio.PlaySound(SelectSound);
        if (_hammerInstance != null)
        {
            SPlayfab.SelectHammer(_hammerInstance);
            GameEvents.SelectedHammer(_id, _hammerInstance.BaseHammer.Name);
        }
    }

    private void CheckIfUnlocked()
    {
        var totalInventory = PFPlayerData.GetAllItemsOfClass("hammer");
        var itemInstance = totalInventory.Where(x => x.ItemId == _id.ToString()).FirstOrDefault();
        Amount.text = string.Empty;
        if (itemInstance == null)
        {
            _backFrame.material = DesaturedMaterial;
            _currentMaterial = GrayscaleMaterial;
            Icon.material = _currentMaterial;
        }
        else
        {
            _backFrame.material = _defaultUIMaterial;
            _hammerInstance = Hammer_Instance.GetInstance(itemInstance);
            _currentMaterial = _defaultUIMaterial;
            Icon.material = _currentMaterial;
            // RemainingUses is nullable, and the count only shows above one: 3 uses gives "X3",
            // while 1 or null leaves the label empty.
            if (itemInstance.RemainingUses != null && itemInstance.RemainingUses > 1)
                Amount.text = string.Format("X{0}", itemInstance.RemainingUses);
        }
    }

    private void CheckIfSelected()
    {
        var currentItemId = 0;

        // If the current hammer's ItemId is not numeric, TryParse leaves 0, so only a tile with id
        // 0 would light up.
        int.TryParse(SPlayfab.GetCurrentHammer().ItemId, out currentItemId);
        SelectedHammer(currentItemId, string.Empty);
    }

    private void SelectedHammer(int id, string name)
    {
        if (id == _id)
        {
            Glow.SetActive(true);
            Icon.material = OutlineMaterial;
            HammerSelectedAnim.enabled = true;
        }
        else
        {
            Glow.SetActive(false);
            Icon.material = _currentMaterial;
            HammerSelectedAnim.enabled = false;
        }
    }
}
