using UnityEngine;
using YoukiaUnity.View;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>The view of a clip character that brings its own prefab.</summary>
    public class SimpleCineamView : ObjectView
    {
        /// <summary>
        /// Each call makes a new copy; the prefab asset itself is unchanged.
        /// </summary>
        public static SimpleCineamView Create(GameObject prefab)
        {
            GameObject viewObject = Instantiate(prefab);
            return viewObject.AddComponent<SimpleCineamView>();
        }
    }
}
