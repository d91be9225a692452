/*
 * Shows a blocking mask while UIs are opening and hides it when they finish, using a count of
 * pending opens. StartOpenUI adds one for each UI whose stage config is not OtherUI, and
 * OnUIOpened subtracts one for the same kind. Example: two opens give 2, the first opened event
 * leaves 1 with the mask shown, and the second gives 0 and hides it.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaGame;

public class UIMaskView : GuiTreeController
{
    private Transform m_Mask;
    private Transform m_Transform;
    private int m_count;

	public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = transform;
        m_Mask = m_Transform.Find("Mask");

        Main.Inst.GlobalEvent.AddEvent(eNameUI.StartOpenUI, StartOpenUI);
        YKApplication.Instance.GlobalEvent.AddEvent(GameEvent.UIOpened, OnUIOpened, false, true);
    }
    
    void StartOpenUI(params object[] args)
    {
        StageConfig stageCfg;
        // The UI name is read from args[0] here and from args[1] in OnUIOpened; a name with no
        // stage config leaves the count unchanged.
        if (ShowWindowManager.Instance.StageConfigDic.TryGetValue(args[0] as string, out stageCfg))
        {
            if(YoukiaUnity.Stage.UIViewType.OtherUI != (YoukiaUnity.Stage.UIViewType)stageCfg.UIViewType){
                m_count++;
            }
            
        }
        
        if (m_count > 0)
        {
            m_Mask.gameObject.SetActive(true);
        }
    }
    void OnUIOpened(params object[] args)
    {
        StageConfig stageCfg;
        if (ShowWindowManager.Instance.StageConfigDic.TryGetValue(args[1] as string, out stageCfg))
        {
            if (YoukiaUnity.Stage.UIViewType.OtherUI != (YoukiaUnity.Stage.UIViewType)stageCfg.UIViewType)
            {
                m_count--;
            }
        }
        if (m_count <= 0)
        {
            // Clamping to zero means the next StartOpenUI starts again from 1 and shows the mask.
            m_count = 0;
            m_Mask.gameObject.SetActive(false);
        }
    }

    override protected void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.StartOpenUI, StartOpenUI);
        YKApplication.Instance.GlobalEvent.RemoveEvent(GameEvent.UIOpened, OnUIOpened);
    }
}
