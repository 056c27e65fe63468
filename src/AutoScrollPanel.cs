using UnityEngine;

//Extension to UICenterOnChild
public class AutoScrollPanel : MonoBehaviour {
	
	/// <summary>
	/// currentItem counts disabled children too, matching childCount and GetChild below.
	/// </summary>
	int currentItem; //current item in grid being focused on (including disabled items)
	
	Transform lastTarget = null;
	
	UIGrid grid;
	UIWrapContent wrapContent;
	UICenterOnChild centerOnChild;
	UIPanel scrollPanel;

	public float autoscrollDelay;
	float elapsedTime;

	// Use this for initialization
	void Start () {
		currentItem = 0;
		
		grid = GetComponentInChildren<UIGrid>();
		// Without the required children the script disables itself, so Update never runs with them
		// unset.
		if (grid == null) {
			Debug.Log ("Expecting a grid as a child");
			enabled = false;
			return;
		}
		
		//Get a reference to the UICenterOnChild we need
		centerOnChild = GetComponentInChildren<UICenterOnChild>();
		if (centerOnChild == null) {
			Debug.Log ("Expecting a UICenterOnChild as a child");
			enabled = false;
			return;
		}

		scrollPanel = GetComponent<UIPanel>();

		wrapContent = GetComponentInChildren<UIWrapContent>();

		elapsedTime = 0.0f;
		lastTarget = null;
	}
	
	// Update is called once per frame
	void Update () {
		if (centerOnChild.centeredObject.transform != lastTarget) {
			// A centred child other than the last target, as after a drag, restarts the timer at
			// -2. The next auto scroll then waits two seconds beyond autoscrollDelay.
			lastTarget = centerOnChild.centeredObject.transform;

			//Reset Time
			elapsedTime = -2;

			//Check if we found the target. Shouldnt fail but is just in case
			int childIndex = PBInfo.IndexOfChild(grid.transform, lastTarget);
			if (childIndex != -1) {
				currentItem = childIndex;
			} else {
				Debug.Log ("Cant find " + lastTarget.name + " in " + grid.name);
			}
		}

		elapsedTime += Time.deltaTime;
		if (elapsedTime >= autoscrollDelay) {
			elapsedTime = 0;
			
			//Scroll to the next child in the grid
			currentItem = (currentItem+1)%grid.transform.childCount;
			Transform newTarget = grid.transform.GetChild(currentItem);
			
			centerOnChild.CenterOn(newTarget);
			lastTarget = newTarget;
		}

		// Cell width snaps between 800 and 1000 at a panel width of 800. Testing the current width
		// means Reposition runs only when the band changes. wrapContent item size is kept equal to
		// the cell width.
		if (scrollPanel.width > 800 && grid.cellWidth <= 800) {
			grid.cellWidth = 1000;
			if (wrapContent != null) {
				wrapContent.itemSize = (int)grid.cellWidth;
			}
			grid.Reposition();
		} else if (scrollPanel.width <= 800 && grid.cellWidth > 800) {
			grid.cellWidth = 800;
			
			if (wrapContent != null) {
				wrapContent.itemSize = (int)grid.cellWidth;
			}
			grid.Reposition();
		}
	}
}
