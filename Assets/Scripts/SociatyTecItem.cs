using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using YoukiaUnity.GUI;
using YoukiaCore;
using YoukiaUnity.App;

public class SociatyTecItem : MonoSwitch
{
    private Text m_name;
    private Text m_num;
    private Transform m_Root;
    private Slider m_Slider;
    private AorButton m_btn;
    private SociatyTecData m_SociatyTecData;
    private GameObject m_selected;
    private Transform m_Transform;
    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;
        m_btn = m_Transform.Find("btn").GetComponent<AorButton>();

        m_name = m_Transform.Find("btn/name").GetComponent<Text>();
        m_num = m_Transform.Find("btn/num").GetComponent<Text>();
        m_Root = m_Transform.Find("btn/Root");
        m_Slider = m_Transform.Find("btn/Sld_Exp").GetComponent<Slider>();
        m_selected = transform.Find("selected").gameObject;
        YKApplication.Instance.GlobalEvent.AddEvent(eName.SociatyContributeSuccessfully, SociatyContributeSuccessfully);
    }
    void SociatyContributeSuccessfully(params object[] args)
    {
        InitView(m_SociatyTecData);
    }
    public void InitView(SociatyTecData data)
    {
        m_SociatyTecData = data;
        Text proValue = m_Slider.transform.Find("Lbl_Exp").GetComponent<Text>();
        m_name.text = data.config.name;
        m_num.text = data.CurrentLevel + "/" + data.config.MaxLevel;

        if (data.IsMaxLevel)
        {
            m_Slider.value = 1;
            proValue.text = data.LevelUpExp + "/" + data.LevelUpExp;
        }
        else
        {
            m_Slider.value = (float)data.NowExp / (float)data.LevelUpExp;
            proValue.text = data.NowExp + "/" + data.LevelUpExp;
        }
        var itemPrefTrans = m_Root.Find("ItemPref");

        var item = itemPrefTrans.GetComponent<ItemPref>();
        item.SetData(data, true);
        m_btn = m_Transform.Find("btn").GetComponent<AorButton>();
    }

    public void SetClick(CallBack callBack)
    {
        GameUtils.JustAddOneButtonEvent(m_btn, () =>
        {
            if (callBack != null) callBack();
        });
    }
    public void ShowSelected(bool selected)
    {
        m_selected.SetActive(selected);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.SociatyContributeSuccessfully, SociatyContributeSuccessfully);
    }
}
