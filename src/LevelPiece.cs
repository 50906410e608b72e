/*
 * Exposes a level's serialized bounds and leaderboard id read-only, and registers the level as
 * PublicVars' current level on Start.
 */
using UnityEngine;

public class LevelPiece : MonoBehaviour 
{
	[SerializeField] private Vector2 levelBounds;
	[SerializeField] private string leaderboardID;

	public Vector2 LevelBounds
	{
		get { return levelBounds; }
	}

	public string LeaderboardId
	{
		get { return leaderboardID; }
	}

	// Use this for initialization
	void Start () 
	{
		PublicVars.instance.CurrentLevel = this;

	}

}
