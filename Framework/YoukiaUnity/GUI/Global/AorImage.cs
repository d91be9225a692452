using System;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI.AorUI.Core;

/// <summary>
/// The kit's image: shows a sprite of an atlas (with the atlas' material where one is named), can be grayed.
/// In the global namespace: most callers import no namespace for it.
/// </summary>
public class AorImage : Image
{
    public float Alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public bool CanRaycast
    {
        set { raycastTarget = value; }
    }

    public bool IsGray
    {
        get { return GrayManager.IsGray(this); }
    }

    public void SetGray(bool gray)
    {
        GrayManager.SetGray(this, gray);
    }

    /// <summary>
    /// Shows the sprite spriteName of the atlas atlasPath, with materialPath as its material if one is named.
    /// Without an atlas it shows nothing.
    /// </summary>
    public void LoadImage(string atlasPath = null, string spriteName = null, Action<AorImage> callback = null, string materialPath = null)
    {
        if (atlasPath == null)
        {
            sprite = null;
            return;
        }
        AorUIAssetLoader.LoadSprite(atlasPath + "/" + spriteName, delegate (Sprite loaded, object[] refs)
        {
            if (this == null)
            {
                return;
            }
            sprite = loaded;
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
