/*
 * Shows one level node on a chapter map: icon, name, progress bar with percentage, and lock or
 * passed markers. OnAwake caches the child components; OnInitData fills them from a
 * SociatyLevelData. Clicking the icon stores that data in SociatyLevelModel before opening the
 * level window, which reads it back from there.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class SociatyLevelItem : MonoSwitch
{    
    private Transform m_Transform;
    private AorButton m_Btn;
    private AorRawImage m_icon;
    private AorImage mPlatform;
    private Text m_levelName;
    private Slider m_Slider;
    private Text m_SliderText;
    private Transform m_lock;
    private Transform m_passed;

    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;

        m_Transform = transform;
        m_icon = m_Transform.Find("icon").GetComponent<AorRawImage>();
        mPlatform = m_Transform.Find("platform").GetComponent<AorImage>();
        m_levelName = m_Transform.Find("back/Text").GetComponent<Text>();
        m_Slider = m_Transform.Find("Sld_Exp").GetComponent<Slider>();
        m_lock = m_Transform.Find("lock");
        m_passed = m_Transform.Find("passed");
        m_Btn = m_icon.transform.GetComponent<AorButton>();
    }

    protected override void Initialization()
    {
        base.Initialization();
    }

    public void OnInitData(SociatyLevelData data)
    {
        var config = data.config;
        // Progress is a 0–1 ratio; e.g. 3 of 4 gives 0.75, shown as "75%". The int cast truncates,
        // so 0.999 shows "99%".
        float percentage = (float)data.CurrentProgress / (float)data.AllProgress;
        m_Slider.value = percentage;
        // This label is looked up here, not in OnAwake, and SetGray writes to it, so SetState must
        // come after this line.
        m_SliderText = m_Slider.transform.Find("Lbl_Exp").GetComponent<Text>();
        m_SliderText.text = (int)(percentage * 100) + "%";
        SetState(data.State);
        m_Btn.onClick.RemoveAllListeners();
        m_Btn.onClick.AddListener(() =>
            {
                SociatyLevelModel.Instance.CurrentSociatyLevelData = data;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyLevelWindow, new object[0] { });
            });


        m_levelName.text = config.name;
    }

    private void SetState(LevelState state)
    {
        // Both markers are hidden and the icon is dimmed first, so each state only turns on what
        // it needs: Open restores white, Passed keeps the dim tint and shows the passed marker.
        m_lock.gameObject.SetActive(false);
        m_passed.gameObject.SetActive(false);
        m_icon.color = new Color(120f / 255, 120f / 255, 120f / 255);
        if (state == LevelState.Passed)
        {
            m_passed.gameObject.SetActive(true);            
        }
        else if (state == LevelState.Open)
        {
            m_icon.color = Color.white;
        }
        else if (state == LevelState.Closed)
        {
            m_lock.gameObject.SetActive(true);
            SetGray();
        }
    }

    private void SetGray()
    {
        m_icon.SetGray(true);
        mPlatform.SetGray(true);
        // Closed levels overwrite the progress set earlier in OnInitData with an empty label and
        // an empty bar.
        m_SliderText.text = "";
        m_Slider.value = 0;
    }
}
