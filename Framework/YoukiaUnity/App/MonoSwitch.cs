/*
 * Base MonoBehaviour that routes Unity's Awake, Start and Update messages to virtual hooks that
 * subclasses override. OnEnable, OnDisable and OnDestroy are declared as empty virtual methods so
 * that subclasses override them.
 */
using UnityEngine;

namespace YoukiaUnity.App
{
    /// <summary>
    /// 组件基类：把Unity的Awake/Start/Update转为OnAwake/Initialization/OnUpdate
    /// </summary>
    public class MonoSwitch : MonoBehaviour
    {
        void Awake()
        {
            OnAwake();
        }

        void Start()
        {
            // Unity calls Start once, before the object's first Update and after its Awake.
            Initialization();
        }

        void Update()
        {
            OnUpdate();
        }

        public virtual void OnAwake()
        {
        }

        protected virtual void Initialization()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
