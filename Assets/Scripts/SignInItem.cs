/*
 * Displays one day of a sign-in calendar and routes clicks back to its owner. InitView must be
 * called before OnRefresh. It stores the data and callback, finds and hides the child markers,
 * runs OnRefresh and fills the item icon. For days whose reward Times exceeds 1 it also shows the
 * VIP multiplier badge. OnRefresh compares this day with SignInModel's entry for today and its
 * SignedFlag to choose the highlight effect, the click handler, the keep-on marker and the signed
 * or grey state. Clicks pass the data and this item's world position to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;

public class SignInItem : MonoSwitch
{
    Transform m_Signed;
    SignInData m_currentSignInData;
    ItemPref m_ItemPref;
    CallBack<SignInData, Vector3> m_callBack;
    Transform m_Double;
    Transform m_KeepOn;

    Transform m_Transform;


    public override void OnAwake()
    {
        base.OnAwake();
    }

    public void InitView(SignInData data, CallBack<SignInData, Vector3> callBack)
    {
        m_currentSignInData = data;
        m_callBack = callBack;

        m_Transform = transform;

        m_Double = m_Transform.Find("Double");
        m_Double.gameObject.SetActive(false);

        m_KeepOn = m_Transform.Find("KeepOn");
        m_KeepOn.gameObject.SetActive(false);
        
        m_Signed = m_Transform.Find("Signed");

        m_ItemPref = m_Transform.Find("BagItem").GetComponent<ItemPref>();

        m_Signed.gameObject.SetActive(false);

        OnRefresh();

        m_ItemPref.SetData(m_currentSignInData.Data, false, false);

        if (m_currentSignInData.mSignInConfig.Times > 1)
        {
            m_Double.gameObject.SetActive(true);
            Text text = m_Double.Find("Text").GetComponent<Text>();
            // The badge joins "VIP", the required VIP level and a localized suffix; e.g. level 3
            // gives "VIP3" followed by the suffix.
            text.text = "VIP" + data.mSignInConfig.VipLevel + Lang.get("SignInItem_1");
        }
    }

    public void OnRefresh()
    {
        // Only today's entry can carry the effect; every other day routes clicks to the callback
        // and hides the effect.
        if (SignInModel.Instance.TodaySignInData == m_currentSignInData)
        {
            m_ItemPref.ClearEffect();
            // If today is not yet signed, the effect is shown and the click goes to the callback
            // so the owner can sign.
            if (!m_currentSignInData.Signed)
            {
                m_ItemPref.AddEffect("Effect/Ui_effect/qiandao_effect/qiandao_effect");
                m_ItemPref.SetClick(this.click);
            }
            else if (m_currentSignInData.mSignInConfig.Times > 1)
            {
                // If today is already signed and the reward is multi-times, the effect stays while
                // SignedFlag isn't 2. Players who meet the VIP level get the normal callback, and
                // others get a confirm pop-up that leads to the VIP recharge view.
                if (SignInModel.Instance.TodaySignInData == m_currentSignInData && m_currentSignInData.Signed && 2 != SignInModel.Instance.SignedFlag)
                {
                    m_ItemPref.AddEffect("Effect/Ui_effect/qiandao_effect/qiandao_effect");
                }


                m_KeepOn.gameObject.SetActive(true);

                if (m_currentSignInData.mSignInConfig.VipLevel <= PlayerModel.Inst.VipLv)
                    m_ItemPref.SetClick(this.click);
                else
                {
                    m_ItemPref.SetClick(delegate (GameObject go)
                    {
                        PopViewManager.Instance.ShowConfirmView(Lang.get("SignInItem_2"),
                            Lang.get("Common_Title"), "",
                            delegate (object[] obj)
                            {
                                ShowWindowManager.Instance.OpenUI(Def.eWindowType.VIPView, VipViewTag.Recharge);
                            });
                    });
                }
            }
        }
        else
        {
            m_ItemPref.SetClick(this.click);
            m_ItemPref.ShowEffect(false);
        }
        // This resets any KeepOn set above, so the block below alone decides whether it is
        // visible.
        m_KeepOn.gameObject.SetActive(false);
        if (m_currentSignInData.mSignInConfig.Times > 1)
        {
            if (m_currentSignInData == SignInModel.Instance.TodaySignInData)
            {
                m_KeepOn.gameObject.SetActive(SignInModel.Instance.TodaySignInData == m_currentSignInData && m_currentSignInData.Signed && !(2 == SignInModel.Instance.SignedFlag));
                // Today's multi-times day is marked signed and greyed only when it is signed, the
                // VIP level is met and SignInModel reports no keep-on left.
                bool temp = (m_currentSignInData.Signed && m_currentSignInData.mSignInConfig.VipLevel <= PlayerModel.Inst.VipLv && !SignInModel.Instance.CanKeepOn);
                m_Signed.gameObject.SetActive(temp);
                m_ItemPref.SetItemGray(temp);
            }
            else
            {
                m_Signed.gameObject.SetActive(m_currentSignInData.Signed);
                m_ItemPref.SetItemGray(m_currentSignInData.Signed);
            }
        }
        else
        {
            // Single-times days show the signed mark and grey exactly when Signed is true.
            m_Signed.gameObject.SetActive(m_currentSignInData.Signed);
            m_ItemPref.SetItemGray(m_currentSignInData.Signed);
        }
    }

    void click(GameObject go)
    {
        // With no callback stored, the click does nothing.
        if (null != m_callBack)
        {
            m_callBack.Invoke(m_currentSignInData, transform.position);
        }
    }
}
