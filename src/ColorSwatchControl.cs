/*
 * Remembers which swatch toggle is switched on across sessions. The static save calls store the
 * active toggle's index in colorGroups to PlayerPrefs, and Start reads it back and switches that
 * toggle on.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorSwatchControl : MonoBehaviour
{
	private const string kSelectedSwatch = "kSS1996";
	
	public List<UIToggle> colorGroups;

	private static ColorSwatchControl instance = null;

	// Use this for initialization
	void Awake ()
	{
		if (instance == null)
		{
			instance = this;
		}
	}
	
	void Start()
	{
		loadSelectedGroup();
	}

	public static void SaveSelectedGroup()
	{
		instance.saveSelectedGroup();
	}

	public static void ResetToZero()
	{
		instance.colorGroups[0].value = true;
		instance.saveSelectedGroup();
	}

    void saveSelectedGroup()
    {
    	UIToggle selectedGroup = UIToggle.GetActiveToggle(colorGroups[0].group);

    	int selectedIndex = colorGroups.IndexOf(selectedGroup);
    	
    	PlayerPrefs.SetInt(kSelectedSwatch, selectedIndex);
    	
    	PlayerPrefs.Save();
    }
    
    void loadSelectedGroup()
    {
    	int selectedIndex = PlayerPrefs.GetInt(kSelectedSwatch, 0);
    	
    	// A stored index at or past the end of the list is ignored, so the toggles stay as they
    	// are.
    	if (selectedIndex < colorGroups.Count)
    	{
   			colorGroups[selectedIndex].value = true;
   		}
    }
}
