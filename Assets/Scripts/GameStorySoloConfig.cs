/*
 * Read-only list of story item ids.
 */
using YoukiaCore;
using UnityEngine;


public class GameStorySoloConfig: Config
{
	public readonly long[] StoryItemList;
}
