/*
 * Fills one collection cell for either a hero config or an equipment config through its ItemPref,
 * greying it when not yet collected. OnAwake caches the child widgets, so it must have run before
 * any Init or Clear call. Hero cells load the country flag and soldier-type sprites, while
 * treasure cells hide both icons. ClearHeroItem empties the data, the images and the click
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.layout;


public class IllustrateViewItem : MonoSwitch
{
    AorImage mCountry;

    ItemPref mRoleItemPref;

    GameObject mIsNewHint;

    AorImage mSoidierType;

    public override void OnAwake ()
    {
        base.OnAwake();

        mCountry             = transform.Find("Country").GetComponent<AorImage>();
        mSoidierType         = transform.Find("SoldierType").GetComponent<AorImage>();
        mRoleItemPref        = gameObject.transform.GetComponent<ItemPref>();
        mIsNewHint           = transform.Find("IsNewHint").gameObject;
    }

    public void InitHeroItem(bool _IsHasCollect, bool _IsNewGet, RoleConfig data, YoukiaCore.CallBack callBack)
    {
        mRoleItemPref.SetData (data, false, false);
        mRoleItemPref.ShowName (true, false, null);
        mRoleItemPref.SetItemGray (!_IsHasCollect);

        mIsNewHint.SetActive      (false);
        // The new hint shows only for an item that is both collected and newly obtained; an
        // uncollected item never shows it.
        if (_IsHasCollect && _IsNewGet)
        {
            mIsNewHint.SetActive  (true);
        }

        // The flag sprite is resized to its native size once it has loaded.
        mCountry.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetCountryFlagSpriteName((PlayerCountry)data.country), (AorImage sprite) => {
            sprite.SetNativeSize ();
        });
        mSoidierType.LoadImage("Ui/Common_New/Common_New_RGB", GameUtils.GetSoldierTypeSpriteName(data.commanderType), null);

        // The click is wrapped so a null callback does nothing.
        mRoleItemPref.SetClick(delegate(GameObject _GameObject){
            if (callBack != null)
            {
                callBack ();
            }
        }, true);
    }

    public void InitTreasureItem(bool _IsHasCollect, bool _IsNewGet, EquipConfig data, YoukiaCore.CallBack callBack)
    {
        mRoleItemPref.SetData (data, false, false);
        mRoleItemPref.ShowName (true, false, null);
        mRoleItemPref.SetItemGray (!_IsHasCollect);

        mIsNewHint.SetActive      (false);
        if (_IsHasCollect && _IsNewGet)
        {
            mIsNewHint.SetActive (true);
        }

        // Equipment has no country or soldier type, so both icons are hidden.
        mCountry.gameObject.SetActive         (false);
        mSoidierType.gameObject.SetActive     (false);

        mRoleItemPref.SetClick(delegate(GameObject _GameObject){
            if (callBack != null)
            {
                callBack ();
            }
        }, true);
    }
    
    /// <summary>
    /// Nulls the data, both images and the click, so a reused cell keeps nothing from its last
    /// item.
    /// </summary>
    public void ClearHeroItem()
    {
        mRoleItemPref.SetData (null, true);

        mCountry.LoadImage         (null, null, null);
        mSoidierType.LoadImage     (null, null, null);
        mRoleItemPref.SetClick     (null, false);
    }
}
