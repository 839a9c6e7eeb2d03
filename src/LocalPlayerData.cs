/*
 * The player's data saved on the device: PlayerData holds the whole key/record dictionary as
 * JSON text.
 */
using System;

[Serializable]
public class LocalPlayerData : MidelioSerializableObject
{
    public string PlayerData;
}
