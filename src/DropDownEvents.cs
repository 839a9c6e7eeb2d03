/*
 * Broadcasts dropdown item selections to all subscribers and does nothing when none are
 * subscribed.
 */
using System;

public static class DropdownEvents
{
    public static Action<string, string, object> OnSelectedValue;

    public static void SelectedValue(string dropdownKey, string key, object value)
    {
        OnSelectedValue?.Invoke(dropdownKey, key, value);
    }
}
