using UnityEngine;
using YoukiaUnity.View;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>What plays a character in a clip: the view the bridge gives it.</summary>
    public class BaseCinemaActor
    {
        public ObjectView View;

        public GameObject gameObject
        {
            get { return View != null ? View.gameObject : null; }
        }
    }
}
