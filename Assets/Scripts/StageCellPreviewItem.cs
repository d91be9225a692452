/*
 * Fills one stage row for a hero's rise stages. InitHeroView looks up its child widgets on every
 * call, writes the stage's name and description, and picks an activated or unactivated state
 * sprite depending on whether the RoleData has activated that stage. It then labels the star area
 * with the hero's name plus a one-based index, coloured by the hero's quality.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using UnityEngine.UI;
using FrameWork;
using YoukiaUnity.App;

/// <summary>
/// 星级信息 描述:角色崛起STAGE 星级信息
/// </summary>
public class StageCellPreviewItem : MonoSwitch
{
    private Text m_name;
    private Text m_Desc;
    private AorImage m_State;
    private RedPointPref m_RedPointPref;

    private Transform m_Transform;
    private RoleData m_roleData;
    private int m_index;

    public void InitHeroView(RoleData data, RiseStageConfig config, int index)
    {
        m_Transform = transform;
        m_name = m_Transform.Find("nameBack/Text").GetComponent<Text>();
        m_Desc = m_Transform.Find("Desc").GetComponent<Text>();
        m_State = m_Transform.Find("State").GetComponent<AorImage>();
        m_index = index;
        m_roleData = data;

        m_name.text = config.name;
        m_Desc.text = config.desc;

        bool isActivied = m_roleData.IsStageActived(config);
        string spriteName = isActivied ? "starCellActivied" : "starCellUnActivied";
        // The state sprite is resized to its native size once loading finishes, so each state
        // keeps its own dimensions.
        m_State.LoadImage("Ui/HeroWindowAtlas/HeroWindowAtlas_RGB", spriteName, (sprite) =>
          {
              sprite.SetNativeSize();
          });

        Transform starInfo = transform.Find("StarRoot");
        SetStarInfo(starInfo.gameObject, config.stage);

    }

    private void SetStarInfo(GameObject obj, int star)
    {
        Text getText = obj.transform.Find("rankLevel").GetComponent<Text>();
        getText.color = GameUtils.GetColorByQuality(m_roleData.Quality);
        // The index is shown one-based, so index 0 for a hero named "X" reads "X+1".
        getText.text = m_roleData.name + "+" + (m_index + 1);
    }
}
