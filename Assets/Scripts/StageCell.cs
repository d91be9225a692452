/*
 * Drives one cell of a hero rise-stage view as a plain class. The constructor caches the cell's
 * child objects, and the other methods toggle state markers and load particle effects beneath
 * them. Each effect is loaded only while its holder has no children. It is then parented at local
 * z -10 with unit scale and added to HeroWindowRiseStage.EffectTransformList. RefreshStageCell
 * does nothing until ShowRedPoint has supplied role data.
 */
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.events;
using YoukiaUnity.Resource;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using FrameWork;

class StageCell
{
    /// <summary>
    /// The stage cell id matched against the role data and against update lists. Set it before
    /// refreshing.
    /// </summary>
    private long m_stageCellSid;
    private RoleData m_roleData;
    private GameObject m_obj;
    private AorRawImage m_icon;
    private Text m_name;
    private Text m_desc;
    private RedPointPref m_redPoint;
    private GameObject m_CanRiseStage;
    private GameObject m_CanRiseStageEffect;
    private GameObject m_CanActive;
    private GameObject m_CanActiveEffect;
    private GameObject m_CanAdd;
    private GameObject m_ShowActiveEffect;
    private GameObject m_Actived;

    public StageCell(GameObject obj)
    {
        m_obj = obj;
        m_icon = m_obj.transform.Find("icon").GetComponent<AorRawImage>();
        m_name = m_obj.transform.Find("root/name").GetComponent<Text>();
        m_desc = m_obj.transform.Find("root/desc").GetComponent<Text>();
        // The red point child is optional. Every other path below is required, because Find is
        // followed directly by .gameObject.
        var redPoint = m_obj.transform.Find("RedPointPref");
        if (null != redPoint)
        {
            m_redPoint = redPoint.GetComponent<RedPointPref>();
        }
        m_CanRiseStage = m_obj.transform.Find("CanRiseStage").gameObject;
        m_CanRiseStageEffect = m_obj.transform.Find("CanRiseStage/CanRiseStageEffect").gameObject;
        m_CanActive = m_obj.transform.Find("CanActive").gameObject;
        m_CanActiveEffect = m_obj.transform.Find("CanActive/CanActiveEffect").gameObject;
        m_CanAdd = m_obj.transform.Find("CanAdd").gameObject;
        m_ShowActiveEffect = m_obj.transform.Find("ShowActive/ShowActiveEffect").gameObject;
        m_Actived = m_obj.transform.Find("Actived").gameObject;
    }

    public void Close()
    {

    }

    public void SetStageCellSid(long sid)
    {
        m_stageCellSid = sid;
    }

    /// <summary>
    /// Once the image has loaded, the icon is grayed unless actived. canActive shows the add and
    /// can-activate markers and loads their effect.
    /// </summary>
    public void InitView(string icon, string name, string desc, string[][] Attribute, bool canActive = false, bool actived = false)
    {
        m_icon.LoadImage(icon, (img) => { m_icon.SetGray(!actived); });
        m_name.text = name;
        m_desc.text = desc;

        m_CanAdd.SetActive(canActive);
        m_CanActive.SetActive(canActive);

        if (canActive == true)
        {
            // A holder that already has children already has its effect, so repeated calls do not
            // stack instances.
            if (m_CanActiveEffect.transform.childCount.Equals(0) == true)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/wujiang_effect/wujiang_xingge_effect",
               (obj) =>
               {
                   if (obj == null)
                   {
                       return;
                   }

                   // The load finishes later. Unity's overloaded == reports a destroyed holder as
                   // null, and the loaded instance is then destroyed instead of being parented.
                   if (this == null || m_CanActiveEffect == null)
                   {
                       GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                       return;
                   }

                   var model = obj as FrameWork.FResourceRefKeeper;

                   HeroWindowRiseStage.EffectTransformList.Add(model.transform);

                   model.transform.SetParent(m_CanActiveEffect.transform);
                   model.transform.localPosition = new Vector3(0f, 0f, -10f);
                   model.transform.localScale = Vector3.one;
               });
            }
        }
    }

    /// <summary>
    /// Switches the cell to its rise-stage look: the text root is hidden and the texts are cleared.
    /// The icon is grayed unless rising is possible; when it is, the icon gets a full white tint
    /// and the rise effect.
    /// </summary>
    public void CanRiseStage(bool canRiseStage)
    {
        m_obj.transform.Find("root").gameObject.SetActive(false);
        m_CanAdd.SetActive(canRiseStage);
        m_CanRiseStage.SetActive(canRiseStage);
        m_icon.SetGray(!canRiseStage);

        if (canRiseStage == true)
        {
            m_icon.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }
        m_name.text = "";
        m_desc.text = "";

        if (canRiseStage == true)
        {
            if (m_CanRiseStageEffect.transform.childCount.Equals(0) == true)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/wujiang_effect/wujiang_xingge_effect",
              (obj) =>
              {
                  if (obj == null)
                  {
                      return;
                  }

                  if (this == null || m_CanRiseStageEffect == null)
                  {
                      GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                      return;
                  }

                  var model = obj as FrameWork.FResourceRefKeeper;

                  HeroWindowRiseStage.EffectTransformList.Add(model.transform);

                  model.transform.SetParent(m_CanRiseStageEffect.transform);
                  model.transform.localPosition = new Vector3(0f, 0f, -10f);
                  model.transform.localScale = Vector3.one;
              });
            }
        }
    }

    /// <summary>
    /// Each image under qualityBG loads, from the same atlas, the sprite named by the quality's
    /// background prefix followed by the child's own name. The child names therefore choose the
    /// sprite variant.
    /// </summary>
    public void SetBack(int quality)
    {
        string atlasPath = "Ui/QualityAtlas/QualityAtlas_RGB";

        Transform backTrans = m_obj.transform.Find("qualityBG");

        List<AorImage> colorBootleneck = new List<AorImage>();
        for (int i = 0; i < backTrans.childCount; i++)
        {
            colorBootleneck.Add(backTrans.GetChild(i).GetComponent<AorImage>());
        }

        for (int i = 0; i < colorBootleneck.Count; i++)
        {
            string outFrame = "";

            outFrame = ItemPrefBase.GetPropItemBgName(quality);
            outFrame += colorBootleneck[i].name;

            colorBootleneck[i].LoadImage(atlasPath, outFrame);
        }
    }

    /// <summary>
    /// Keeps the role data for RefreshStageCell. The cell must have a RedPointPref child, since
    /// m_redPoint is used without a check.
    /// </summary>
    public void ShowRedPoint(RoleData data, long sid)
    {
        m_roleData = data;
        m_redPoint.InitHeroRiseStage_StageCell(data, sid);
    }

    /// <summary>
    /// Recomputes the can-activate markers and their effect from the stored role data for this
    /// cell's sid.
    /// </summary>
    public void RefreshStageCell()
    {
        if (m_roleData != null)
        {
            bool canActiveStageCell = m_roleData.CanActiveStageCell(m_stageCellSid);
            m_CanAdd.SetActive(canActiveStageCell);
            m_CanActive.SetActive(canActiveStageCell);

            if (canActiveStageCell == true)
            {
                if (m_CanActiveEffect.transform.childCount.Equals(0) == true)
                {
                    YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/wujiang_effect/wujiang_xingge_effect",
                   (obj) =>
                   {
                       if (obj == null)
                       {
                           return;
                       }

                       if (this == null || m_CanActiveEffect == null)
                       {
                           GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                           return;
                       }

                       var model = obj as FrameWork.FResourceRefKeeper;

                       HeroWindowRiseStage.EffectTransformList.Add(model.transform);

                       model.transform.SetParent(m_CanActiveEffect.transform);
                       model.transform.localPosition = new Vector3(0, 0, -10f);
                       model.transform.localScale = Vector3.one;
                   });
                }
            }

            // The activated state also comes from the role data, so one refresh updates both
            // markers.
            ShowActived(m_roleData.IsStageCellActived(m_stageCellSid));
        }
    }

    /// <summary>
    /// Event handler in which args[0] is a list of stage cell sids. A cell whose sid is in the list
    /// shows a one-off burst effect, and any other cell hides that holder.
    /// </summary>
    public void RoleStageCellUpdate(params object[] args)
    {
        if (args == null)
        {
            return;
        }
        // A non-null args must carry a List<long> first, because sids is used without a null
        // check.
        List<long> sids = args[0] as List<long>;
        var isShow = sids.Contains(m_stageCellSid);

        // Stops before touching the holder if it has been destroyed.
        if (this == null || null == m_ShowActiveEffect)
        {
            return;
        }

        m_ShowActiveEffect.SetActive(isShow);

        if (isShow == true)
        {
            if (m_ShowActiveEffect.transform.childCount.Equals(0) == true)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/wujiang_effect/wujiangjihuobao_effect",
                       (obj) =>
                       {
                           if (obj == null)
                           {
                               return;
                           }

                           if (this == null || m_ShowActiveEffect == null)
                           {
                               GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                               return;
                           }

                           var model = obj as FrameWork.FResourceRefKeeper;

                           HeroWindowRiseStage.EffectTransformList.Add(model.transform);

                           model.transform.SetParent(m_ShowActiveEffect.transform);
                           model.transform.localPosition = new Vector3(0, 0, -10f);
                           model.transform.localScale = Vector3.one;


                           // The burst is destroyed after 1.5 seconds. That empties the holder, so
                           // the next matching update loads it again.
                           TimerManager.AddTimer(1.5f, () =>
                           {
                               if (this != null && null != model)
                               {
                                   GameObject.Destroy(model.gameObject);
                               }
                           });
                       });
            }
        }
    }

    /// <summary>
    /// 是否已激活
    /// </summary>
    /// <param name="actived"></param>
    public void ShowActived(bool actived)
    {
        // Persistent effect for activated cells. Once loaded it stays under m_Actived, so hiding
        // and showing the cell again reuses it.
        m_Actived.SetActive(actived);

        if (actived == true)
        {
            if (m_Actived.transform.childCount.Equals(0) == true)
            {
                YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Effect/Ui_effect/wujiang_effect/wujiang_shenxingchixu_effect",
                       (obj) =>
                       {
                           if (obj == null)
                           {
                               return;
                           }

                           if (this == null || m_Actived == null)
                           {
                               GameObject.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                               return;
                           }

                           var model = obj as FrameWork.FResourceRefKeeper;

                           HeroWindowRiseStage.EffectTransformList.Add(model.transform);

                           model.transform.SetParent(m_Actived.transform);
                           model.transform.localPosition = new Vector3(0, 0, -10f);
                           model.transform.localScale = Vector3.one;
                       });
            }
        }
    }

    /// <summary>
    /// Shows or hides the name and description root that CanRiseStage hides.
    /// </summary>
    public void ShowRoot(bool value)
    {
        m_obj.transform.Find("root").gameObject.SetActive(value);
    }

    public void SetClick(CallBack<GameObject> callBack)
    {
        AorUIEventListener uiEvent = m_obj.GetComponent<AorUIEventListener>();
        uiEvent.Click = true;
        uiEvent.onEventClick.RemoveAllListeners();
        // Replacing the event with a new instance drops any listener added elsewhere, so only this
        // callback remains.
        uiEvent.onEventClick = new AorUIEventListener.AorUIEventListenerEvent();

        uiEvent.onEventClick.AddListener((o, p) =>
        {
            // The click sound plays even when callBack is null.
            AorUIAssetLoader.SoundPlay("Audio/SimpleButton");
            if (callBack != null)
            {
                callBack(o);
            }
        });
    }
}
