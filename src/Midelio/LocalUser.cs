/*
 * Serializable local profile; Name starts as "Lost Pirate", with Level and Xp at zero.
 */
using System;

namespace Midelio
{
    [Serializable]
    public class LocalUser
    {
        public int ID;
        public string Name = "Lost Pirate", Country, CountryCode, FacebookID, OnesignalID;
        public string Email;
    
        public int Level, Xp;
    }
}
