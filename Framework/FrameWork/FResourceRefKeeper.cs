/*
 * Holds one FResourceRef on a GameObject; the field is assigned from outside.
 */
using UnityEngine;

namespace FrameWork
{
    /// <summary>
    /// 挂在由预制体实例化出的对象上，保持其资源引用
    /// </summary>
    public class FResourceRefKeeper : MonoBehaviour
    {
        public FResourceRef Ref;
    }
}
