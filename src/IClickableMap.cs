// CCamera calls it on the map object a tap hits.
public interface IClickableMap
{
    void OnClick();
}
