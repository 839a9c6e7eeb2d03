/*
 * The layer added on top of a map hexagon's terrain, one per Hexagon setter: roads, decorations,
 * a treasure, cliffs, a base or an overlay; NONE for a bare hexagon.
 */
public enum TerrainExtra
{
    NONE,
    ROADS,
    DECORATIONS,
    TREASURE,
    CLIFFS,
    BASE,
    OVERLAY
}
