/*
 * A tunnel tile whose color follows GameTunnel's static colors by tile type, and which reacts to
 * clicks while active. A click checks tunnel state and records the first tap. A black tile then
 * either turns gray (quick tap mode) or requests a tunnel advance, while a non-black tap after the
 * first ends the game. Each handled tap adds the tunnel's touchTile object as a child.
 */
using UnityEngine;
using System.Collections;

public class GameTile : MonoBehaviour 
{
	public GameTileType tileType;
	public Vector3 startPosition;
	public bool isActive;

	GameTunnel gameTunnel;
	bool stopColorBounce 	= false;

	void Start()
	{
		gameTunnel = NGUITools.FindInParents<GameTunnel>(gameObject);

		if (gameTunnel == null) 
		{
			Debug.Log("Can't find gameTunnel!");
		}
	}

	public void setTileType(GameTileType newType)
	{
		tileType = newType;

		// Renderers with several materials only get material 1 recolored, leaving material 0
		// unchanged.
		if (renderer.materials.Length > 1)
		{
			// child multi-materials		
			if (newType == GameTileType.BlackTile)
			{
				renderer.materials[1].color = GameTunnel.BlackColor;
			}
			else if (newType == GameTileType.TappedTile)
			{
				renderer.materials[1].color = GameTunnel.GrayColor;
			}
			else
			{
				renderer.materials[1].color = GameTunnel.WhiteColor;
			}
		}
		else
		{
			if (newType == GameTileType.BlackTile)
			{
				renderer.material.color = GameTunnel.BlackColor;
			}
			else if (newType == GameTileType.TappedTile)
			{
				renderer.material.color = GameTunnel.GrayColor;
			}
			else
			{
				renderer.material.color = GameTunnel.WhiteColor;
			}
		}
	}

	/// <summary>
	/// Ping-pongs alpha between its start and targetAlpha, spending duration per leg. A stop
	/// request restores the original alpha; deactivation leaves the current alpha.
	/// </summary>
	IEnumerator BounceAlpha(float duration, float targetAlpha)
	{
		stopColorBounce = false;

		Color c 		= renderer.material.color;
		float elapsedTime 	= 0.0f;
		float startAlpha 	= c.a;
		float originalAlpha = c.a;

		while (!stopColorBounce && isActive) 
		{
			while (elapsedTime <= duration) 
			{
				c.a = Mathf.Lerp(startAlpha, targetAlpha, elapsedTime/duration);
				renderer.material.color = c;
				
				yield return null;
				
				if (stopColorBounce || !isActive) 
				{
					if (!isActive) 
					{
						break;
					}
					
					c.a = originalAlpha;
					renderer.material.color = c;
					break;
				}
				
				elapsedTime += Time.deltaTime;
			}
			
			// Swapping the endpoints makes the next leg fade back the other way.
			float tmp = startAlpha;
			
			startAlpha 	= targetAlpha;
			targetAlpha = tmp;
			elapsedTime = 0.0f;
		}
	}

	public void tapThisTile()
	{
		advanceTile();
	}

	void advanceTile()
	{
		if (gameTunnel == null) { return; }

		if (tileType == GameTileType.BlackTile)
		{
			if (gameTunnel.quickTapMode)
			{
				setTileType(GameTileType.TappedTile);
				AudioManager.PlaySFX(TunnelMainPanel.FX_DING, 0.5f, 0f);
			}
			else
			{
				gameTunnel.advanceTile = true;
				
			}
			isActive = false;
		}
		else if (!gameTunnel.isFirstTap)
		{
			gameTunnel.gameOver = true;
			gameTunnel.levelFailed = true;

			if (GameTunnel.handleGameOver != null)
			{
				GameTunnel.handleGameOver();
			}
		}

		NGUITools.AddChild(gameObject, gameTunnel.touchTile);
	}

	void OnMouseDown()
	{
		// Taps are ignored on inactive tiles, after game over, and while the tunnel advances
		// unless quick tap mode is on.
		if (!isActive || ((gameTunnel.isAdvancing && !gameTunnel.quickTapMode) || gameTunnel.gameOver))
		{
			return;
		}

		if (gameTunnel != null)
		{

			// Later taps clear isFirstTap, so advanceTile can then fail the level.
			if (!gameTunnel.didTap)
			{
				gameTunnel.didTap = true;
				gameTunnel.isFirstTap = true;

				gameTunnel.firstTap(this);
			}
			else
			{
				gameTunnel.isFirstTap = false;
			}
		}

		advanceTile();
	}
}
