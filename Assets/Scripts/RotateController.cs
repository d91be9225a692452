/*
 * Turns a model around its Y axis when the pointer drags across this UI object. Inite supplies the
 * model and wires the pointer-down and drag listeners, and ResetQuaternion restores the model's
 * rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.events;

public class RotateController : MonoSwitch
{

    [SerializeField]
    protected Transform m_Model;
    [SerializeField]
    protected  bool m_RotateModel = true;
    [SerializeField]
    protected float m_rotateSpeed=10;

    protected AorUIEventListener m_AorUIEventListener;

    //是我自己记录拖动时的坐标移动，因为事件的deltapos不准
    private Vector2 m_lastPosition = Vector2.zero;

    private Transform m_Transform;

    protected void Awake()
    {
        m_Transform = transform;
    }

    public void Inite(Transform model, bool rotate)
    {
        m_Model = model;
        m_RotateModel = rotate;
        // Listeners are wired only when rotation is on and a model is given. Removing the existing
        // listeners first keeps repeated Inite calls from stacking handlers.
        if (m_RotateModel && null != m_Model)
        {
            //开启事件
            m_AorUIEventListener = GetComponent<AorUIEventListener>();
            if (null == m_AorUIEventListener)
            {
                m_AorUIEventListener = gameObject.AddComponent<AorUIEventListener>();
            }
            m_AorUIEventListener.Down = true;
            m_AorUIEventListener.Drag = true;
            m_AorUIEventListener.onEventDrag.RemoveAllListeners();
            m_AorUIEventListener.onEventDrag.AddListener(onEventDrag);
            m_AorUIEventListener.onEventDown.RemoveAllListeners();
            m_AorUIEventListener.onEventDown.AddListener(onEventDown);
        }
    }
    //重置
    public void ResetQuaternion()
    {
        if (null != m_Model)
        {
            m_Model.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }
    void onEventDown(GameObject go, PointerEventData pd)
    {
        // The press records the start point, so the first drag step is measured from where the
        // pointer went down.
        m_lastPosition = pd.position;
    }
    void onEventDrag(GameObject go, PointerEventData pd)
    {
        Vector3 newRotation = m_Model.localRotation.eulerAngles;
        // Dragging right turns the model left. For example, a 50 pixel move with deltaTime 0.02
        // and speed 10 subtracts 10 degrees from the Y angle.
        newRotation.y -= (pd.position.x - m_lastPosition.x) * Time.deltaTime * m_rotateSpeed;
        m_Model.localRotation = Quaternion.Euler(newRotation);
        m_lastPosition = pd.position;
    }


}
