using UnityEngine;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>A character slot of a clip: either its own prefab or a game role named by ActorID.</summary>
    public class CinemaCharacter : MonoBehaviour
    {
        public GameObject ActorPrefab;
        public string ActorID;
        public bool CreateBySelf;
        public BaseCinemaActor CinemaActor;
    }
}
