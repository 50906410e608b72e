/*
 * Contract with two callbacks, one for a remote trigger and one for its reversal.
 */
using UnityEngine;

public interface IRemoteTrigger
{
    void onRemoteTrigger();
    void onRemoteUnTrigger();
}
