/*
 * Stores a dropdown's key-to-label pairs and the selected key. It listens on the shared
 * DropdownEvents channel, so a click on any item carrying this dropdown's DropdownKey updates the
 * selection and may close the dropdown. Reads return the label for the selected key, or null when
 * nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Dropdown : MonoBehaviour
{
    public Dictionary<string, string> Data;
    private string _selectedKey;

    [Header("General Look")]
    [Tooltip("Maximum height of the dropdown")]
    public float MaxHeight = 250;
    
    private Transform _grid;
    public Transform _scrollViewPanel;

    private bool _isOpen = false;

    [Header("Configuration")]
    public string DropdownKey = "MyDropdown";

    public bool CloseAfterSelection = true;

    public Image ArrowSpriteRenderer;
    public Sprite ArrowUp;
    public Sprite ArrowDown;

    [Header("Items")]
    [Tooltip("Must have DropdownItem script")]
    public GameObject ItemPrefab;

    public string SelectedValueString => GetSelectedItem();

    #region Unity Lifecycle
    void Awake()
    {

    }

    void OnEnable()
    {
        DropdownEvents.OnSelectedValue += ValueSelected;
    }

    void OnDisable()
    {
        DropdownEvents.OnSelectedValue -= ValueSelected;
    }
    #endregion

    private void ValueSelected(string ddownkey, string key, object value)
    {
        // Items of every dropdown share one event, so this key filter keeps selections separate;
        // keys missing from Data are ignored as well.
        if (!DropdownKey.Equals(ddownkey)) return;
        
        if (!Data.ContainsKey(key))
        {
            return;
        }
        
        _selectedKey = key;

        if (CloseAfterSelection)
        {
            CloseDropDown();
        }

    }

    public virtual void Config(Dictionary<string, string> data, string startingValue)
    {
        Data = data;
        _selectedKey = startingValue;
        _grid = _scrollViewPanel.GetComponentInChildren<LayoutGroup>(true).transform;

        foreach (var pair in Data)
        {
            var item = Instantiate(ItemPrefab, _grid);
            item.GetComponent<DropdownItem>().Config(DropdownKey, pair.Key, pair.Value);
        }

        ResizePanel();
        CloseDropDown();
    }

    void ResizePanel()
    {
        // The panel grows with its items up to MaxHeight; past that the items scroll.
        var itemHeight = ItemPrefab.GetComponent<RectTransform>().sizeDelta.y;
        var panel = (RectTransform)_scrollViewPanel;
        panel.sizeDelta = new Vector2(panel.sizeDelta.x, Mathf.Min(MaxHeight, itemHeight * Data.Count));
    }

    public virtual void Add(string key, string value)
    {
        if (Data == null)
        {
            Data = new Dictionary<string, string>();
        }

        // Dictionary.Add throws on a duplicate key.
        Data.Add(key, value);
    }

    public virtual string GetValue(string key)
    {
        // Returns null when the key is null, or Data has not been created yet or lacks the key, so
        // SelectedValueString is null before any selection.
        if (key != null && Data != null && Data.ContainsKey(key))
        {
            return Data[key];
        }
        return null;
    }

    public virtual string GetSelectedItem()
    {
        return GetValue(_selectedKey);
    }

    public virtual void SelectItem(string key)
    {
        // Stores the key without checking Data, unlike selections that arrive through the event.
        _selectedKey = key;
    }

    public virtual void OpenDropdown()
    {
        _isOpen = true;
        _scrollViewPanel.gameObject.SetActive(true);
        ArrowSpriteRenderer.sprite = ArrowUp;
    }

    public virtual void CloseDropDown()
    {
        _isOpen = false;
        _scrollViewPanel.gameObject.SetActive(false);
        ArrowSpriteRenderer.sprite = ArrowDown;
    }

    public virtual void ToggleDropDown()
    {
        if (_isOpen)
        {
            CloseDropDown();
        }
        else
        {
            OpenDropdown();
        }
    }

}
