using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;

/// <summary>
/// Pictures inside short texts (costs, rewards). GetPicString / GetImgString give a picture's tag, the rich text's
/// inline picture: &lt;quad name=PATH [atlas=PATH] [material=PATH] size=N /&gt; (with an atlas, the name is a sprite of it).
/// ShowLabel shows a label's pictures: each tag is sized to the label's font (times scale) and gets a child image (BriefPic)
/// that shows the picture.
/// In the global namespace: its callers import no namespace for it.
/// </summary>
public static class BriefTextPicHandler
{
    private const string PicName = "BriefPic";
    private static readonly Regex _quad = new Regex(@"<quad name=(\S+)(?: atlas=(\S+))?(?: material=(\S+))? size=\d+ />");

    public static string GetPicString(string iconPath)
    {
        return "<quad name=" + iconPath + " size=0 />";
    }

    /// <summary>The icon (without its back) of the item that stands for the resource.</summary>
    public static string GetPicString(ResType type)
    {
        return GetPicString(ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)type));
    }

    public static string GetPicString(ItemConfig config)
    {
        return GetPicString(config.alphaIcon);
    }

    /// <summary>
    /// An item: the game's ItemData, read late-bound (its baseData) so that the framework does not wait for the
    /// game's classes, which wait for this one.
    /// </summary>
    public static string GetPicString(ICloneable item)
    {
        dynamic data = item;
        return GetPicString((ItemConfig)data.baseData);
    }

    /// <summary>The sprite spriteName of an atlas, drawn with the atlas' material.</summary>
    public static string GetImgString(string atlasPath, string materialPath, string spriteName)
    {
        return "<quad name=" + spriteName + " atlas=" + atlasPath + (string.IsNullOrEmpty(materialPath) ? "" : " material=" + materialPath) + " size=0 />";
    }

    /// <summary>
    /// Sizes the pictures of the label to its font size times scale and shows each as a child image. A picture named
    /// without a path is a sprite of atlasPath; one without a material gets materialPath.
    /// </summary>
    public static void ShowLabel(Text label, float scale = 1f, string atlasPath = null, string materialPath = null)
    {
        foreach (Transform child in label.transform)
        {
            if (child.name == PicName)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
        int size = (int)(label.fontSize * scale);
        label.text = _quad.Replace(label.text, delegate (Match pic)
        {
            string name = pic.Groups[1].Value;
            string atlas = pic.Groups[2].Success ? pic.Groups[2].Value : name.Contains("/") ? null : atlasPath;
            string material = pic.Groups[3].Success ? pic.Groups[3].Value : materialPath;
            RectTransform rt = new GameObject(PicName).AddComponent<RectTransform>();
            rt.SetParent(label.transform, false);
            rt.sizeDelta = new Vector2(size, size);
            if (atlas == null)
            {
                rt.gameObject.AddComponent<AorRawImage>().LoadImage(name, null, material);
            }
            else
            {
                rt.gameObject.AddComponent<AorImage>().LoadImage(atlas, name, null, material);
            }
            return "<quad name=" + name + (pic.Groups[2].Success ? " atlas=" + atlas : "") + (pic.Groups[3].Success ? " material=" + material : "") + " size=" + size + " />";
        });
    }
}
