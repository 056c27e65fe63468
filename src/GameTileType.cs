/// <summary>
/// Tile kinds; Host.Rows turns their order into the letters W, B, G and X.
/// </summary>
public enum GameTileType
{
	WhiteTile,
	BlackTile,
	TappedTile,
	TrapTile
}
