/*
 * Picks a share image URL for a share type. Outside the SDK it returns an empty string; otherwise
 * it keeps the rows whose ShareType matches and whose PlatformType, written as a number, equals
 * the SDK platform, and draws one at random.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

public class ShareUrlConfig : Config {
    [ConfigCommentAttribute("分享平台类型")]
    public readonly Def.PlatFormType PlatformType;

    [ConfigCommentAttribute("分享方式")]
    public readonly ShareManager.EShareType ShareType;

    [ConfigCommentAttribute("图片URL")]
    public readonly string URL_path;

    public static string GetUrl(ShareManager.EShareType shareType) {
        if (!Main.Inst.IsSDK) {
            return "";
        }
        ShareUrlConfig[] ls = ConfigManager.Instance.GetConfigDic<ShareUrlConfig>();
        List<string> temp = new List<string>();
        for (int i = 0; i < ls.Length; i++) {
            if (ls[i].ShareType == shareType) {
                // Compares the enum's int value as a string, e.g. value 2 matches platform "2" but
                // not "02".
                if (((int)ls[i].PlatformType).ToString() == SDKHandler.inst.AppInfo.platform) {
                    temp.Add(ls[i].URL_path);
                }
            }
        }
        if (temp.Count > 0) {
            // With int arguments Random.Range excludes the upper bound, so each index from 0 to
            // Count-1 can be drawn.
            return temp[UnityEngine.Random.Range(0, temp.Count)];
        } else {
            return "";
        }
    }
} // ShareUrlConfig
