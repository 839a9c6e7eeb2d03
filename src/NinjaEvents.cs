/*
 * Static relay for ninja hits; NinjaWasHit invokes the event only when it has subscribers.
 */
using UnityEngine;

public static class NinjaEvents {

	public static System.Action<Ninja> OnNinjaWasHit;

    public static void NinjaWasHit(Ninja ninja) {
        if(OnNinjaWasHit != null) {
            OnNinjaWasHit.Invoke(ninja);
        }
    }
}
