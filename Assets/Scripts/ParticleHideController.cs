/*
 * Hides a particle object while other UI windows cover it. It counts open windows from the global
 * UIOpened and UIClosed events. While the count is above zero, it either deactivates the object or
 * parks it far up the Y axis, and it restores the object when the count returns to zero. Windows
 * named rootName, "FloatTipWindow" and "MaskWindow" are not counted. With rootName set, Update
 * also moves the object every frame according to the current window.
 */
using UnityEngine;

using YoukiaGame;
using YoukiaCore;

public class ParticleHideController : MonoBehaviour {

	private  int count = 0;
    /// <summary>
    /// The Y value used to park the object out of view. The same value on all three axes marks
    /// m_oldPostion as never recorded.
    /// </summary>
    private const float m_positionY = 10000000000;
    Vector3 m_oldPostion = new Vector3(m_positionY, m_positionY, m_positionY);
	public string rootName;
	public bool forbidenCount = false;
    private bool m_activeHandle = false;

	// Use this for initialization
	void Start () 
    {
        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.AddEvent(GameEvent.UIOpened, OnUIOpened);


		//第一个特效出现的时候 前面会有loading 再来一个menuTop_UI; 那么特效就没有渲染出来 所以特效会错乱
		if(LoadingController.IsShowLoading){
			// Starting at 2 means two counted window closes are needed before the object is
			// restored.
			count = 2;
		}
        m_oldPostion = transform.position;
		if( count >= 1)
        {
            if (m_activeHandle)
            {
                gameObject.SetActive(false);
            }
            else
            {
                transform.position = new Vector3(0,m_positionY,-100);
            }
		}
	}
    void Update()
    {
        if (!string.IsNullOrEmpty(rootName))
        {
            // Runs every frame, so with rootName set the position follows only the current window,
            // whatever the count says.
            if (rootName == ShowWindowManager.Instance.CurrentWindow.ToString())
            { 
                transform.position = m_oldPostion;
               
            }
            else
            {
                transform.position = new Vector3(0,m_positionY, -100);
            }
        }
    }
    /// <summary>
    /// 使用activeSelf 控制显示
    /// </summary>
    public void UseActiveHandle()
    {
        // Switches hiding from moving the object to SetActive; it affects only hide and show steps
        // that run after this call.
        m_activeHandle = true;
    }
    /// <summary>
    /// 设置上次的位置
    /// </summary>
    public void SetLastPostion(Vector3 postion)
    {
        m_oldPostion = postion;
    }
	/// <summary>
	/// Restores the saved position only when no counted window is open.
	/// </summary>
	public void CheckView()
	{
		if( count == 0)
        {
            transform.position = m_oldPostion;
		}
	}

    /// <summary>
    /// 开启
    /// </summary>
	private void OnUIOpened(params object[] args)
	{
		// Stops a destroyed component from reacting if its handler still fires.
		if(null == this) return;
		if(forbidenCount)
			return;

		// The second event argument is read as the window name.
		string name = args[1] as string;
		if(name == rootName || name == "FloatTipWindow" || name == "MaskWindow")
			return ;

		count++;

		if( count >= 1){
            if(m_activeHandle)
            {
                gameObject.SetActive(false);
            }
            else
            {
               transform.position = new Vector3(0,m_positionY,-100);
               
            }
		}
	}

    /// <summary>
    /// 关闭的时候
    /// </summary>
	private void OnUIClosed(params object[] args)
	{
		if(null == this) return;
		if(forbidenCount)
			return;

		string name = args[1] as string;
        if (name == rootName || name == "FloatTipWindow" || name == "MaskWindow")
			return ;

		if(count > 0){
			count --;
			if(count.Equals(0)){
                if (m_activeHandle)
                {
                    gameObject.SetActive(true);
                }
                else
                {
                    // Skips the restore while m_oldPostion still holds the never-recorded marker.
                    if (m_oldPostion != new Vector3(m_positionY, m_positionY, m_positionY))
                    {
                        transform.position = m_oldPostion;
                    }
                }
			}
		}
	}

    void OnDestroy()
    {
        // Removes both handlers so the global event no longer calls into a destroyed object.
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIClosed, OnUIClosed);
        Main.Inst.GlobalEvent.RemoveEvent(GameEvent.UIOpened, OnUIOpened);
    }
}
