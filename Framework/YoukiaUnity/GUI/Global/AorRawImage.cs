using System;
using UnityEngine;
using UnityEngine.UI;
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

    /// <summary>Shows the texture at path, with materialPath as its material if one is named; without a path it shows nothing.</summary>
    public void LoadImage(string path = null, Action<AorRawImage> callback = null, string materialPath = null)
    {
        if (path == null)
        {
            texture = null;
            return;
        }
        AorUIAssetLoader.LoadAsset(path, typeof(Texture), delegate (UnityEngine.Object asset, object[] refs)
        {
            if (this == null)
            {
                return;
            }
            texture = asset as Texture;
            AorUIAssetLoader.LoadMaterial(this, materialPath, delegate
            {
                if (callback != null)
                {
                    callback(this);
                }
            });
        });
    }
}
