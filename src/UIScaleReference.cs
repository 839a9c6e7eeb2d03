/*
 * What a UI element's percentages are measured against: the whole screen or its parent's rect.
 */
public enum UIScaleReference
{
    Screen,
    Parent
}
