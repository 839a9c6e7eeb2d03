/*
 * Builds the hammer collection panel for one world. It shows the world title, then places a pooled
 * VHammer tile for each hammer id in the world. It also tracks whether the player owns every one
 * of those hammers. Owning the full set shows the world's bonus icon and texts; otherwise a lock
 * icon and the "_locked" texts appear. Calling ConfigVHammerWorld again returns the previous tiles
 * to the pool before building new ones, so _hammers only ever holds the tiles of the last
 * configured world.
 */
using Midelio;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VHammerWorld : MonoBehaviour
{
    public TextMeshProUGUI WorldTitle;
    public TextMeshProUGUI BonusTitle;
    public TextMeshProUGUI BonusDescription;
    public Image BonusIcon;

    [Space]
    public string HammerBundle;
    public string HammerPrefab;
    public Transform Parent;

    private MWorld _world;
    private bool _hammerSetIsComplete;
    private List<VHammer> _hammers;

    public void ConfigVHammerWorld(MWorld world)
    {
        _world = world;
        WorldTitle.text = Localization.Get(_world.Name);

        var totalInventory = PFPlayerData.GetAllItemsOfClass("hammer");

        // Starts true, and any hammer missing from the inventory clears it; a world with no
        // hammers therefore counts as complete.
        _hammerSetIsComplete = true;
        //Load Hammers
        if (_hammers != null)
        {
            for (int i = 0; i < _hammers.Count; i++)
            {
                // Tiles go back to the pool rather than being destroyed, so later configurations
                // can reuse them.
                ObjectPool.Instance.PoolObject(_hammers[i].gameObject);
            }
            _hammers.Clear();
        }
        else
        {
            _hammers = new List<VHammer>();
        }

        for(int i = 0; i < _world.Hammers.Length; i++)
        {
            var hammerId = _world.Hammers[i];
            var hammerModel = SPlayfab.GetHammerModel(hammerId.ToString());
            var prefab = ObjectPool.Instance.GetObjectForType(HammerBundle, HammerPrefab);
            // Assigning transform.parent keeps the world position, which can change the local
            // scale, so the scale is reset to one on the next line.
            prefab.transform.parent = Parent;
            prefab.transform.localScale = Vector3.one;
            var vHammer = prefab.GetComponent<VHammer>();
            vHammer.ConfigVHammer(hammerModel, hammerId);
            // Uses the same inventory snapshot and ItemId-to-id string match that the tile itself
            // uses, so the set check agrees with the tiles' locked state.
            var itemInstance = totalInventory.Where(x => x.ItemId == hammerId.ToString()).FirstOrDefault();
            if(itemInstance == null)
            {
                _hammerSetIsComplete = false;
            }
            _hammers.Add(vHammer);
        }

        //Set Bonus
        if(_hammerSetIsComplete)
        {
            BonusIcon.sprite = SAssetBundles.LoadBonusIcon(world.SetBonus.GetBonusName());
            // Localization keys come from the world name: a world named "w1" reads "w1_bonus" and
            // "w1_bonusDescription", or "w1_bonus_locked" and "w1_bonusDescription_locked" when
            // the set is incomplete.
            BonusTitle.text = Localization.Get(string.Format("{0}_bonus", _world.Name));
            BonusDescription.text = Localization.Get(string.Format("{0}_bonusDescription", _world.Name));
        }
        else
        {
            BonusIcon.sprite = SAssetBundles.LoadBonusIcon("lock");
            BonusTitle.text = Localization.Get(string.Format("{0}_bonus_locked", _world.Name));
            BonusDescription.text = Localization.Get(string.Format("{0}_bonusDescription_locked", _world.Name));
        }
    }

}
