/*
 * Shows one first-occupation award entry as a title and up to three icon-and-count slots, taken in
 * order from grid children named "1" to "3".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.App;

public class OccupyAwardItem : MonoSwitch
{
	Text descTitle;
	Transform gridTrans;
	List<AorRawImage> icons;
	List<Text> nums;

	public override void OnAwake()
	{
		base.OnAwake();
		descTitle = transform.Find("Title").GetComponent<Text>();
		gridTrans = transform.Find("Grid");
		icons = new List<AorRawImage>();
		nums = new List<Text>();
		for (int i = 1; i <= 3; i++)
		{
			Transform t = gridTrans.Find(i.ToString());
			icons.Add(t.Find("Icon").GetComponent<AorRawImage>());
			nums.Add(t.Find("Num").GetComponent<Text>());
		}
	}

	public void ShowItem(KeyValuePair<string, List<AwardData>> keyValueList)
	{
		descTitle.text = keyValueList.Key;
		// Slot i shows the i-th award's alpha icon and count; awards past the third are not shown.
		for (int i = 0; i < 3; i++)
		{
			if (i < keyValueList.Value.Count)
			{
				ItemData itemD = keyValueList.Value[i].GetItemData;
				icons[i].LoadImage(itemD.baseData.alphaIcon);
				nums[i].text = itemD.count.ToString();
			}
		}
	}
}
