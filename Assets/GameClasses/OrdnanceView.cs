/*
 * Creates a siege engine view as a new GameObject parked far below the scene and loads its model
 * asynchronously through SceneManager. Once loaded, the model is attached under the view as "root"
 * with the config's uniform scale. SetComplete can run before or after the load: the flag is
 * stored and applied when the model arrives, or directly once it exists.
 */
using Demo;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.Scene;
using YoukiaUnity.App;

namespace YoukiaUnity.Misc
{
    /// <summary>The view of a siege engine: its model, loaded under "root", is shown while the engine stands.</summary>
    public class OrdnanceView : RoleView
    {
        private GameObject _model;
        private bool _complete = true;

        public int Camp;

        public static OrdnanceView Create(string name, RoleViewConfig roleCfg, int camp, CallBack finishCallBack = null)
        {
            GameObject viewObject = new GameObject(name);
            // The view stays far below the scene until the caller positions it.
            viewObject.transform.position = new Vector3(0, -99999, 0);
            OrdnanceView ov = viewObject.AddComponent<OrdnanceView>();
            ov.Config = roleCfg;
            ov.Camp = camp;

            YKApplication.Instance.GetManager<SceneManager>().AddGameObject(null, roleCfg.modelPath, (model) =>
            {
                // If the view was destroyed before the load finished, the model is destroyed
                // instead of attached.
                if (ov == null)
                {
                    Destroy(model);
                    return;
                }
                model.name = "root";
                model.transform.SetParent(ov.transform, false);
                model.transform.localPosition = Vector3.zero;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                ov._model = model;
                // Applies any SetComplete call made during loading; without one the model is
                // shown.
                model.SetActive(ov._complete);

                if (finishCallBack != null)
                    finishCallBack();
            });

            return ov;
        }

        public void SetComplete(bool complete)
        {
            _complete = complete;
            if (_model != null)
                _model.SetActive(complete);
        }
    }
}
