/// <summary>
/// Three music player formats, with Vinyl as the default value 0.
/// </summary>
public enum MusicPlayers
{
	Vinyl,
	Cassette,
	CD
}
