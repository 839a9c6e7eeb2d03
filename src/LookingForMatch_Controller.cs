/*
 * Simulates matchmaking: on enable it reports state 0, then reports state 1 three seconds later;
 * disabling resets the state and cancels the pending report.
 */
using UnityEngine;

public class LookingForMatch_Controller : MonoBehaviour
{
    private int _state;

    void OnEnable()
    {
        Matchmaking_Events.StateChanged(_state);

        Invoke("MatchFound", 3f);
    }

    private void OnDisable()
    {
        _state = 0;
        CancelInvoke("MatchFound");
    }

    void MatchFound()
    {
        _state = 1;
        Matchmaking_Events.StateChanged(_state);
    }
}
