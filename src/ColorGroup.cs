/*
 * Colors its two triangle sprites with this group's colors. When its toggle turns on, it pushes
 * the three colors into GameTunnel's static colors, recolors tiles and saves the selection; the
 * object name is cut to two characters.
 */
using UnityEngine;

public class ColorGroup : MonoBehaviour 
{
	public Color whiteColor;
	public Color blackColor;
	public Color grayColor;
	public UISprite blackTriangle;
	public UISprite whiteTriangle;

	void Start () 
	{
		blackTriangle.color = blackColor;
		whiteTriangle.color = whiteColor;

		if (name.Length > 2) 
		{
			name = name.Substring(0, 2);
		}
	}

	public void onSelected()
	{
		if (UIToggle.current.value)
		{
			GameTunnel.BlackColor = blackColor;
			GameTunnel.WhiteColor = whiteColor;
			GameTunnel.GrayColor = grayColor;
			GameTunnel.UpdateTileColor();
			ColorSwatchControl.SaveSelectedGroup();

			if (name.Length > 2) 
			{
				name = name.Substring(0, 2);
			}
		}
	}
}
