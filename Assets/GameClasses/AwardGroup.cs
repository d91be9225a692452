using UnityEngine;

/// <summary>
/// One award shown in an award window: the award, its item, the item's sort order (ItemConfig.sort) and the
/// transform (and its position) of the icon that shows it.
/// </summary>
public class AwardGroup
{
    public AwardData ThisAwardData;
    public ItemData ThisItemData;
    public int ThisSortID;
    public Transform ThisTransform;
    public Vector3 ThisTransformPosition;

    /// <summary>
    /// The item and its sort order are read once here. data's item must have baseData, or
    /// construction throws.
    /// </summary>
    public AwardGroup(AwardData data)
    {
        ThisAwardData = data;
        ThisItemData = data.GetItemData;
        ThisSortID = ThisItemData.baseData.sort;
    }
}
