/*
 * Finds the child transform named ItemPref once during initialization and keeps it privately.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;

public class PropertyPanel : MonoSwitch
{
    private Transform mItemPref;
    protected override void Initialization()
    {
        base.Initialization();

        mItemPref = transform.Find("ItemPref");
    }

}
