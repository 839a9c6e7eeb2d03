/*
 * Base of everything saved on the device for offline play (title data, catalogs, inventory,
 * player data). PFHelpers writes and reads these with Midelio.Serializer, which needs each saved
 * class, and every class it holds, marked [Serializable].
 */
using System;

[Serializable]
public abstract class MidelioSerializableObject
{
}
