/*
 * Holds the hammers picked as upgrade food, up to one per child card of this object. Every add or
 * remove redraws the children in order. The first children show the picked hammers, with removal
 * as their click handler, and the rest show empty slots. Each pick remembers the card it came
 * from, so removing it restores that card with DeselectForUpgrade.
 */
using Midelio;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HammerFoodSlot
{
    public Hammer_Instance instance;
    public HammerCardUI ui;
}

public class HammerFoodGrid : MonoBehaviour
{
    private int _maxAmountOfHammers;
    private List<HammerFoodSlot> _hammersForUpgrade;

    void Awake()
    {
        _hammersForUpgrade = new List<HammerFoodSlot>();
        _maxAmountOfHammers = this.transform.childCount;
        UpdateGridChilds();
    }

    public bool AddHammer(HammerCardUI cardUI, Hammer_Instance instance)
    {
        // Rejects a pick when every slot is full or the same instance object is already in; with 3
        // children, a fourth add returns false.
        if (_hammersForUpgrade.Count < _maxAmountOfHammers && _hammersForUpgrade.Where(x => x.instance == instance).Count() == 0)
        {
            _hammersForUpgrade.Add(new HammerFoodSlot() { instance = instance, ui = cardUI });
            UpdateGridChilds();
            return true;
        }
        return false;
    }

    public bool RemoveHammer(Hammer_Instance instance)
    {
        var foodSlot = _hammersForUpgrade.Where(x => x.instance == instance).FirstOrDefault();
        if (foodSlot != null)
        {
            _hammersForUpgrade.Remove(foodSlot);
            UpdateGridChilds();
            foodSlot.ui.DeselectForUpgrade();
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Matches the card click handler signature, so a grid card removes its hammer when clicked;
    /// only the instance is used.
    /// </summary>
    public void RemoveHammer(HammerCardUI ui, Hammer_Instance instance)
    {
        RemoveHammer(instance);
    }

    private void UpdateGridChilds()
    {
        int counter = 0;
        for (int i = 0; i < this.transform.childCount; i++)
        {
            if (counter < _hammersForUpgrade.Count)
            {
                this.transform.GetChild(i).GetComponent<HammerCardUI>().ConfigHammerCardUI(_hammersForUpgrade[counter].instance,RemoveHammer);
            }
            else
            {
                this.transform.GetChild(i).GetComponent<HammerCardUI>().ConfigHammerCardUI(null, null);
            }
            counter++;
        }
    }

    public List<Hammer_Instance> GetFood()
    {
        var result = new List<Hammer_Instance>();
        foreach(var f in _hammersForUpgrade)
        {
            result.Add(f.instance);
        }
        return result;
    }

    internal void Clear()
    {
        // Iterates over a copy, because RemoveHammer changes the list and a foreach over the list
        // itself would throw.
        var food = GetFood();
        foreach(var hi in food)
        {
            RemoveHammer(hi);
        }
    }
}
