// Hexagon.SetOverlay(int) reads hard : 1, soft : 2, nothing : 3.
public enum OverlayValues
{
    HARD = 1,
    SOFT = 2,
    DISABLED = 3
}
