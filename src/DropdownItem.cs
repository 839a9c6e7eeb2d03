/*
 * One dropdown entry. Config stores the owning dropdown key, the item key and the value, and shows
 * the value on a child label. A click broadcasts all three through DropdownEvents.
 */
using UnityEngine;
using TMPro;

public class DropdownItem : MonoBehaviour
{
    private string _dropdownKey;
    private string _key;
    private string _value;
    private TextMeshProUGUI _lbl;
    

    void Awake()
    {
        _lbl = GetComponentInChildren<TextMeshProUGUI>();
    }

    public void Config(string ddownkey, string key, string value)
    {
        _dropdownKey = ddownkey;
        _key = key;
        _value = value;
        
        if (_lbl != null)
        {
            _lbl.text = value;
        }
    }

    void OnClick() //Called via UI Button
    {
        DropdownEvents.SelectedValue(_dropdownKey,_key, _value);
    }
}
