/*
 * When triggered, ends scoring for the level, reports its score and level time to LevelManager as
 * completed, and loads the stats scene, passing 4f and true.
 */
using UnityEngine;

public class TriggerEndLevel : TriggeredByPlayer 
{
    #region protected methods

    protected override void OnTrigger()
    {
        base.OnTrigger();

        PublicVars.instance.Score.EndLevel();
        
        LevelManager.instance.SendLevelStats(PublicVars.instance.Score.Score, PublicVars.instance.Score.LevelTime, true);

        LevelManager.instance.LoadStatScene(4f, true);
    }

    #endregion
}
