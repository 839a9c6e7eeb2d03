/*
 * The layer added on top of a map hexagon's terrain (Hexagon.Extras); NONE for a bare hexagon.
 */
public enum TerrainExtra
{
    NONE
}
