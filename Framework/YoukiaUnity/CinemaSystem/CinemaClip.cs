using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>A played clip: on start its bridge casts every actor and is told the clip plays; "DestoryClip" ends it.</summary>
    public class CinemaClip : MonoBehaviour
    {
        public List<GameObject> ActorList = new List<GameObject>();
        public List<Camera> CameraList = new List<Camera>();

        private void Start()
        {
            BaseCineamBridge bridge = GetComponent<BaseCineamBridge>();
            if (bridge == null)
                return;
            for (int i = 0; i < ActorList.Count; i++)
            {
                CinemaCharacter actor = ActorList[i].GetComponent<CinemaCharacter>();
                if (actor != null)
                    bridge.InitActor(actor);
            }
            bridge.OnClipPlay();
        }

        public GameObject GetActorByName(string actorName)
        {
            return ActorList.Find(a => a.name == actorName);
        }

        /// <summary>Calls, as an animation event does, the method of that name on the clip's components.</summary>
        public void CallAnimationEvent(string eventName)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethod(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                if (method != null)
                    method.Invoke(behaviour, null);
            }
        }

        private void DestoryClip()
        {
            BaseCineamBridge bridge = GetComponent<BaseCineamBridge>();
            if (bridge != null)
                bridge.ClipEnd();
            Destroy(gameObject);
        }
    }
}
