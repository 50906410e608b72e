/*
 * Holds a song's intro and loop clips and its artist and song names; MenuToggleSong reads the
 * names.
 */
using UnityEngine;

public class MusicDTO : MonoBehaviour {
	
	public AudioClip MusicIntro;
	public AudioClip MusicLoop;

	public string ArtistName;
	public string SongName;
}
