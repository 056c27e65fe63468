/*
 * Builds a tunnel of WallLength rows on Start. Each row has four walls of TilesPerWall tiles, and
 * one random tile per row is black. Only the tiles at the end of the list, which form the
 * last-built row, start active. When something sets advanceTile, Update slides every tile one
 * TileSize along -z over a few frames. It then recycles the end row to z = 0 at the front of the
 * list, activates the next row and blackens one random tile in the recycled row.
 */
using UnityEngine;
using System.Collections.Generic;

public class BendyGameTunnel : MonoBehaviour
{
	public const int TilesPerWall		= 2;
	public const int WallLength			= 15;
	public const float TileSize			= 4.0f;
	public const int TileWalls			= 4;
	public const float TileMoveSpeed	= 10.0f;

	public GameObject bendyTile;
	public Transform tileHolder;
	public UILabel infoLabel;

	public bool advanceTile		= false;
	public bool isAdvancing 	= false;

	public List<BendyGameTile> tiles;
	/// <summary>
	/// Euler rotation for each wall index j; Start pairs each entry with the matching position case
	/// in its switch.
	/// </summary>
	public readonly Vector3[] directions = {

			new Vector3(90, 0, 0),
			new Vector3(0,-90, 0),
			new Vector3(-90, -90, 0),
			new Vector3(0, 90, 0)
	};

	/// <summary>
	/// Lerp fraction of the current one-tile step, from 0 to 1; it is reset to 0 when a step
	/// completes.
	/// </summary>
	float elapsedTime = 0.0f;

	void Start()
	{
		tiles = new List<BendyGameTile>();

		for (int i = 0; i < WallLength; i++) 
		{
			for (int j = 0; j < TileWalls; j++)
			{
				for (int k = 0; k < TilesPerWall; k ++)
				{
					BendyGameTile tileInstance = NGUITools.AddChild(tileHolder.gameObject, bendyTile)
						.AddMissingComponent<BendyGameTile>();

					tileInstance.transform.localScale = bendyTile.transform.localScale;
					tileInstance.transform.eulerAngles = directions[j];

					tileInstance.setTileType(GameTileType.WhiteTile);

					switch (j) 
					{
						case 0:
						tileInstance.transform.localPosition = new Vector3(k * TileSize, 0, -i * TileSize);
						break;

						case 1:
						tileInstance.transform.localPosition = new Vector3(- TileSize/2.0f, 2.0f + k*TileSize, -i * TileSize);
						break;

						case 2:
						tileInstance.transform.localPosition = new Vector3(k * TileSize, 8.0f, -i * TileSize);
						break;

						case 3:
						tileInstance.transform.localPosition = new Vector3(6.0f, 2.0f + k*TileSize, -i * TileSize);
						break;						
					}

					tiles.Add(tileInstance);

					tileInstance.startPosition = tileInstance.transform.localPosition;
				}
				
			}

			// The index is counted back from the end of the list, so it only ever picks one of the
			// 8 tiles just added for row i.
			int blackTileIdx = UnityEngine.Random.Range(0, TilesPerWall*TileWalls);
			tiles[tiles.Count - 1 - blackTileIdx].setTileType(GameTileType.BlackTile);
		}

		// The last 8 tiles are the row built last, at z = -(15-1)*4 = -56, so only that row can be
		// tapped at first.
		for (int i = 0; i < TilesPerWall*TileWalls; i++)
		{
			tiles[tiles.Count - 1 - i].isActive = true;
		}
		elapsedTime  = 0.0f;
	}

	void Update()
	{		
		if (advanceTile)
		{
			isAdvancing = true;
			Vector3 shift = new Vector3(0.0f, 0.0f, -1*TileSize);

			// With TileMoveSpeed 10, a step finishes in about 0.1 s. Vector3.Lerp clamps t at 1,
			// so overshooting never moves a tile past the shift.
			elapsedTime += Time.deltaTime * TileMoveSpeed;

			foreach (BendyGameTile tile in tiles)
			{
				tile.transform.localPosition = Vector3.Lerp(tile.startPosition, tile.startPosition + shift, elapsedTime);

				// Saving the finished position makes the next step's Lerp start from there.
				if (elapsedTime >= 1.0f)
				{
					tile.startPosition = tile.transform.localPosition;
				}
			}		 

			infoLabel.text = "Shift: " + elapsedTime.ToString("0.000");

			if (elapsedTime >= 1.0f)
			{
				elapsedTime = 0.0f;

				// Each pass rotates the list by one, moving the last tile to the front. Index
				// Count-1-8 therefore walks back through the whole preceding row, so 8 passes
				// activate that row and recycle the end row.
				for (int i = 0; i < TilesPerWall*TileWalls; i ++)
				{
					BendyGameTile lastTile = tiles[tiles.Count - 1];

					tiles[tiles.Count -1 - TilesPerWall*TileWalls].isActive = true;

					lastTile.isActive = false;
					lastTile.setTileType(GameTileType.WhiteTile);

					lastTile.startPosition = lastTile.transform.localPosition;
					// Every other row has moved one TileSize further along -z, so z = 0 is the
					// free front slot.
					lastTile.startPosition.z = 0.0f;

					lastTile.transform.localPosition = lastTile.startPosition;

					tiles.Remove(lastTile);
					tiles.Insert(0, lastTile);	

				}
				int blackTileIdx = UnityEngine.Random.Range(0, TilesPerWall*TileWalls);
				tiles[blackTileIdx].setTileType(GameTileType.BlackTile);

				advanceTile = false;
				isAdvancing = false;
			}
		}
	}
}
