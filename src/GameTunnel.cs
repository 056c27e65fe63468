/*
 * Builds a square tunnel out of rings of tiles and steps it forward one tile length at a time.
 * resetTunnel fills tiles with 15 rings of 8 tiles, one ring after another, so the last 8 entries
 * form the ring furthest along the direction of travel. Each ring gets one random black tile. When
 * advanceTile is set, Update slides every tile over several frames, then moves the ring it passed
 * back to the far end, or drops that ring once the tunnel is ending. It also keeps the time, step
 * and life counts for the current GameMode, and reports endings and bonuses through the static
 * handleGameOver and handleBonusTime callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameTunnel : MonoBehaviour
{
	public delegate void HandleGameOver();
	
	public const int TilesPerWall = 2;
	
	public const int WallLength = 15;
	
	public const float TileSize = 4.0f;
	
	public const int TileWalls = 4;
	
	public const int TunnelLength = 35;
	
	public const int LongestRunTime = 30;
	
	public const int BonusStepCount = 20;
	
	public const float InitialQuickSpeedMult = 0.125f;
	
	public const int InitialQuickLifeCount = 3;
	
	public const float BonusTimeAdd = 5.0f;
	
	public const float TileMoveSpeed = 10.0f;
	
	public static HandleGameOver handleGameOver;
	public static System.Action<float> handleBonusTime;
	
	public GameObject whiteTile;
	public GameObject touchTile;
	public GameObject backWall;

	public Camera tunnelCamera;
	public Transform tileHolder;
	public UILabel infoLabel;
	public UILabel timeLabel;
	
	public bool forceAdvance = false;
	
	public Color blackColor;
	public Color whiteColor;
	public Color grayColor;
	
	[HideInInspector]
	public bool infiniteMode = false;
	[HideInInspector]
	public bool demoMode = false;
	
	[HideInInspector]
	public bool advanceTile = false, isAdvancing = false;
	[HideInInspector]
	public bool gameOver = false, levelFailed = false;
	
	[HideInInspector]
	public GameTunnel.GameMode gameMode;
	
	[HideInInspector]
	public bool didTap = false, isFirstTap = false;
	
	[HideInInspector]
	public bool quickTapMode = false;
	private float quickTapSpeedMult;

	public enum GameMode
	{
		FastestRun,
		LongestRun,
		QuickTaps,
		ResultsPage,
		TitlePage,
		Count
	}

	public List<GameTile> tiles;
	
	private float elapsedTime = 0.0f;
	
	public int steppedTiles = 0;
	
	public float gameTime = 0.0f;
	
	public float bonusTimeAdd = 0.0f;
	
	private float lastBonusTime = 0.0f;
	
	private bool didStart = false;
	
	private bool tunnelEnding = false;
	
	public readonly Vector3[] directions = { new Vector3(90.0f, -90.0f, 0.0f),
											new Vector3(0.0f, -90.0f, 0.0f),
											new Vector3(-90.0f, -90.0f, 0.0f),
											new Vector3(0.0f, 90.0f, 180.0f)
										   };
	
	private Vector3 endWallPosition;

	public static Color BlackColor
	{
		get { return instance.blackColor; }
		set { instance.blackColor = value; }
	}
	public static Color WhiteColor
	{
		get { return instance.whiteColor; }
		set { instance.whiteColor = value; }
	}
	public static Color GrayColor
	{
		get { return instance.grayColor; }
		set { instance.grayColor = value; }
	}

	/// <summary>
	/// Set by the first GameTunnel to wake. The static colour properties and UpdateTileColor act on
	/// that object only.
	/// </summary>
	private static GameTunnel instance = null;
	
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}
	
	// Use this for initialization
	private void Start ()
	{
		// resetTunnel can call Start before Unity does. The flag stops the handler from being
		// subscribed twice and the list from being created again.
		if (didStart)
		{
			return;
		}

		didStart = true;
	
		gameMode = GameTunnel.GameMode.TitlePage;
	
		tiles = new List<GameTile>();
		
		PBInfo.onOrientationChanged += orientationChanged;
		
		resetTunnel();
	}
	
	private void OnDestroy()
	{
		PBInfo.onOrientationChanged -= orientationChanged;
	}
	
	public static void UpdateTileColor()
	{
		instance.updateTileColor();
	}
	
	/// <summary>
	/// Re-applies each tile's current type without changing the type itself.
	/// </summary>
	private void updateTileColor()
	{
		foreach (GameTile gt in tiles)
		{
			gt.setTileType(gt.tileType);
		}
	}

	public void resetTunnel()
	{
		if (!didStart)
		{
			Start();
		}
		
		foreach (GameTile gt in tiles)
		{
			if (gt != null)
			{
				Destroy(gt.gameObject);
			}
		}
		
		tiles.Clear();
		
		// Ring i sits at z = -i * TileSize, so ring 0 is at the far end at z 0 and ring 14 is at z
		// -56. Here j picks the wall and k picks the tile on that wall.
		for (int i = 0; i < GameTunnel.WallLength; i++)
		{
			for (int j = 0; j < GameTunnel.TileWalls; j++)
			{
				for (int k = 0; k < GameTunnel.TilesPerWall; k++)
				{
					GameTile gt = NGUITools.AddMissingComponent<GameTile>(NGUITools.AddChild(tileHolder.gameObject, whiteTile));
					gt.transform.localScale = whiteTile.transform.localScale;
					gt.transform.eulerAngles = directions[j];
			
					gt.setTileType(GameTileType.WhiteTile);
				
					// The floor (j 0) is at y 0 and the ceiling (j 2) at y 8, with tiles at x 0
					// and 4. The sides (j 1 and 3) are at x -2 and x 6, with tiles at y 2 and 6.
					switch (j)
					{
					case 0:
						gt.transform.localPosition = new Vector3(k * TileSize,
												 			 0.0f,
													  		 -i * TileSize);
						break;
					case 1:
						gt.transform.localPosition = new Vector3(-2.0f,
												 			 2.0f + k * TileSize,
													  		 -i * TileSize);
														  
						break;
					case 2:
						gt.transform.localPosition = new Vector3(k * TileSize,
												 			 TileSize * 2.0f,
													  		 -i * TileSize);
						break;
					case 3:
						gt.transform.localPosition = new Vector3(TileSize * 1.5f,
												 			 2.0f + k * TileSize,
													  		 -i * TileSize);
						break;
					}
				
					tiles.Add(gt);
					gt.startPosition = gt.transform.localPosition;
				}
			}
		
			// The ring just built is the last 8 entries, so Count - 1 - tileRand, with tileRand
			// from 0 to 7, lands in that ring.
			int tileRand = Random.Range(0, GameTunnel.TilesPerWall * GameTunnel.TileWalls);
		
			tiles[tiles.Count - 1 - tileRand].setTileType(GameTileType.BlackTile);
		}
		
		// The title page leaves isActive as it is. Quick taps make every tile tappable, and the
		// other modes make only the 8 tiles of the last ring tappable.
		if (gameMode != GameTunnel.GameMode.TitlePage)
		{
			if (gameMode == GameTunnel.GameMode.QuickTaps)
			{
				for (int i = 0; i < tiles.Count; i++)
				{
					tiles[i].isActive = true;
				}
			}
			else
			{
				for (int i = 0; i < GameTunnel.TilesPerWall * GameTunnel.TileWalls; i++)
				{
					tiles[tiles.Count - 1 - i].isActive = true;
				}
			}
		}
		
		elapsedTime = 0.0f;
		
		if (gameMode == GameMode.LongestRun)
		{
			gameTime = GameTunnel.LongestRunTime;
		}
		else
		{
			gameTime = 0.0f;
		}
		
		// In quick-tap games steppedTiles holds the remaining lives, starting at 3, instead of a
		// step count.
		if (gameMode != GameMode.QuickTaps)
		{
			steppedTiles = 0;
			infoLabel.text = "Step: " + steppedTiles;
		}
		else
		{
			steppedTiles = GameTunnel.InitialQuickLifeCount;
			updateLifeCount();
		}
		
		lastBonusTime = 0.0f;
		
		tunnelEnding = false;
		gameOver = false;
		levelFailed = false;
		isAdvancing = false;
		advanceTile = false;
		quickTapMode = false;
		isFirstTap = true;
		didTap = false;
		
		quickTapSpeedMult = GameTunnel.InitialQuickSpeedMult;
		
		// The back wall is centred in the cross-section at (2, 4, -2) and sized 8 by 8 to cover
		// it. endWallPosition is its lerp start once the tunnel is ending.
		endWallPosition = backWall.transform.localPosition = new Vector3(TileSize / 2.0f, GameTunnel.TileSize, -TileSize / 2.0f);
		backWall.transform.localScale = new Vector3(TileSize * 2.0f, TileSize * 2.0f, 1.0f);
		
		orientationChanged();
	}
	
	/// <summary>
	/// Fits the tunnel camera into a centred square viewport whose side is the shorter side of the
	/// main camera. For a full-screen main camera on 1920 by 1080, maxSide is 1080, width 0.5625,
	/// height 1, x 0.21875 and y 0.
	/// </summary>
	private void orientationChanged()
	{
		tunnelCamera.aspect = 1.0f;
		
		float maxSide = Mathf.Min(Camera.main.pixelWidth, Camera.main.pixelHeight);
		
		Rect cameraRect = tunnelCamera.rect;
		
		cameraRect.width = maxSide / Screen.width;
		cameraRect.height = maxSide / Screen.height;
		
		cameraRect.x = (Camera.main.rect.width - cameraRect.width) / 2.0f;
		cameraRect.y = (Camera.main.rect.height - cameraRect.height) / 2.0f;
		
		tunnelCamera.rect = cameraRect;
	}
	
	private void updateLifeCount(bool didDecrement = false)
	{
		infoLabel.text = "Lives: " + steppedTiles;
		
		if (!didDecrement)
		{
			return;
		}
	}
	
	/// <summary>
	/// Every black tile that comes after the tapped one in the list becomes TappedTile. A tile that
	/// is not in the list changes nothing.
	/// </summary>
	public void firstTap(GameTile gt)
	{
		if (gt.tileType == GameTileType.BlackTile)
		{
			int indexOf = tiles.IndexOf(gt);
			
			if (indexOf >= 0)
			{
				for (int i = indexOf + 1; i < tiles.Count; i++)
				{
					if (tiles[i].tileType == GameTileType.BlackTile)
					{
						tiles[i].setTileType(GameTileType.TappedTile);
					}
				}
			}
		}
	}

	private void Update()
	{
		// After game over, only demo mode keeps the tunnel moving.
		if (gameOver && !demoMode)
		{
			return;
		}

		// Demo and forced advances tap the black tile of the last ring. isAdvancing blocks this
		// until the current step finishes.
		if (demoMode || forceAdvance)
		{
			if (!isAdvancing)
			{
				forceAdvance = false;
		
				for (int i = 0; i < GameTunnel.TilesPerWall * GameTunnel.TileWalls; i++)
				{
					if (tiles[tiles.Count - 1 - i].tileType == GameTileType.BlackTile)
					{
						tiles[tiles.Count - 1 - i].tapThisTile();
						break;
					}
				}
			}
		}
		else if (quickTapMode && !isAdvancing)
		{
			// Quick-tap play advances without any taps, starting a new step as soon as the last
			// one ends.
			advanceTile = true;
		}
		

		// Longest Run counts down from 30 while didTap is set and ends the game at zero. The other
		// modes count up from zero instead.
		if (gameMode == GameTunnel.GameMode.LongestRun)
		{
			if (didTap)
			{
				gameTime -= Time.deltaTime;
			}

			if (gameTime <= 0.0f)
			{
				gameTime = 0.0f;
				gameOver = true;
				
				if (handleGameOver != null)
				{
					handleGameOver();
				}

				return;
			}
		}
		else
		{
			if (didTap)
			{
				gameTime += Time.deltaTime;
			}
		}
		
		timeLabel.text = "Time: " + gameTime.ToString("N2").PadLeft(6);
		
		if (advanceTile)
		{
			isAdvancing = true;
			
			Vector3 advancement = new Vector3(0.0f, 0.0f, -GameTunnel.TileSize);
			
			// elapsedTime is the fraction of the step done, from 0 to 1. Per second it grows by 10
			// normally (a step takes 0.1 s), by 2.5 in demo mode (0.4 s), and by 10 *
			// quickTapSpeedMult in quick taps, which is 1.25 at the start (0.8 s).
			if (demoMode)
			{
				elapsedTime += Time.deltaTime * TileMoveSpeed / GameTunnel.TileSize;
			}
			else if (quickTapMode)
			{
				elapsedTime += Time.deltaTime * TileMoveSpeed * quickTapSpeedMult;
			}
			else
			{
				elapsedTime += Time.deltaTime * TileMoveSpeed;
			}
			
			foreach (GameTile gt in tiles)
			{
				// Lerp clamps elapsedTime to 1, so on the last frame each tile lands exactly one
				// TileSize further along -z, and that spot becomes its new startPosition.
				gt.transform.localPosition = Vector3.Lerp(gt.startPosition, gt.startPosition + advancement, elapsedTime);
				
				if (elapsedTime >= 1.0f)
				{
					gt.startPosition = gt.transform.localPosition;
				}
			}
			
			// Once the tunnel is ending, the back wall moves with the tiles instead of staying
			// put.
			if (tunnelEnding)
			{
				backWall.transform.localPosition = Vector3.Lerp(endWallPosition, endWallPosition + advancement, elapsedTime);
				
				if (elapsedTime >= 1.0f)
				{
					endWallPosition = backWall.transform.localPosition;
				}
			}
			
			if (elapsedTime >= 1.0f)
			{
				if (!quickTapMode)
				{
					steppedTiles++;
					infoLabel.text = "Step: " + steppedTiles;
				}
				
				//Quick taps
				if (quickTapMode && (gameTime - lastBonusTime) >= TileMoveSpeed)
				{
					// A quick-tap bonus is due once gameTime is 10 past the last bonus. Each bonus
					// adds a life and raises the speed by 0.03125 while the speed is under 0.75,
					// so from 0.125 it reaches 0.75 after 20 raises.
					if (quickTapSpeedMult < (1.0f - (GameTunnel.InitialQuickSpeedMult * 2.0f)))
					{
						quickTapSpeedMult += GameTunnel.InitialQuickSpeedMult / 4.0f;
					}
					
					lastBonusTime = gameTime;
					steppedTiles++;
					
					updateLifeCount();
					AudioManager.PlaySFX(TunnelMainPanel.FX_BONUSTIMEADDED, 0.5f, 0.0f);
					
					if (handleBonusTime != null)
					{
						handleBonusTime(0.0f);
					}
				}

				// In Longest Run, every 20th step adds 1 second to gameTime and 4 to bonusTimeAdd,
				// and passes 5 to handleBonusTime.
				if (!demoMode &&
					(steppedTiles % GameTunnel.BonusStepCount == 0) &&
					gameMode == GameTunnel.GameMode.LongestRun)
				{
					bonusTimeAdd += GameTunnel.BonusTimeAdd - 1.0f;
					gameTime += 1.0f;
					
					AudioManager.PlaySFX(TunnelMainPanel.FX_BONUSTIMEADDED, 0.5f, 0.0f);
					
					if (handleBonusTime != null)
					{
						handleBonusTime(GameTunnel.BonusTimeAdd);
					}
				}
				
				if (!demoMode && !quickTapMode)
				{
					AudioManager.PlaySFX(TunnelMainPanel.FX_DING, 0.25f, 0.0f);
				}
				
				// With 15 rings, and tunnelEnding set from step 21 onward, steps 21 to 34 each
				// drop one ring. One ring is left when step 35 ends the game.
				if (steppedTiles >= GameTunnel.TunnelLength && !infiniteMode)
				{
					elapsedTime = 0.0f;
					
					advanceTile = false;
					
					gameOver = true;
					
					if (handleGameOver != null)
					{
						handleGameOver();
					}
					
					return;
				}
			
				if (!infiniteMode && steppedTiles > GameTunnel.BonusStepCount)
				{
					tunnelEnding = true;
				}

				elapsedTime = 0.0f;
				
				// Moves the last ring, the one just passed, to z 0 one tile at a time. Each pass
				// removes the current last tile, so the index Count - 1 - 8 walks back through the
				// ring before it and activates all 8 of its tiles.
				for (int i = 0; i < GameTunnel.TilesPerWall * GameTunnel.TileWalls; i++)
				{
					GameTile gt = tiles[tiles.Count - 1];
                    
					if (!demoMode && !quickTapMode)
					{ 
						tiles[tiles.Count - 1 - (GameTunnel.TilesPerWall * GameTunnel.TileWalls)].isActive = true;
					}
				
					if (!quickTapMode)
					{
						gt.isActive = false;
					}
					else
					{
						gt.isActive = true;
					}

					// In quick taps, a tile that is still black when it is recycled costs a life.
					// Losing the last life ends the game.
					if (quickTapMode &&
						didTap &&
						gt.tileType == GameTileType.BlackTile)
					{
						steppedTiles--;
						updateLifeCount(true);
						AudioManager.PlaySFX(TunnelMainPanel.FX_TIMETICK, 0.5f, 0.0f);
						
						if (steppedTiles == 0)
						{
							gameOver = true;
							
							if (handleGameOver != null)
							{
								handleGameOver();
							}
						}
					}
					
					gt.setTileType(GameTileType.WhiteTile);
					
					gt.startPosition = gt.transform.localPosition;
					gt.startPosition.z = 0.0f;
					gt.transform.localPosition = gt.startPosition;
					
					tiles.Remove(gt);
				
					if (!tunnelEnding)
					{
						tiles.Insert(0, gt);
					}
				}

				// The reinserted ring is now the first 8 entries, so a tileRand from 0 to 7 puts
				// its black tile there.
				if (!tunnelEnding)
				{
					int tileRand = Random.Range(0, GameTunnel.TilesPerWall * GameTunnel.TileWalls);
		
					tiles[tileRand].setTileType(GameTileType.BlackTile);
				}
				
				advanceTile = false;
				isAdvancing = false;
			}
		}
	}
}
