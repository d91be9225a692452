using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Core;

/// <summary>
/// The kit's raw image: shows a texture loaded by its path, can be grayed and faded.
/// In the global namespace: most callers import no namespace for it.
/// </summary>
public class AorRawImage : RawImage
{
    public float Alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public bool IsGray
    {
        get { return GrayManager.IsGray(this); }
    }

    public void SetGray(bool gray)
    {
        GrayManager.SetGray(this, gray);
    }

    /// <summary>Shows the texture at path; without a path it shows nothing.</summary>
    public void LoadImage(string path = null, CallBack<AorRawImage> callback = null)
    {
        if (path == null)
        {
            texture = null;
            return;
        }
        AorUIAssetLoader.LoadUIAssetAsync(path, delegate (Object asset, object[] refs)
        {
            if (this == null)
            {
                return;
            }
            texture = asset as Texture;
            if (callback != null)
            {
                callback(this);
            }
        });
    }
}
