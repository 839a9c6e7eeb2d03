// Cast to and from MWorldProgress.State: a new world starts at 0 (it can be bought) and
// CPlayerProgress.UnlockWorld sets 1; a bought world both unlocks its levels (UNLOCKED) and
// is played (PLAYABLE), so both names read that one state.
public enum WorldState
{
    UNLOCKABLE = 0,
    UNLOCKED = 1,
    PLAYABLE = UNLOCKED
}

// MWorldProgress.State is an int and SPlayfab compares it with this directly.
public static class EWorldProgressState
{
    public const int Open = (int)WorldState.UNLOCKED;
}
