/*
 * Builds a strip of selectable tabs from a prefab and keeps the created instances in a pool, so
 * later calls reuse them. Each tab has an "UnSelect" child with the click button and a "Select"
 * child, and the two are shown in turn. InitData fills and positions the tabs and wires each
 * button to TagClick. TagClick swaps the shown children and the draw order, repositions the tabs
 * when isNterval is set, and then reports the change through the stored callback. The Init*PageTag
 * wrappers only choose a fixed step between tabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class PageTagManager : MonoSwitch
{
    /// <summary>
    /// Step between tabs; tab i sits at offest * i, plus the size already used by earlier tabs when
    /// isNterval is set.
    /// </summary>
    Vector2 offest;
    /// <summary>
    /// When true, tab positions come from ReSetTagPos and depend on the size of each tab's shown
    /// child, not only on the fixed step.
    /// </summary>
    public bool isNterval = false;
    /// <summary>
    /// Running total of the sizes of the tabs already placed; ReSetTagPos rebuilds it on each pass.
    /// </summary>
    Vector2 ntervalOffest;

    /// <summary>
    /// Receives the new index, the newly shown tab and the previous tab; the previous tab is null
    /// when called during InitData.
    /// </summary>
    Action<int, GameObject, GameObject> callback;
    public Action<int, GameObject> OnInitTagCallback;
    int nowselectIndex;
    public bool needInitCallBack = false;
    /// <summary>
    /// When false, a list holding a single tag hides the whole strip instead of showing one tab.
    /// </summary>
    bool justOneShow = false;

    public string IconAtlasPath;
    public string IconAtlasMatPath;

    /// <summary>
    /// Pool of tab instances, where entry i is tag i; entries beyond the current list are hidden
    /// but never destroyed.
    /// </summary>
    List<GameObject> tpyeArry = new List<GameObject>();

    public override void OnAwake()
    {
        base.OnAwake();
        // Runs in Awake, so it replaces any value assigned to this field in the inspector.
        IconAtlasPath = "Ui/TagIcon/TagIcon2_RGB";
    }


    /// <summary>
    ///标签一样
    /// </summary> 
    public void InitData(List<string> _tagNameList, Action<int, GameObject, GameObject> _callback, GameObject tagPref, Vector2 _offest, int selectIndex = 0, bool _justOneShow = false, string _AtlasPath = "Ui/TagIcon/TagIcon2_RGB")
    {
        // Passes null icon lists, so every tab takes the empty-icon path in SetNorTagIcon.
        InitData(_tagNameList, null, null, _callback, tagPref, _offest, selectIndex, _justOneShow, _AtlasPath);
    }

    /// <summary>
    ///不同的标签
    /// </summary> 
    public void InitData(List<string> _tagNameList, List<string> _tagNorIconList, List<string> _tagSelectIconList, Action<int, GameObject, GameObject> _callback, GameObject tagPref, Vector2 _offest, int selectIndex = 0, bool _justOneShow = false, string _AtlasPath = "Ui/TagIcon/TagIcon2_RGB")
    {
        // Without a prefab, the child "Pref" is used as the template and hidden so it does not
        // show as a tab itself.
        if (tagPref == null)
        {
            tagPref = transform.Find("Pref").gameObject;
            tagPref.SetActive(false);
        }
        if (_tagNameList == null || _tagNameList.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        justOneShow = _justOneShow;
        // A single tag hides the strip; when needInitCallBack is set, index 0 is still reported,
        // with null objects.
        if (justOneShow == false && _tagNameList != null && _tagNameList.Count == 1)
        {
            gameObject.SetActive(false);
            if (_callback != null && needInitCallBack)
            {
                _callback.Invoke(0, null, null);
            }
            return;
        }
        if (gameObject.activeInHierarchy == false) gameObject.SetActive(true);
        // Keeps the selection in range, e.g. selectIndex 5 with 3 tags becomes 2.
        nowselectIndex = Mathf.Clamp(selectIndex, 0, _tagNameList.Count - 1);
        callback = _callback;
        offest = _offest;
        int i = 0;
        for (; i < _tagNameList.Count; i++)
        {
            // A new tab is made when the pool is too short or when its entry has been destroyed.
            if (i + 1 > tpyeArry.Count || tpyeArry[i] == null)
            {
                GameObject _obj = GameObject.Instantiate(tagPref);
                _obj.SetActive(true);
                // The name is the index that the click handler parses back, so renaming a tab
                // changes what TagClick receives.
                _obj.name = i.ToString();
                _obj.transform.SetParent(transform);
                // When appending, Count equals i, so each new tab moves to sibling 0 and is drawn
                // behind the tabs made before it.
                _obj.transform.SetSiblingIndex(tpyeArry.Count - i);
                if (i + 1 > tpyeArry.Count)
                {
                    tpyeArry.Add(_obj);
                }
                else
                {
                    tpyeArry[i] = _obj;
                }
            }

            GameObject itemCell = tpyeArry[i];
            if (itemCell.activeSelf == false) itemCell.SetActive(true);
            RectTransform itemCell_Tran = itemCell.GetComponent<RectTransform>();
            RectTransform itemUnSelect_Tran = itemCell_Tran.Find("UnSelect").GetComponent<RectTransform>();
            RectTransform itemSelect_Tran = itemCell_Tran.Find("Select").GetComponent<RectTransform>();
            var hitBox = itemUnSelect_Tran.GetComponent<AorButton>();
            // A fresh event drops listeners left by an earlier InitData or SetTagEvent.
            hitBox.onClick = new Button.ButtonClickedEvent();
            hitBox.onClick.AddListener(() =>
            {
                TagClick(GameUtils.Str2Int(itemCell.name));
            });

            itemUnSelect_Tran.Find("Text").GetComponent<Text>().text = _tagNameList[i];
            itemSelect_Tran.Find("Text").GetComponent<Text>().text = _tagNameList[i];
            SetTagShow(itemCell, nowselectIndex == i);
            // With isNterval set, positioning waits for ReSetTagPos at the end, once every tab's
            // shown state is known.
            if (isNterval == false)
            {
                itemCell_Tran.localScale = Vector3.one;
                itemCell_Tran.anchoredPosition = offest * i;
            }

            // Only the selected tab is reported during setup, and only when needInitCallBack is
            // set.
            if (needInitCallBack && i == nowselectIndex)
            {
                if (callback != null)
                {
                    callback.Invoke(i, itemCell, null);
                }
            }

            string curtagNorIconKey = null;
            // Icon lists may be shorter than the name list; tags past their end get a null key.
            if (_tagNorIconList != null && _tagNorIconList.Count > i)
            {
                curtagNorIconKey = _tagNorIconList[i];
            }

            SetNorTagIcon(itemUnSelect_Tran, curtagNorIconKey, _AtlasPath);

            string curtagSelectIconKey = null;
            if (_tagSelectIconList != null && _tagSelectIconList.Count > i)
            {
                curtagSelectIconKey = _tagSelectIconList[i];
            }

            SetNorTagIcon(itemSelect_Tran, curtagSelectIconKey, _AtlasPath);

            if (OnInitTagCallback != null)
            {
                OnInitTagCallback(i, itemCell);
            }
        }

        // i continues from the tag count, so leftover pool entries are hidden, e.g. a pool of 5
        // with 3 tags hides entries 3 and 4.
        for (; i < tpyeArry.Count; i++)
        {
            tpyeArry[i].SetActive(false);
        }

        ReSetTagPos();
    }



    /// <summary>
    /// Looks for an "Icon" child as an AorImage first, then as an AorRawImage; it is used for both
    /// selected and unselected states.
    /// </summary>
    void SetNorTagIcon(RectTransform _Tran, String path, String _AtlasPath = null)
    {
        var _Image = GameUtils.GetChild<AorImage>(_Tran.gameObject, "Icon", false);
        if (_Image != null)
        {
            if (string.IsNullOrEmpty(path))
            {
                _Image.LoadImage(null, null, null, "");
            }
            else
            {
                // A null atlas path falls back to IconAtlasPath; the loaded image is resized to
                // its native size.
                _Image.LoadImage
                    (_AtlasPath == null ? IconAtlasPath : _AtlasPath, path, (image) => { image.SetNativeSize(); }, IconAtlasMatPath);
            }
        }
        else
        {
            var _RawImage = GameUtils.GetChild<AorRawImage>(_Tran.gameObject, "Icon", false);
            if (_RawImage != null)
            {
                // The raw image path ignores the atlas path.
                _RawImage.LoadImage(path, (image) => { image.SetNativeSize(); }, "");
            }
        }
    }

    public void TagClick(int dex)
    {
        // Clicking the tab that is already selected neither changes anything nor fires the
        // callback.
        if (nowselectIndex == dex)
        {
            return;
        }

        int oldIndex = nowselectIndex;
        GameObject _nowSelectObj = tpyeArry[oldIndex];
        // Puts the old tab back at the slot its index implies, e.g. 4 tabs with old index 1 gives
        // sibling 2; the new tab is then drawn on top.
        _nowSelectObj.transform.SetSiblingIndex(tpyeArry.Count - 1 - oldIndex);
        SetTagShow(_nowSelectObj, false);

        nowselectIndex = dex;
        GameObject sele_tagOBj = tpyeArry[nowselectIndex];
        sele_tagOBj.transform.SetAsLastSibling();
        SetTagShow(sele_tagOBj, true);
        ReSetTagPos();
        if (callback != null)
        {
            callback.Invoke(nowselectIndex, sele_tagOBj, _nowSelectObj);
        }
    }

    void SetTagShow(GameObject _obj, bool isSelect)
    {
        if (_obj == null)
            return;

        // The "UnSelect" child stays active while the tab is not selected, and the "Select" child
        // while it is.
        Transform selectShow = _obj.transform.Find("UnSelect");
        Transform unSelectShow = _obj.transform.Find("Select");

        selectShow.gameObject.SetActive(!isSelect);
        unSelectShow.gameObject.SetActive(isSelect);
    }



    /// <summary>
    /// Places tabs in sequence, e.g. step (5,0), widths 120 for Select and 100 for UnSelect, tab 0
    /// selected: positions 0, 125 and 230.
    /// </summary>
    void ReSetTagPos()
    {
        if (isNterval == false)
            return;
        ntervalOffest = new Vector2();
        // Covers every pool entry, hidden ones too; they come after the active tabs, so the active
        // positions are unaffected.
        for (int i = 0; i < tpyeArry.Count; i++)
        {
            RectTransform tran = tpyeArry[i].GetComponent<RectTransform>();
            tran.localScale = Vector3.one;
            RectTransform showRectTran;
            string childName = i == nowselectIndex ? "Select" : "UnSelect";
            showRectTran = tran.Find(childName).GetComponent<RectTransform>();
            tran.anchoredPosition = offest * i + ntervalOffest;

            // The size is added along x when the step moves along x, and along y otherwise.
            if (offest.x != 0)
            {
                ntervalOffest.x += showRectTran.sizeDelta.x;
            }
            else
            {
                ntervalOffest.y += showRectTran.sizeDelta.y;
            }
        }
    }

    [Obsolete("旧版UI参数")]
    public void InitLeftPageTag(List<string> _tagNameList, Action<int, GameObject, GameObject> _callback, int index = 0, bool jestOneShow = false)
    {
        Vector2 offset = new Vector2(0, -86);
        if (index < 0) index = 0;
        InitData(_tagNameList, _callback, null, offset, index, jestOneShow);
    }

    public void InitLeftPageTag_V2(List<string> _tagNameList, Action<int, GameObject, GameObject> _callback, int index = 0, bool jestOneShow = false)
    {
        Vector2 offset = new Vector2(0, -100);
        if (index < 0) index = 0;
        InitData(_tagNameList, _callback, null, offset, index, jestOneShow);
    }

    [Obsolete("旧版UI参数")]
    public void InitTopPageTag(List<string> _tagNameList, Action<int, GameObject, GameObject> _callback, int index = 0, bool jestOneShow = false)
    {
        // isNterval stays true for any later InitData call on this component.
        isNterval = true;
        Vector2 offset = new Vector2(5, 0);
        if (index < 0) index = 0;
        InitData(_tagNameList, _callback, null, offset, index, jestOneShow);
    }

    public void InitTopPageTag_V2(List<string> _tagNameList, Action<int, GameObject, GameObject> _callback, int index = 0, bool jestOneShow = false)
    {
        Vector2 offset = new Vector2(126, 0);
        if (index < 0) index = 0;
        InitData(_tagNameList, _callback, null, offset, index, jestOneShow);
    }

    public void InitTopPageTag_135V2(List<string> _tagNameList, Action<int, GameObject, GameObject> _callback, int index = 0, bool jestOneShow = false)
    {
        Vector2 offset = new Vector2(135, 0);
        if (index < 0) index = 0;
        InitData(_tagNameList, _callback, null, offset, index, jestOneShow);
    }

    public List<GameObject> GetTagObjects()
    {
        // Returns the live pool list, including hidden entries.
        return tpyeArry;
    }

    public void SetTagEvent(int tagIndex, Action action)
    {
        if (tpyeArry.Count <= tagIndex)
        {
            return;
        }

        var obj = tpyeArry[tagIndex];
        var button = GameUtils.GetChild<AorButton>(obj, "UnSelect", true);

        // Replaces the tab's TagClick listener, so clicking this tab runs only the action and no
        // longer changes the selection; a later InitData puts TagClick back.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            action();
        });
    }
}
