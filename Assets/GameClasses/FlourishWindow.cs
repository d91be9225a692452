/*
 * Fills the prosperity window from FlourishModel, reading every value once while the window
 * initializes.
 */
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI;

/// <summary>
/// 繁荣度界面（主界面的繁荣度按钮打开）：当前/上限、恢复速度与回满时间、损失带来的减益、上限带来的加成及各档加成，都取自 FlourishModel
/// </summary>
public class FlourishWindow : GuiTreeController
{
    protected override void Initialization()
    {
        base.Initialization();
        GameUtils.JustAddOneButtonEvent(transform.Find("Window#/closeBtn").GetComponent<AorButton>(), () => ShowWindowManager.Instance.CloseUI(Def.eWindowType.FlourishWindow));
        FlourishModel model = FlourishModel.Instance;
        Line("Value").text = string.Format("{0}/{1}", model.FlourishPoint, model.MaxFlourishPoint);
        Line("RecoverSpeed").text = model.GetRecoverSpeedDesc();
        Line("RecoverTime").text = GameUtils.ConvertSecondSTo_h_m_s(model.GetFlourishRecoverTime());
        Line("CurAttr").text = model.GetCurAttrDesc();
        Line("MaxAttr").text = model.GetMaxAttrDesc();
        // The sum description comes as a key/value pair whose two parts are joined into one line.
        Line("SumAttr").text = model.GetSumAttrDesc().Key + model.GetSumAttrDesc().Value;
        GameObject template = transform.Find("Window#/AttrList/Item").gameObject;
        foreach (string desc in model.GetAttrDesc())
        {
            // Each description gets its own copy of the template item, added under the template's
            // parent; the template itself is left as it is.
            GameUtils.addChild(template, template.transform.parent, true).GetComponent<Text>().text = desc;
        }
    }

    /// <summary>
    /// Finds a Text by its path under Window#; every field above is read through this.
    /// </summary>
    Text Line(string name)
    {
        return transform.Find("Window#/" + name).GetComponent<Text>();
    }
}
