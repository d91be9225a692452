/*
 * Static helpers for a Unity game client: child lookup and UI hierarchy setup, text parsing and
 * rich-text cleanup, number, time and resource formatting, attribute and item conversion,
 * role-list sorting, an offline battle run, effects, screenshots and a checksum. Apart from three
 * static fields, the methods hold no state and read shared data through ConfigManager, Lang and
 * various model singletons. m_effectList is filled by ShowEffect and ShowEffectWithCaller and
 * emptied by ClearEffect. RT must be created by CreateCacheScreenShot before
 * CaptureScreenshotCamera blits into it, and screenShot is reused by every coroutine capture. Some
 * helpers feed one another: DecodeLocationText builds placeholders, extracts them with
 * ReplaceRegax and swaps in ToCoordText links, which FilterHrefText can strip again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using YoukiaUnity.Resource;
using YoukiaUnity.Resource.Manage;
using YoukiaCore;
using System.IO;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI;
using YoukiaCore.Entities;
using UnityEngine.UI;
using BattleSystem;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.events;
using DG.Tweening;

/// <summary>
/// Every member is static, and the static fields screenShot, RT and m_effectList are shared by all
/// callers. Effect tracking and screenshot buffers therefore belong to the whole process rather
/// than to a single screen.
/// </summary>
public class GameUtils
{
    /// <summary>
    /// Offset that GetMonsterSidForUid adds after it extracts bits 16 to 31 of a uid; changing it
    /// shifts every derived monster sid by the same amount.
    /// </summary>
    private const int MONSTER_SID_DESC = 550000;
    #region Child
    
    /// <summary>
    /// GameObject wrapper over the Transform overload. A null parent returns null without logging.
    /// A missing child returns null after the Transform overload has logged, when needLog is true.
    /// </summary>
    public static GameObject GetChild(GameObject parent, string childPath, bool needLog = true)
    {
        if (parent == null)
        {
            return null;
        }
        Transform target = GetChild(parent.transform, childPath, needLog);
        return (target != null) ? target.gameObject : null;
    }

    /// <summary>
    /// Transform.Find treats childPath as a slash-separated path relative to parentTrans, so
    /// "Panel/Title" looks for Title under Panel. It searches only from this node downward, never
    /// upward.
    /// </summary>
    public static Transform GetChild(Transform parentTrans, string childPath, bool needLog = true)
    {
        if (parentTrans == null)
        {
            return null;
        }
        Transform target = parentTrans.Find(childPath);
        // Only a miss is logged; needLog false lets callers probe for optional children without
        // filling the log with warnings.
        if(target == null && needLog == true)
        {
            Log.Warning(parentTrans.name + " : can't find child: " + childPath);
        }
        return target;
    }

    /// <summary>
    /// Generic form that resolves the child and returns its component of type T, or null when
    /// parent is null.
    /// </summary>
    public static T GetChild<T>(GameObject parent, string childPath, bool needLog = true) where T : Component
    {
        if (parent == null)
        {
            return null;
        }
        return GetChild<T>(parent.transform, childPath, needLog);
    }

    /// <summary>
    /// Two failures get separate warnings: a path with no child, and a child that exists but has no
    /// T component. Both cases return null.
    /// </summary>
    public static T GetChild<T>(Transform parentTrans, string childPath, bool needLog = true) where T : Component
    {
        if (parentTrans == null)
        {
            return null;
        }
        Transform target = parentTrans.Find(childPath);
        if (target != null)
        {
            T config = target.GetComponent<T>();
            if (config == null && needLog == true)
            {
                Log.Warning(childPath + " is not exist component: " + typeof(T));
            }
            return config;
        }
        if (needLog == true)
        {
            Log.Warning(parentTrans.name + " : can't find child: " + childPath);
        }
        // default(T) is null here because T is constrained to Component.
        return default(T);
    }
    #endregion

    #region GlobalDef
    /// <summary>
    /// 根据defType获取local的值
    /// </summary>
    public static string GetGlobalDef(GlobalDef defType)
    {
        // The enum value is cast to int and widened to long because config keys are longs. A
        // GlobalDef with no config row yields an empty string, not null, so callers that parse the
        // result get 0 and a logged error from Str2Int and the other converters.
        long key = (int)defType;
        GlobalConfig config = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(key);

        if (null != config)
        { 
            return config.value;
        }
        return "";
    }
    #endregion

    #region button gray
    /// <summary>
    /// 设置button是否灰度状态
    /// </summary>
    public static void SetButtonGrey(AorButton btn, bool bGray)
    {
        // Only an AorImage on the button's own GameObject is greyed; child images and the button's
        // interactable state stay as they are. btn must be non-null.
        AorImage image = btn.GetComponent<AorImage>();
        if (image != null)
        {
            image.SetGray(bGray);
        }
    }

    public static void SetTogGray(Toggle tog, bool bGray)
    {
        // targetGraphic and graphic must both be assigned on the Toggle, because reading
        // gameObject from either one throws when it is null. Each graphic that carries an AorImage
        // is greyed independently.
        AorImage backgroudImg = tog.targetGraphic.gameObject.GetComponent<AorImage>();

        AorImage graphicImg = tog.graphic.gameObject.GetComponent<AorImage>();

        if(backgroudImg != null)
        {
            backgroudImg.SetGray(bGray);
        }

        if(graphicImg != null)
        {
            graphicImg.SetGray(bGray);
        }
    }
    #endregion

    #region UI common
    
    /// <summary>
    /// RemoveAllListeners clears only listeners added from code, not those wired in the Inspector,
    /// so persistent listeners still fire alongside _Event.
    /// </summary>
    public static void JustAddOneButtonEvent(Button _Button, UnityEngine.Events.UnityAction _Event)
    {
        _Button.onClick.RemoveAllListeners();
        _Button.onClick.AddListener(_Event);
    }

    /// <summary>
    /// Appends a new entry on every call without checking the existing triggers, so calling it
    /// twice with the same type makes the callback run twice per event.
    /// </summary>
    public static void AddUnityEvent(EventTrigger tirgger, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> callBack)
    {
        EventTrigger.Entry NewEntry = new EventTrigger.Entry();
        NewEntry.eventID = type;
        NewEntry.callback = new EventTrigger.TriggerEvent();
        NewEntry.callback.AddListener(callBack);
        tirgger.triggers.Add(NewEntry);
    }
    /// <summary>
    /// SetParent with one argument keeps the world pose and rewrites local position, rotation and
    /// scale to match the new parent. With notModifyTransform true, the previous local values are
    /// saved and reapplied. The child then keeps its prefab-relative layout under the new parent
    /// instead of its old world placement.
    /// </summary>
    private static void UnderParent(Transform child, Transform parent, bool notModifyTransform = true)
    {
        if(notModifyTransform == true)
        {
            Vector3 childLocalPosition = child.localPosition;
            Quaternion childLocalRotation = child.localRotation;
            Vector3 childLocalScale = child.localScale;
            child.SetParent(parent);
            child.localPosition = childLocalPosition;
            child.localRotation = childLocalRotation;
            child.localScale = childLocalScale;
        }
        else
        {
            child.SetParent(parent);
        }
    }
    /// <summary>
    /// 将一个gameObect作为parent的child，parent为null只实例化，不做任何操作
    /// </summary>
    public static GameObject addChild(GameObject child, Transform parent,bool notModifyTransform = true)
    {
        // The clone is forced active even when the source is inactive, so an inactive template
        // object can stay in the scene and be copied. With a null parent the clone stays at the
        // scene root.
        GameObject go = GameObject.Instantiate(child) as GameObject;
        go.SetActive(true);
        if (parent != null)
        {
           UnderParent(go.transform, parent, notModifyTransform);
        }
        return go;
    }

    public static Transform NewTransform(string _Name,Transform _Parent)
    {
        Transform resultTF = null;
        // Find-or-create: an existing child named _Name is reused, so repeated calls return the
        // same Transform instead of adding duplicates. _Parent must be non-null, and a name
        // containing '/' is treated by Find as a path.
        Transform checkTransForm = _Parent.Find(_Name);
        if (checkTransForm != null)
        {
            resultTF = checkTransForm;
        }
        else
        {
            GameObject newGB = new GameObject(_Name);
            // With worldPositionStays false, the new object keeps its default local values
            // (origin, identity rotation, unit scale) relative to the parent.
            newGB.transform.SetParent(_Parent, false);
            resultTF = newGB.transform;
        }
        return resultTF;
    }
    /// <summary>
    /// 将一个gameObect作为parent的child，parent为null只实例化，不做任何操作
    /// </summary>
    public static GameObject addProxyChild(GameObject child, Transform parent, bool notModifyTransform = true, Action<GameObject> action = null)
    {
        // Same flow as addChild, but the copy is made through AorUIAssetLoader.Instantiate. action
        // runs after parenting, so it sees the final hierarchy.
        GameObject go = AorUIAssetLoader.Instantiate(child) as GameObject;
        go.SetActive(true);
        if (parent != null)
        {
            UnderParent(go.transform, parent, notModifyTransform);
        }
        if(action != null)
        {
            action(go);
        }
        return go;
    }
    /// <summary>
    /// 移除所有的子物体
    /// </summary>
    public static void ClearChildren(Transform tran)
    {
        if (null != tran)
        {
            // Destroy is deferred until the end of the frame, so children stay attached and
            // indices stay stable during the loop. childCount and GetChild keep reporting them
            // until then, so code that rebuilds children in the same frame still sees the old
            // ones; ClearChildrenImmediate avoids that.
            int ChildCount = tran.childCount;
            for (int i = 0; i < ChildCount; ++i)
            {
                Transform childObj = tran.GetChild(i);
                if (null != childObj)
                {
                    GameObject.Destroy(childObj.gameObject);
                }
            }
        }
    }

    public static void ClearChildrenImmediate(Transform tran)
    {
        if (null != tran)
        {
            int ChildCount = tran.childCount;
            // i never changes: the loop counts ChildCount down to zero and always takes child 0.
            // Each pass removes that child from the hierarchy, so the next child moves into index
            // 0.
            for (int i = 0; i < ChildCount;)
            {
                --ChildCount;
                Transform childObj = tran.GetChild(0);
                // Deactivating and detaching before DestroyImmediate takes the child out of the
                // parent's list at once.
                childObj.gameObject.SetActive(false);
                childObj.SetParent(null);
                GameObject.DestroyImmediate(childObj.gameObject);
            }
        }
    }
    #endregion
    #region String
    /// <summary>
    /// 获取中文数字, 100000以下的直接返回str
    /// </summary>
    public static string GetChineseNum(string str)
    {
        // Str2Long throws on non-numeric text such as "12a". Empty input logs an error and becomes
        // 0, which then returns the original str.
        string chineseWan = Lang.get("Unit_Wan");

        long num = Str2Long(str);

        float wanNum = 10000;

        if(num < 100000)
        {
            return str;
        }

        // Float division followed by a floor: 123456 gives 12.3456, floored to 12, followed by the
        // localized Unit_Wan text. Values up to 99999 are returned unchanged by the check above.
        return Mathf.FloorToInt(num / wanNum) + chineseWan;
    }

    /// <summary>
    /// 获取中文数字, 100000以下的直接返回str
    /// </summary>
    public static string GetChineseNum(long num)
    {
        // Same threshold as the string overload: below 100000 the plain digits are returned, and
        // 250000 becomes 25 plus Unit_Wan.
        string chineseWan = Lang.get("Unit_Wan");

        float wanNum = 10000;

        if (num < 100000)
        {
            return num.ToString();
        }

        return Mathf.FloorToInt(num / wanNum) + chineseWan;
    }

    public static string GetChineseNumDesc(int num)
    {
        // Looks up a localized word for the whole number by key, so 3 reads key "Num_3". A number
        // without a key gets whatever Lang.get returns for a missing key.
        var result = Lang.get("Num_" + num.ToString());
        
        return result;
    }

    /// <summary>
    /// 公元转换中文小写数字
    /// </summary>
    public static string ConverArabToChinese(int num)
    {
        // Digit-by-digit lookup, not a positional reading: 105 becomes the Num_1, Num_0 and Num_5
        // texts in sequence, with no tens or hundreds markers.
        string[] chinesNumList = new string[10]{ Lang.get("Num_0"), Lang.get("Num_1"), Lang.get("Num_2"), Lang.get("Num_3")
             , Lang.get("Num_4"), Lang.get("Num_5"), Lang.get("Num_6"), Lang.get("Num_7"), Lang.get("Num_8") , Lang.get("Num_9")};

        string resultStr = num.ToString();

        char[] charList = resultStr.ToCharArray();

        StringBuilder _StringBuilder = new StringBuilder();
        for (int i = 0; i < charList.Length; i++)
        {
            // Subtracting 48, the code of '0', turns each digit char into an index from 0 to 9.
            // num must be non-negative, because a '-' char has no entry in the table.
            int intNum = charList[i] - 48;
            string _NumToText = chinesNumList[intNum];
            _StringBuilder.Append(_NumToText);
        }

        return _StringBuilder.ToString();
    }
    /// <summary>
    /// 获取服务端传送时间数据转换成对应的时间
    /// </summary>
    public static int GetServerSeconds(int[] _Data)
    {
        // Expects at least six fields in the order year, month, day, hour, minute, second. The
        // DateTime constructor throws on out-of-range values such as month 13.
        if (_Data.Length < 6)
        {
            Log.Error("shu ju cuo wu");
            return 0;
        }
        System.DateTime serverDateTime = new System.DateTime(_Data[0], _Data[1], _Data[2], _Data[3], _Data[4], _Data[5]);
        // ToLocalTime treats the unspecified-kind epoch as UTC and shifts it into the device zone.
        // The server fields are therefore read as local wall-clock time, and the difference is in
        // Unix seconds. The int cast limits the result to what fits in 32 bits.
        System.DateTime unixDateTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        return (int)(serverDateTime.Subtract(unixDateTime).TotalSeconds);
    }

    public static string GetCrossShowTime(int _Data)
    {
        // In the custom format "MM/dd HH:mm" the '/' is the culture's date separator, so the
        // output varies with the device culture.
        System.DateTime _SystemTime = YoukiaCore.TimeKit.GetDateTime(_Data);
        return _SystemTime.ToString("MM/dd HH:mm");
    }

    public static int Str2Int(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            Log.Error("Error: Str2Int@ string is null..." + str);
            return 0;
        }

        // The pattern allows only an optional leading minus and digits, so " 12", "+5" and "1.0"
        // log a format error and give 0. Digit strings outside int range still reach
        // Convert.ToInt32, which throws OverflowException.
        if (!System.Text.RegularExpressions.Regex.IsMatch(str, "^-?\\d+$"))
        {
            Log.Error("format error: int");
            return 0;
        }

        return Convert.ToInt32(str);
    }

    public static int[] Str2IntArray(string str, char symbol)
    {
        if (string.IsNullOrEmpty(str))
        {
            Log.Error("Error: Str2IntArray@ string is null...");
            return new int[0];
        }

        string[] resultArray = str.Split(symbol);

        if (resultArray.Length < 1)
        {
            Log.Error("Error: " + str + " Str2IntArray@ string format is error");
            return new int[0];
        }

        int[] returnArr = new int[resultArray.Length];
        for (int i = 0; i < resultArray.Length; i++)
        {
            // Each piece goes straight to Convert.ToInt32. An empty piece from a doubled or
            // trailing separator, as in "1,,2" or "1,2,", throws FormatException instead of being
            // skipped.
            returnArr[i] = Convert.ToInt32(resultArray[i]);
        }
        return returnArr;
    }

    public static float Str2Float(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            Log.Error("Error: Str2Float@ string is null..." + str);
            return 0f;
        }

        // Convert.ToSingle parses with the current culture, so a decimal point or comma in config
        // text is read according to device settings. Invalid text throws rather than returning 0.
        return Convert.ToSingle(str);
    }

    /// <summary>
    /// Same rules as Str2Float, at double precision.
    /// </summary>
    public static double Str2Double(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            Log.Error("Error: Str2Float@ string is null..." + str);
            return 0d;
        }

        return Convert.ToDouble(str);
    }

    public static bool Str2Bool(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            Log.Error("Error: Str2Bool@ string is null..." + str);
            return false;
        }
        // Only "0" and "false" in any letter case map to false. Every other non-empty text,
        // including "no" or "off", counts as true.
        if (str == "0" || str.ToLower() == "false")
        {
            return false;
        }
        return true;
    }

    public static long Str2Long(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            Log.Error("Error: Str2Long@ string is null..." + str);
            return 0;
        }

        // Convert.ToInt64 throws on non-numeric or out-of-range text; only null and empty map to
        // 0.
        return Convert.ToInt64(str);
    }

    public static string[] Str2StrArray(string str, char symbol)
    {
        if (string.IsNullOrEmpty(str))
        {
            // Unlike the other converters, empty input returns an empty array silently, without
            // logging.
            return new string[0];
        }

        string[] resultArray = str.Split(symbol);
        return resultArray;
    }
    // 服务器某个返回id参数中出现多个用逗号分开，这里特地添加1个格式化方法
    public static string StrArray2Str(string[] strList, char symbol)
    {
        // Joins with the separator only between items, so {"1","2","3"} with ',' gives "1,2,3".
        // Null or empty input gives "", and a null element appends nothing.
        if (strList == null || strList.Length == 0) return "";

        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < strList.Length; i++)
        {
            builder.Append(strList[i]);
            if (i != strList.Length - 1)
            {
                builder.Append(symbol);
            }
        }
        return builder.ToString();
    }

    public static Vector2 Str2Vector2(string str, char symbol)
    {
        if (string.IsNullOrEmpty(str))
        {
            Log.Error("Error: Str2Vector2@ string is null...");
            return Vector2.zero;
        }

        string[] resultArray = str.Split(symbol);
        // Exactly two parts are required: "1,2,3" logs an error and yields Vector2.zero rather
        // than dropping the third value.
        if (resultArray.Length == 2)
        {
            return new Vector2(Convert.ToSingle(resultArray[0]), Convert.ToSingle(resultArray[1]));
        }
        else
        {
            Log.Error("Error: " + str + " Str2Vector2@ string format is error");
            return Vector2.zero;
        }
    }

    public static Vector2 Int2Vector2(int[] intArr, float size = 1.0f)
    {
        // size divides both components, so {300, 150} with size 100 gives (3, 1.5). Arrays of any
        // other length give zero, and a null array throws.
        if (intArr.Length == 2)
        {
            return new Vector2(intArr[0] / size, intArr[1] / size);
        }
        return Vector2.zero;
    }

    public static Vector3 Str2Vector3(string str, char symbol)
    {
        if (string.IsNullOrEmpty(str))
        {
            Log.Error("Error: Str2Vector2@ string is null...");
            return Vector3.zero;
        }

        string[] resultArray = str.Split(symbol);
        // Exactly three parts are required, mirroring Str2Vector2.
        if (resultArray.Length == 3)
        {
            return new Vector3(Convert.ToSingle(resultArray[0]), Convert.ToSingle(resultArray[1]), Convert.ToSingle(resultArray[2]));
        }
        else
        {
            Log.Error("Error: " + str + " Str2Vector3@ string format is error");
            return Vector3.zero;
        }
    }

    public static string Vector2ToString(Vector2 vec)
    {
        // Float formatting follows the current culture. In cultures with a decimal comma, the
        // output no longer splits cleanly on ',' when read back.
        return string.Format("{0},{1}", vec.x, vec.y);
    }

    public static double DoubleAdd(double x,double y)
    {
        // Each double is converted to decimal, which keeps at most 15 significant digits, so
        // binary noise is trimmed before the addition. 0.1 + 0.2 gives exactly 0.3 here, instead
        // of 0.30000000000000004. NaN, infinity or values beyond the decimal range of about 7.9e28
        // make the decimal constructor throw OverflowException.
        decimal decimal_x = new decimal(x);

        decimal decimal_y = new decimal(y);

        decimal added = decimal.Add(decimal_x, decimal_y);

        return decimal.ToDouble(added);
    }

    public static double DoubleSub(double x,double y)
    {
        // Same decimal round trip as DoubleAdd, so 0.3 - 0.1 gives 0.2.
        decimal decimal_x = new decimal(x);

        decimal decimal_y = new decimal(y);

        decimal sub = decimal.Subtract(decimal_x,decimal_y);

        return decimal.ToDouble(sub);
    }

    public static double DoubleMul(double x, double y)
    {
        // Same round trip; GetValue uses it to scale raw config values by 0.0001 without float
        // noise, so 1234 gives 0.1234.
        decimal decimal_x = new decimal(x);

        decimal decimal_y = new decimal(y);

        decimal sub = decimal.Multiply(decimal_x, decimal_y);

        return decimal.ToDouble(sub);
    }

    public static double DoubleDiv(double x, double y)
    {

        // Divides in decimal, so y equal to 0 throws DivideByZeroException instead of giving
        // infinity as double division would.
        decimal decimal_x = new decimal(x);

        decimal decimal_y = new decimal(y);

        decimal sub = decimal.Divide(decimal_x, decimal_y);

       return decimal.ToDouble(sub);
    }
    /// <summary>
    /// utf-16 四字节编码
    /// 将utf-16 四字节编码还原为真正的Unicode整型数值
    /// </summary>
    /// <param name="Bint"></param>
    /// <param name="LowHeight"> 默认为low</param>
    /// <returns></returns>
    public static int UTF16ToEmoji(int Bint,  bool LowHeight = true)
        {
        // Works on the bitwise complement of Bint. c comes from its upper 16 bits and d from its
        // lower 15 bits, each XOR-ed with surrogate base values. The two pieces are shifted and
        // ORed into one number, and 0x10000 is added, so the result is never below 0x10000.
        int a = ~Bint;
        int b = a >> 16;
        int c = b ^ 0xffff;
        int d = a & 0x7fff;
        int e = d ^ 0xffff;
        int f = e ^ 0xd800;
        int g = f << 2;
        int i = c ^ 0xdc00;
        int l = i >> 8;
        int m = (g | l) << 8;
        int n = c ^ 0xdc00;
        int o = n & 0xff;
        int p = m | o;
        return p + 0x10000;
        }
    /// <summary>
    /// string 类型 将 汉字全角替换成半角
    /// </summary>
    public static string ToDBC(string input)
    {
        // Maps full-width forms back to ASCII. The ideographic space U+3000 (12288) becomes a
        // plain space. U+FF01 to U+FF5E (65281 to 65374) move down by 65248, so full-width '！' at
        // 65281 becomes '!' at 33. Every other character is copied unchanged.
        char[] c = input.ToCharArray();
        for (int i = 0; i < c.Length; i++)
        {
            if (c[i] == 12288)
            {
                c[i] = (char)32;
                continue;
            }
            if (c[i] > 65280 && c[i] < 65375)
                c[i] = (char)(c[i] - 65248);
        }
        return new string(c);
    }
    public static string SpaceToSBC(string input)
    {
        // Inverse of the space rule in ToDBC only: each ASCII space becomes U+3000, and all other
        // characters stay as they are.
        char[] c = input.ToCharArray();
        for (int i = 0; i < c.Length; i++)
        {
            if (c[i] == ' ')
            {
                c[i] = (char)12288;
            }
        }
        return new string(c);
    }

    /// <summary>
    /// 检测字符串中是否含有全角字符
    /// </summary>
    public static bool CheckHasDBC(string value)
    {
        // Stops at the first full-width character and logs it, so later ones are not reported.
        for (int i = 0; i < value.Length; i++)
        {
            char ch = value[i];
            if (IsDBC(ch))
            { 
                Log.Warning("The string has DBC Code, the code is :" + ch);
                return true;

            }
        }
        return false;
    }
    /// <summary>
    /// 全角判断
    /// </summary>
    public static bool IsDBC(char c)
    {
        // Same ranges that ToDBC converts: U+FF01 to U+FF5E, plus U+3000.
        return (c > 65280 && c < 65375) || (c == 12288);
    }
    /// <summary>
    /// 计算  字符长度  中文代替2个字符 
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    public static int CharacterLength(string content)
    {    //替换特殊字符
        // Counts each ASCII character as 1 and every other character as 2. Existing '?' characters
        // are first turned into 'a'. ASCII encoding then replaces each non-ASCII character with
        // '?' (byte 63), so every 63 in the buffer marks a wide character. Two Latin letters
        // followed by one Chinese character give bytes 97, 98, 63 and a count of 1 + 1 + 2 = 4.
        content = content.Replace('?', 'a');

        //ASCII编码将不规则文字替换为？
        byte[] textBytes = Encoding.ASCII.GetBytes(content);

        int count = 0;
        for (int i = 0; i < textBytes.Length; i++)
        {
            if (63 == textBytes[i])
            {
                //中文问号
                count += 2;
            }
            else
            {
                count += 1;
            }
        }
        return count;

    }
    /// <summary>  
    /// 将一个字符串转换为UNICODE编码格式的字符串  
    /// </summary>  
    /// <param name="source"></param>  
    /// <returns></returns>  
    public static string String2Unicode(string source)
    {
        byte[] bytes = Encoding.Unicode.GetBytes(source);
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < bytes.Length; i += 2)
        {
            stringBuilder.AppendFormat("\\u{0}{1}", bytes[i + 1].ToString("x").PadLeft(2, '0'), bytes[i].ToString("x").PadLeft(2, '0'));
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// 包含
    /// </summary>
    public static List<string> TargetStirngList(char begin, char end, string resource)
    {
        // Scans once, collecting each span from a begin character to the next end character, both
        // included. A begin seen inside an open span is simply copied, and an unclosed span at the
        // end is dropped. With '[' and ']', the text "a[b]c[d" yields only "[b]".
        List<string> resultArray = new List<string>();
        bool started = false;
        string resultStr = "";
        for (int i = 0; i < resource.Length; i++)
        {
            if (!started)
            {
                if (resource[i].Equals(begin))
                {
                    started = true;
                    resultStr += resource[i].ToString();
                }
            }
            else
            {
                resultStr += resource[i].ToString();
                if (resource[i].Equals(end))
                {
                    started = false;
                    resultArray.Add(resultStr);
                    resultStr = "";
                }
            }
        }
        return resultArray;
    }

    /// <summary>
    /// 去掉文本中一些富文本标记
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string DeleteRichTextSymbolInText(string text)
    {
        // Strips bold, italic, size, color, material and quad tags, in that order. Each helper
        // removes opening and closing forms independently, so unmatched tags go too.
        text = DeleteRichText_Boldface(text);
        text = DeleteRichText_Italics(text);
        text = DeleteRichText_Size(text);
        text = DeleteRichText_Color(text);
        text = DeleteRichText_Material(text);
        text = DeleteRichText_quad(text);
        return text;
    }

    /// <summary>
    /// 去掉文本中粗体标记
    /// </summary>
    public static string DeleteRichText_Boldface(string text)
    {
        // Case-insensitive, so <B> and </B> are removed as well.
        Regex regex = new Regex("<b>", RegexOptions.IgnoreCase);
        text = regex.Replace(text, "");
        Regex regex1 = new Regex("</b>", RegexOptions.IgnoreCase);
        text = regex1.Replace(text, "");
        return text;
    }

    /// <summary>
    /// 去掉文本中斜体标记
    /// </summary>
    public static string DeleteRichText_Italics(string text)
    {
        Regex regex = new Regex("<i>", RegexOptions.IgnoreCase);
        text = regex.Replace(text, "");
        Regex regex1 = new Regex("</i>", RegexOptions.IgnoreCase);
        text = regex1.Replace(text, "");
        return text;
    }

    /// <summary>
    /// 去掉文本中改变大小标记
    /// </summary>
    public static string DeleteRichText_Size(string text)
    {
        // The opening pattern is case-sensitive and accepts digits only, so "<size=1.5>" and
        // "<SIZE=20>" stay. Closing tags of any case are removed.
        Regex regex = new Regex("<size=[0-9]+?>");
        text = regex.Replace(text, "");
        Regex regex1 = new Regex("</size>", RegexOptions.IgnoreCase);
        text = regex1.Replace(text, "");
        return text;
    }

    /// <summary>
    /// 去掉文本中颜色标记
    /// </summary>
    public static string DeleteRichText_Color(string text)
    {
        // The lazy .+? stops at the first '>', so both "<color=red>" and "<color=#ff0000>" match.
        // The opening pattern is case-sensitive.
        Regex regex = new Regex("<color=.+?>");
        text = regex.Replace(text, "");
        Regex regex1 = new Regex("</color>", RegexOptions.IgnoreCase);
        text = regex1.Replace(text, "");
        return text;
    }

    public static string DeleteRichText_Material(string text)
    {
        // Same lazy matching as DeleteRichText_Color, applied to material tags.
        Regex regex = new Regex("<material=.+?>");
        text = regex.Replace(text, "");
        Regex regex1 = new Regex("</material>", RegexOptions.IgnoreCase);
        text = regex1.Replace(text, "");
        return text;
    }
    /// <summary>
    /// 去掉文本中quad标记
    /// </summary>

    public static string DeleteRichText_quad(string text)
    {

        // Removes the whole quad tag up to its first '>', together with any attributes inside it;
        // quad tags have no closing form to remove.
        Regex regex = new Regex("<quad.+?>");

        text = regex.Replace(text, "");

        return text;

    }

    /// <summary>
    /// Regex.Split on starSymbol cuts the text into pieces. Each piece that also contains endSymbol
    /// contributes the part before its first endSymbol. The piece before the first start match
    /// counts too when it contains endSymbol. Example: "a{localization:1-2}b" with "{localization:"
    /// and "}" yields ["1-2"]. Both symbols are regex patterns, so callers must escape any special
    /// characters.
    /// </summary>
    public static List<string> ReplaceRegax(string text, string starSymbol, string endSymbol)
    {
        List<string> replaceStringArray = new List<string>();
        var strs = Regex.Split(text, starSymbol);
        foreach (var str in strs)
        {
            var m = Regex.Split(str, endSymbol);
            if (m.Length > 1)
            {
                replaceStringArray.Add(m[0]);
            }
        }
        return replaceStringArray;
    }
    #endregion

    /// <summary>
    /// Part items map to a sprite name through the out parameter: equipment parts and treasure
    /// blueprint parts share one name, and card parts use another. Other types return false with an
    /// empty name.
    /// </summary>
    public static bool IsDebris(int type, out string _String)
    {
        if ((int)ItemChildType.equipment_part == type || (int)ItemChildType.treasure_blueprint_part == type)
        {
            _String = "ItemPref_Debris";
            return true;
        }
        if ((int)ItemChildType.card_part == type)
        {
            _String = "ResIcon_Sense";
            return true;
        }
        _String = "";
        return false;
    }


    /// <summary>
    /// 去掉文本中超链接标记
    /// </summary>
    public static string FilterHrefText(string text,string colorText = "green")
    {
        // Group 2 is the link's inner text. The colour wrapper named by colorText and any
        // "</color>" are removed from it, and the whole anchor is replaced by what remains. "<a
        // href=1,2><color=green>1,2</color></a>" becomes "1,2", which undoes ToCoordText with its
        // default colour. Singleline lets the inner text span several lines.
        Regex r = new Regex(@"<a href=([^>\n\s]+)>(.*?)(</a>)", RegexOptions.Singleline);

        MatchCollection mc = r.Matches(text);
        foreach (Match ma in mc)
        {
            string replaceString = ma.Groups[2].Value.Replace(string.Format("<color={0}>", colorText), "").Replace("</color>", "");
            text = text.Replace(ma.Value, replaceString);
        }
        return text;
    }
    /// <summary>
    /// 筛选文本中坐标
    /// </summary>
    public static string DecodeLocationText(string text)
    {
        // Three passes. Pairs of 1 to 3 digits around an ASCII comma are checked with
        // MapViewController.CheckEnableJump, then pairs around a full-width comma. Allowed pairs
        // become a "{localization:x-y}" placeholder, whose '-' keeps later passes from matching it
        // again. Finally each placeholder is swapped for a ToCoordText link, so "go 12,34" becomes
        // "go <a href=12,34><color=green>12,34</color></a>" when 12,34 is jumpable.
        MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(text, "[0-9]{1,3},[0-9]{1,3}", RegexOptions.IgnoreCase);
        foreach (Match ma in mc)
        {
            string maString = ma.Value;
            string[] coordPair = maString.Split(',');
            if (coordPair.Length > 1 && coordPair[0].Length <= 4 && coordPair[1].Length <= 4)
            {
                int x = Str2Int(coordPair[0]);
                int y = Str2Int(coordPair[1]);
                //主城
                if (MapViewController.CheckEnableJump(x, y))
                {
                    string localizationString = string.Format("{0}localization:{1}-{2}{3}", '{', coordPair[0], coordPair[1], '}');
                
                    // string.Replace changes every occurrence of the same pair at once, so a
                    // repeated coordinate is handled when its first match is processed.
                    text = text.Replace(ma.Value, localizationString);
                }
            }
        }
        MatchCollection mc1 = System.Text.RegularExpressions.Regex.Matches(text, "[0-9]{1,3}，[0-9]{1,3}", RegexOptions.IgnoreCase);
        foreach (Match ma in mc1)
        {
            string maString = ma.Value;
            string[] coordPair = maString.Split('，');
            if (coordPair.Length > 1 && coordPair[0].Length <= 4 && coordPair[1].Length <= 4)
            {
                int x = Str2Int(coordPair[0]);
                int y = Str2Int(coordPair[1]);
                //主城
                if (MapViewController.CheckEnableJump(x, y))
                {
                    string localizationString = string.Format("{0}localization:{1}-{2}{3}", '{', coordPair[0], coordPair[1], '}');

                    text = text.Replace(ma.Value, localizationString);
                }
            }
        }

        Regex localizationRegex = new Regex(@"{localization:[0-9]+?-[0-9]+?}", RegexOptions.IgnoreCase);

        if (localizationRegex.IsMatch(text))
        {
            // ReplaceRegax returns the placeholder contents in text order, such as "12-34". index
            // pairs them with the regex matches, which are also in text order.
            var localizationArr = ReplaceRegax(text, "{localization:", "}");

            MatchCollection localizationArrCollect = System.Text.RegularExpressions.Regex.Matches(text, @"{localization:[0-9]+?-[0-9]+?}");
            int index = 0;

            foreach (Match ma in localizationArrCollect)
            {
                // '-' is turned back into ',' so the link both shows and targets "12,34".
                text = text.Replace(ma.Value, ToCoordText(localizationArr[index].Replace('-', ',')));

                index++;
            }
        }

        return text;
    }

    public static string GetTime(long time)
    {
        // Treats time as Unix seconds. Multiplying by 10,000,000 gives ticks, which are added to
        // the local-time epoch and formatted as a 24-hour clock. In a UTC zone, 3661 seconds gives
        // "01:01:01".
        System.DateTime unixDateTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        long lTime = time * 10000000;
        System.TimeSpan toNow = new System.TimeSpan(lTime);
        string st = unixDateTime.Add(toNow).ToString("HH:mm:ss");

        return st;
    }

    public static DateTime GetDateTime(long time)
    {
        // Same conversion as GetTime, but returns the DateTime itself.
        System.DateTime unixDateTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        long lTime = time * 10000000;
        System.TimeSpan toNow = new System.TimeSpan(lTime);

        DateTime dateText = unixDateTime.Add(toNow);

        return dateText;
    }
    /// <summary>
    /// 获取当前时间在这天的秒数
    /// </summary>
    /// <returns></returns>
    public static int GetCurrentDaySecondByDateTime(DateTime dateTime)
    {
        // Seconds since midnight of the given DateTime: 13:05:09 gives 46800 + 300 + 9 = 47109.
        return dateTime.Hour * 3600 + dateTime.Minute * 60 + dateTime.Second;
    }


    public static string GetTimeDesc(long time,int digit = 3)
    {
        // Hours do not wrap at 24, so 90061 seconds gives "25:01:01". digit 1 returns only the
        // seconds within the minute. digit 2 returns minutes and seconds within the hour, so 3725
        // gives "02:05" and the hour is dropped.
        int hours = (int)(time / 3600);

        int min = (int)(time % 3600) / 60;

        int sec = (int)(time % 3600) % 60;
        if(1 == digit)
        {
            return sec.ToString("D2");
        }else if(2 == digit)
        {
            return min.ToString("D2") + ":" + sec.ToString("D2");
        }

        return hours.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");
    }

    public static string GetTimeDescExtra(long time)
    {
        Log.Info(time.ToString());
        // The base is five hours earlier than midnight at the Unix epoch, so time is shown on a
        // clock five hours behind UTC, whatever the device zone. The 's' pattern gives sortable
        // "yyyy-MM-ddTHH:mm:ss" text, and the 'T' is swapped for a space.
        DateTime startTime = new DateTime(1969, 12, 31, 19, 0, 0);
        DateTime targetTime = startTime.AddSeconds(time);
        string targetStr= targetTime.GetDateTimeFormats('s')[0].ToString();
        targetStr = targetStr.Replace('T', ' ');
        return targetStr;
    }

    public static string GetTimeChineseDesc(long time)
    {
        // Each non-zero hour or minute part is written with its localized unit and no separator
        // between parts, and the seconds part is always written. 3725 gives "1 {Unit_Hour}2
        // {Unit_Minute}5 {Unit_Second}", and 7200 gives "2 {Unit_Hour}0 {Unit_Second}".
        StringBuilder builder = new StringBuilder();
        int hours = (int)(time / 3600);

        int min = (int)((time % 3600) / 60);

        int sec = (int)((time % 3600) % 60);
        if (hours > 0)
        {
            builder.Append(string.Format("{0} {1}", hours, Lang.get("Unit_Hour")));
        }
        if (min > 0)
        {
            builder.Append(string.Format("{0} {1}", min, Lang.get("Unit_Minute")));
        }
        if (sec >= 0 || (hours == 0 && min == 0))
        {
            builder.Append(string.Format("{0} {1}", sec, Lang.get("Unit_Second")));
        }
        return builder.ToString();
    }

    /// <summary>

    /// 获取带天数的时间描述

    /// </summary>

    /// <param name="time"></param>

    /// <returns></returns>

    public static string GetTimeChineseDescWithDay(long time, bool bShowSecend = true, bool bShowSecondLessThanADay = false)
    {
        // Days are written with a fixed English "Day" or "Days" label, then the remainder is
        // written as zero-padded HH:MM:SS. 90061 gives "1 Day 01:01:01", and 59 gives "00:00:59";
        // times under a day have no day part.
        StringBuilder builder = new StringBuilder();

        long lessThanADaySecond = time % 86400;

        long day = time / 86400;

        if (day == 1)
        {
            builder.Append(string.Format("{0} Day ", day));
        }
        else if (day > 1)
        {

            builder.Append(string.Format("{0} Days ", day));

        }



        int hours = (int)(lessThanADaySecond / 3600);
        int min = (int)((lessThanADaySecond % 3600)/60);
        int sec = (int)((lessThanADaySecond % 3600) % 60);

        // Each of the three chains pads a single digit with a leading zero, and zero takes its own
        // branch that prints "00".
        if (hours > 0 && hours < 10)
        {
            builder.Append(string.Format("0{0}:", hours));
        }
        else if (hours == 0)
        {
            builder.Append(string.Format("00:"));
        }
        else
        {

            builder.Append(string.Format("{0}:", hours));
        }
        if (min > 0 && min < 10)
        {
            builder.Append(string.Format("0{0}:", min));
        }
        else if (min == 0)
        {
            builder.Append(string.Format("00:"));
        }
        else
        {
            builder.Append(string.Format("{0}:", min));
        }
        if (sec > 0 && sec < 10)
        {
            builder.Append(string.Format("0{0}", sec));
        }
        else if (sec == 0)
        {
            builder.Append(string.Format("00"));
        }
        else
        {
            builder.Append(string.Format("{0}", sec));
        }
        return builder.ToString();
    }

    public static string GetTimeEnglishDescWithDay(long time)
    {
        // Produces the same text as GetTimeChineseDescWithDay, through the same branches.
        StringBuilder builder = new StringBuilder();

        long lessThanADaySecond = time % 86400;

        long day = time / 86400;

        if (day == 1)
        {
            builder.Append(string.Format("{0} Day ", day));
        }
        else if (day > 1)
        {
            builder.Append(string.Format("{0} Days ", day));
        }

        int hours = (int)(lessThanADaySecond / 3600);
        int min = (int)((lessThanADaySecond % 3600) / 60);
        int sec = (int)((lessThanADaySecond % 3600) % 60);

        if (hours > 0 && hours < 10)
        {
            builder.Append(string.Format("0{0}:", hours));
        }
        else if (hours == 0)
        {
            builder.Append(string.Format("00:"));
        }
        else
        {

            builder.Append(string.Format("{0}:", hours));
        }
        if (min > 0 && min < 10)
        {
            builder.Append(string.Format("0{0}:", min));
        }
        else if (min == 0)
        {
            builder.Append(string.Format("00:"));
        }
        else
        {
            builder.Append(string.Format("{0}:", min));
        }
        if (sec > 0 && sec < 10)
        {
            builder.Append(string.Format("0{0}", sec));
        }
        else if (sec == 0)
        {
            builder.Append(string.Format("00"));
        }
        else
        {
            builder.Append(string.Format("{0}", sec));
        }
        return builder.ToString();
    }


    public static string GetTimeChineseDescWithDay_2(long time, bool bShowSecend = true, bool bShowSecondLessThanADay = false)
    {
        // Writes only the non-zero day, hour and minute parts, each followed by its localized unit
        // and a space. Seconds stand alone when every larger part is zero, so 0 gives "0
        // {Unit_Second} ". Otherwise they show when non-zero and bShowSecend is true. With
        // bShowSecend false they appear only under a day, when bShowSecondLessThanADay is true and
        // they are non-zero. 3605 gives "1 {Unit_Hour_2} 5 {Unit_Second} " by default.
        StringBuilder builder = new StringBuilder();

        long lessThanADaySecond = time % 86400;

        long day = time / 86400;

        if (day > 0)
        {
            builder.Append(string.Format("{0} {1} ", day, Lang.get("Unit_Day")));
        }

        int hours = (int)(lessThanADaySecond / 3600);
        int min = (int)((lessThanADaySecond % 3600) / 60);
        int sec = (int)((lessThanADaySecond % 3600) % 60);

        if (hours > 0)
        {
            builder.Append(string.Format("{0} {1} ", hours, Lang.get("Unit_Hour_2")));
        }
        if (min > 0)
        {
            builder.Append(string.Format("{0} {1} ", min, Lang.get("Unit_Minute_2")));
        }

        if (day == 0 && hours == 0 && min == 0)
        {
            builder.Append(string.Format("{0} {1} ", sec, Lang.get("Unit_Second")));
        }
        else if (bShowSecend)
        {
            if (sec > 0)
            {
                builder.Append(string.Format("{0} {1} ", sec, Lang.get("Unit_Second")));
            }
        }
        else if (day <= 0 && bShowSecondLessThanADay && sec > 0)
        {
            builder.Append(string.Format("{0} {1} ", sec, Lang.get("Unit_Second")));
        }
        return builder.ToString();
    }

    public static int GetTimeAndResChangeRmb(ResType res, int num)
    {
        int changeRmb = 0;
        // Builds an ItemData for the resource id to read its count, and checks IsRes before
        // pricing it; non-resource items cost 0.
        ItemData data = ItemData.GetNewItemData((long)res, null, num);
        if (data != null && data.IsRes)
        {
            changeRmb += GetTimeOrResChangeRmb(0, data.count);
        }
        return changeRmb;
    }

    public static int GetTimeAndResChangeRmb(long timeNum,  List<ItemData> res = null)
    {
        // Time is priced once, then each resource entry separately. GetTimeOrResChangeRmb rounds
        // up on every call, so two entries costing 0.3 each add 1 + 1 = 2, not 1.
        int changeRmb = 0;

        changeRmb += GetTimeOrResChangeRmb(timeNum, 0);
        if (res != null)
        {
            for (int i = 0; i < res.Count; i++)
            {
                if (res[i].IsRes)
                {
                    changeRmb += GetTimeOrResChangeRmb(0, res[i].count);
                }
            }
        }
        return changeRmb;
    } 
    //_ResourceConfig[][  0 类型          1  数量]
    public static int GetTimeAndResChangeRmb(long _TimeNum, long[][] _ResourceConfig)
    {
        // Each row is [resource id, amount]. Rows with fewer than two entries, or whose id (cast
        // to int) is not a defined ResType, are skipped, and each remaining amount is priced and
        // rounded on its own.
        long[][] _ResourceConfigTemp = _ResourceConfig;
        int changeRmb = 0;

        changeRmb += GetTimeOrResChangeRmb(_TimeNum, 0);
        if (_ResourceConfigTemp != null)
        {
            for (int i = 0; i < _ResourceConfigTemp.GetLength(0); i++)
            {
                if (_ResourceConfigTemp[i].Length >1 && IdInEnum<ResType>((int)_ResourceConfigTemp[i][0]))
                {
                    changeRmb += GetTimeOrResChangeRmb(0, _ResourceConfigTemp[i][1]);
                }
            }
        }
        return changeRmb;
    }
    /// <summary>
    /// 时间或资源转换为元宝，参数为秒数和资源数
    /// </summary>
    /// <param name="timeNum"></param>
    /// <param name="resNum"></param>
    /// <returns></returns>
    private static int GetTimeOrResChangeRmb(long timeNum,long resNum)
    {
        // Adds GetCostCount from every TimeResChangeConfig of type 1 for a positive time, and from
        // every one of type 2 for a positive resource amount. The total is then rounded up, so 2.1
        // becomes 3. Non-positive inputs contribute nothing, so (0, 0) returns 0.
        double changeRmb = 0;

        TimeResChangeConfig[] resChangeConfigs = ConfigManager.Instance.GetConfigDic<TimeResChangeConfig>();

        for (int i = 0; i < resChangeConfigs.Length; i++)
        {
            if (timeNum > 0 && resChangeConfigs[i].type == 1)
            {
                changeRmb += resChangeConfigs[i].GetCostCount(timeNum);
            }
            if (resNum > 0 && resChangeConfigs[i].type == 2)
            {
                changeRmb += resChangeConfigs[i].GetCostCount(resNum);
            }
        }
        return Mathf.CeilToInt((float)changeRmb);
    }


    /// <summary>
    /// 资源信息
    /// </summary>
    /// <param name="num"></param>
    /// <param name="onlyNumber"></param>
    /// <returns></returns>
    public static string ResCountToString(long num, bool onlyNumber = false)
    {
        // Scales by the ten-thousand unit: two decimals for five-digit values and one decimal for
        // six-digit values. 12345 gives "12.34" and 123456 gives "123.4", each followed by
        // Unit_Wan unless onlyNumber is true. Values below 10000 return as plain digits with no
        // unit. The integer division before the floating divide truncates, so 12349 still gives
        // "12.34".
        string str = "";
        if (num >= 1000000)
        {
            str = (num / 1000).ToString();
        }
        else if (num >= 100000)
        {
            str = (num / 100 / 10.0).ToString("000.0");
        }
        else if (num >= 10000)
        {
            str = (num / 10 / 100.0).ToString("00.00");
        }
        else if (num >= 10000)
        {
            str = (num / 10 / 100.0).ToString("0.00");
        }
        else
        {
            return num.ToString();
        }

        if (onlyNumber)
        {
            return str;
        }
        else
        {
           return str + Lang.get("Unit_Wan");
        }
    }
    public static string ResCountToString2(long num, int showUnitCount=1)
    {
        // Takes off whole hundred-millions (Unit_Yi), then ten-thousands (Unit_Wan), and stops
        // once showUnitCount units are used. The leftover digits are appended only if units
        // remain. For 123456789, a count of 1 gives "1{Yi}", 2 gives "1{Yi}2345{Wan}", and 3 adds
        // "6789". A zero unit is skipped without using up the count, so 50000 with count 1 gives
        // "5{Wan}".
        string str = "";
        if (num >= 100000000)
        {
            str += (num / 100000000) + Lang.get("Unit_Yi");
            num = num % 100000000;
            showUnitCount--;
            if (showUnitCount == 0)
            {
                return str;
            }
        }
        if (num >= 10000)
        {
            str += (num / 10000) + Lang.get("Unit_Wan");
            num = num % 10000;
            showUnitCount--;
            if (showUnitCount == 0)
            {
                return str;
            }
        }

        str += num;

        return str;
    }

    /// <summary>
    /// 获取晚上几点过几点
    /// </summary>
    /// <param name="lastTime"></param>
    /// <returns></returns>
    public static long GetSecondsOfDay(long lastTime)
    {

        // Uses the same base as GetTimeDescExtra, five hours behind UTC, and returns seconds since
        // midnight on that clock. A timestamp whose clock reads 20:30:00 gives 73800.
        DateTime lastTimeDateFormat = new DateTime(1969, 12, 31, 19, 0, 0);
        DateTime targetTime = lastTimeDateFormat.AddSeconds(lastTime);
        long secondOfDay = targetTime.Hour * 60 * 60 + targetTime.Minute * 60 + targetTime.Second;
        return secondOfDay;
    }
    /// <summary>
    /// 将多少秒转换为多少：多少：多少
    /// </summary>
    /// <param name="_SecondS"></param>
    public static string ConvertSecondSTo_h_m_s(long _SecondS)
    {
        //将多少秒转换为多少：多少：多少
        string _ResultString = "";
        // Days are split off, and the hour field is what remains after whole days. 90061 gives
        // days 1, hours 25 - 24 = 1, minutes 1 and seconds 1, shown as "1{Unit_Day} 01:01:01".
        // Minutes and seconds come from the remainder within the hour.
        int dayTimeEnum = 24 * 60 * 60;
        try
        {
            //天数
            long _DayNumber = _SecondS / dayTimeEnum;
            //小时
            long _HourNumber = (_SecondS / 3600) - _DayNumber * 24;
            //分钟
            long _MinCount = (_SecondS % 3600) / 60;
            //秒
            long _Second = (_SecondS % 3600) % 60;
            if (_DayNumber > 0)
            {
                _ResultString += _DayNumber.ToString() + Lang.get("Unit_Day") + " ";
            }
            if (_HourNumber < 10)
            {
                _ResultString += "0" + _HourNumber.ToString();
            }
            else
            {
                _ResultString += _HourNumber.ToString();
            }
            _ResultString += ":";
            if (_MinCount < 10)
            {
                _ResultString += "0" + _MinCount.ToString();
            }
            else
            {
                _ResultString += _MinCount.ToString();
            }
            _ResultString += ":";
            if (_Second < 10)
            {
                _ResultString += "0" + _Second.ToString();
            }
            else
            {
                _ResultString += _Second.ToString();
            }
        }
        catch (Exception _ApError)
        {
            Log.Warning("Catch:" + _ApError.Message);
        }
        return _ResultString;
    }

    public static string ConvertSecondSTo_h_m(long _SecondS)
    {
        //将多少秒转换为多少：多少
        string _ResultString = "";
        try
        {
            // Hours do not wrap at a day and seconds are dropped, so 90061 gives "25:01".
            long _HourNumber = _SecondS / 3600;
            if (_HourNumber < 10)
            {
                _ResultString += "0" + _HourNumber.ToString();
            }
            else
            {
                _ResultString += _HourNumber.ToString();
            }
            _ResultString += ":";
            long _MinCount = (_SecondS % 3600) / 60;
            if (_MinCount < 10)
            {
                _ResultString += "0" + _MinCount.ToString();
            }
            else
            {
                _ResultString += _MinCount.ToString();
            }
        }
        catch (Exception _ApError)
        {
            Log.Warning("Catch:" + _ApError.Message);
        }
        return _ResultString;
    }

    /// <summary>
    /// 将多少：多少：多少转换为秒
    /// </summary>
    /// <param name="_Time"></param>
    /// <returns></returns>
    public static int Convert_h_m_sToSecondS(string _Time)
    {
        // Needs at least three ':'-separated fields, or the indexing throws. A field that TryParse
        // cannot read counts as 0, so "01:xx:30" gives 3600 + 0 + 30 = 3630.
        string[] _AllTimeString = _Time.Split(':');
        int _Hours = 0;
        int _Mins = 0;
        int _Seconds = 0;
        int.TryParse(_AllTimeString[0], out _Hours);
        int.TryParse(_AllTimeString[1], out _Mins);
        int.TryParse(_AllTimeString[2], out _Seconds);
        _Hours *= 3600;
        _Mins *= 60;
        _Seconds = _Hours + _Mins + _Seconds;
        return _Seconds;
    }
    /// <summary>
    /// 获取当天0点开始到现在的秒数
    /// </summary>
    /// <returns></returns>
    public static int GetCurrentDaySecondS()
    {
        // Reads the current time from TimeKit.GetNowDateTime, not DateTime.Now.
        DateTime nowTime = YoukiaCore.TimeKit.GetNowDateTime();
        return nowTime.Hour * 3600 + nowTime.Minute * 60 + nowTime.Second;
    }

    /// <summary>
    /// 获取的时间格式化 1、刚刚 2、1分钟前 3、1小时前 4、1天前
    /// </summary>
    /// <returns>The time format.</returns>
    /// <param name="time">Time.</param>
    public static string GetTimeFormat(long time)
    {
        // A zero timestamp short-circuits to a fixed coloured text. Otherwise the gap to TimeKit's
        // current Unix time picks one bucket and truncates. 45 seconds uses GameUtils_2, 7200
        // seconds gives 2 with GameUtils_4, and 90000 gives 1 with GameUtils_5. A timestamp equal
        // to now or in the future shows as 1 in the seconds bucket.
        string strTime = "";

        if(time.Equals(0))
        {
            return ColorTools.HandlerTextAddColor(new Color(179f/255, 247f/255, 112f/255),Lang.get("GameUtils_1"));
        }

        //服务器时间
        long nowTime = YoukiaCore.TimeKit.GetNowUnixTime();

        //相差时间
        long subTime = nowTime - time;

        if (subTime < 60)
        {
            if (subTime <= 0)
                subTime = 1;
            //一分钟之内的
            strTime = subTime + Lang.get("GameUtils_2");
        }else if(subTime >= 60 && subTime < 60 * 60)
        {
            //一小时内的
            strTime = (subTime / 60) + Lang.get("GameUtils_3");
        }else if(subTime >= 60 * 60 && subTime < 60 * 60 *24)
        {
            //一天内的
            strTime = (subTime / 3600) + Lang.get("GameUtils_4");
        }else if(subTime >= 60 * 60 *24)
        {
            //一天后
            strTime = (subTime / (60 * 60 * 24)) + Lang.get("GameUtils_5");
        }
        return strTime;
    }
    /// <summary>
    /// seconds to chinese description
    /// </summary>
    /// <param name="seconds"></param>
    /// <param name="maxUnitCount">最大保留的时间小单位</param>
    /// <param name="mintUnitCount">最小保留的时间小单位</param>
    /// <returns></returns>
    public static string GetTimeFormatForChinese(long seconds, int maxUnitCount = 4, int mintUnitCount=4)
    {
        // times becomes [days, hours, minutes, seconds]. The loop starts at the largest non-zero
        // part and writes up to maxUnitCount parts, including zero parts once writing has begun.
        // The final step prepends larger zero parts until mintUnitCount parts show. 3725 with
        // defaults writes 1 hour, 2 minutes and 5 seconds, then prepends 0 days because 3 < 4.
        // With maxUnitCount 2 it returns after the minutes. Zero seconds give "".
        if (seconds < 0)
            seconds = 0;

        string str = "";
        long[] times = new long[4] { 0, 0, 0, 0 };
        string[] units = new string[4] { Lang.get("Unit_Day") + " ", Lang.get("GameUtils_6") + " ", Lang.get("GameUtils_7") + " ", Lang.get("Unit_Second") + " " };

        if (seconds >= 24 * 3600)
        {
            times[0] = seconds / (24 * 3600);
            seconds -= times[0] * (24 * 3600);
        }
        if (seconds >= 3600)
        {
            times[1] = seconds / 3600;
            seconds -= times[1] * 3600;
        }
        if (seconds >= 60)
        {
            times[2] = seconds / 60;
            seconds -= times[2] * 60;
        }
        if (seconds > 0)
        {
            times[3] = seconds;
        }

        int transformUnitIndex = 0;
        for (int i = 0; i < times.Length; ++i)
        {
            if(times[i] > 0)
            {
                if(str == "")
                {
                    transformUnitIndex = i;
                }
                str += times[i] + units[i];
                --maxUnitCount;
            }
            else if(str != "" && maxUnitCount > 0)
            {
                str += times[i] + units[i];
                --maxUnitCount;
            }
            if(maxUnitCount == 0)
            {
                return str;
            }
        }

        int gapUnitCount = times.Length - transformUnitIndex;
        if (gapUnitCount >= mintUnitCount)
        {
            return str;
        }

        for (int i = 1; i <= mintUnitCount - gapUnitCount; ++i)
        {
            int index = transformUnitIndex - i;
            str = times[index] + units[index] + str;
        }

        return str;
    }
    /// <summary>
    /// 获取特定的时间 天时分秒
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string GetTimeFormatExtra(int time)
    {
        // Only strictly more than a day gets this day prefix. The remainder, now below a day, goes
        // through ConvertSecondSTo_h_m_s, which adds no second day part. Exactly 86400 skips the
        // prefix, and ConvertSecondSTo_h_m_s writes its own day part instead: "1{Unit_Day}
        // 00:00:00".
        string str = "";

        if(time > 24*3600)
        {
            int day = (time / (24 * 3600));
            str = day + Lang.get("GameUtils_8") + " ";
            time = time - day * 24 * 3600;
        }

        //小于24小时的时间
        str += ConvertSecondSTo_h_m_s(time);

        return str;
    }

    /// <summary>
    /// =0为异常 获取多久以后到达特定时间{隔天时分秒}的秒
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static int GetSecondsToSpecDay(int hour, int minute, int day = 0)
    {
        // The target is day whole days ahead at hour:minute, measured from now on TimeKit's clock.
        // With day 0 and a time already past today, the result is negative: at 10:00, a 09:00
        // target gives -3600.
        int _Seconds = 0;
        DateTime nowTime = YoukiaCore.TimeKit.GetNowDateTime();
        int nowTimeSeconds = nowTime.Hour * 3600 + nowTime.Minute * 60 + nowTime.Second;
        _Seconds = day * 24 * 3600 + hour * 3600 + minute * 60 - nowTimeSeconds;
        return _Seconds;
    }

    /// <summary>
    /// 获取距离该时间的天数
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static int GetDayToSpecTime(long time)
    {
        // Whole days until the given Unix time, truncated, and clamped at 0 for past times; 1.9
        // days ahead counts as 1.
        long _Days = 0;
        _Days = time - YoukiaCore.TimeKit.GetNowUnixTime();
        int _day = (int)(_Days / (60 * 60 * 24));
        _day = (_day >= 0) ? _day : 0;
        return _day;
    }

    /// <summary>
    /// 不带秒
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string GetTimeWithOutSecond(long time)
    {
        // Appending seven zeros to the decimal text multiplies by 10,000,000, converting seconds
        // to ticks on the same scale GetTime uses.
        System.DateTime unixDateTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        long lTime = long.Parse(time + "0000000");
        System.TimeSpan toNow = new System.TimeSpan(lTime);
        return unixDateTime.Add(toNow).ToString("HH:mm");
    }

    /// <summary>
    /// 经验条进度计算
    /// </summary>
    /// <returns>The exp seletor.</returns>
    /// <param name="exp">玩家当前的经验</param>
    public static float ExpPercent<T>(long exp) where T: Config, IStringDataSource
    {
        // Each row's "Exp" is read as the cumulative experience that ends that level, and curLv
        // serves both as an array position and as a config id. The last level reports full
        // progress. Otherwise progress runs from the previous threshold to this one: thresholds
        // 100, 300, 600 with exp 150 give level 1 and (150 - 100) / (300 - 100) = 0.25. Level 0
        // measures from zero, and a zero threshold there reports full.
        float expPercent = 0;
        int curLv = ExpToLv(ConfigManager.Instance.GetConfigDic<T>(), exp);
        T[] configArr = YoukiaCore.ConfigManager.Instance.GetConfigDic<T>();
        if (curLv.Equals(configArr.Length - 1))
        {
            //LastLv
            expPercent = 1;
        }
        else
        {
            //当前级别的经验
            T curLvConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<T>(curLv, null);
            int neeExp = Str2Int(curLvConfig.Get("Exp"));

            if (curLv == 0)
            {
                if (neeExp == 0)
                {
                    expPercent = 1;
                }
                else
                {
                    expPercent = exp / (neeExp * 1f);
                }
            }
            else
            {
                //上一级别的经验
                T perLvConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<T>(curLv - 1, null);
                int perNeeExp = Str2Int(perLvConfig.Get("Exp"));
                expPercent = (exp - perNeeExp) / ((neeExp - perNeeExp) * 1f);
            }
        }

        return expPercent;
    }

    /// <summary>
    /// Returns the id of the first row whose "Exp" is above exp, so rows must be in ascending
    /// threshold order. exp at or past every threshold gives the last array index. int.Parse throws
    /// on a missing or non-numeric value.
    /// </summary>
    public static int ExpToLv<T>(T[] configs, long exp) where T: Config, IStringDataSource
    {
        for (int i = 0; i < configs.Length; ++i)
        {
            T tempConfig = configs[i];
            int tempExp = int.Parse(tempConfig.Get("Exp"));
            if (exp < tempExp)
            {
                return (int)tempConfig.id;
            }
        }
        return configs.Length - 1;
    }
    
    public static int VipExpToLv(long exp)
    {
        // Walks every row and keeps the id of the last one whose VipExp is reached; with ascending
        // rows this is the highest reached level. exp below every row gives 0.
        VipConfig [] configs = YoukiaCore.ConfigManager.Instance.GetConfigDic<VipConfig>();
        int maxLv = 0;
        for (int i = 0; i < configs.Length; ++i)
        {
            VipConfig tempConfig = configs[i];
            if (exp >= tempConfig.VipExp)
            {
                maxLv = (int)tempConfig.id;
            }
        }
        return maxLv;
    }
    /// <summary>
    /// int 类型是不是 在 枚举内
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool IdInEnum<T>(object value)
    {
        // Enum.IsDefined needs value boxed as the enum type or its exact underlying type. Any
        // other numeric type throws ArgumentException instead of returning false.
        return Enum.IsDefined(typeof(T), value);
    }
    #region List
    /// <summary>
    /// 物品类型
    /// </summary>
    /// <param name="sidList"></param>
    /// <returns></returns>
    public static List<ItemData> GetItemListForConfig(string[] sidList, int Rate = 1)
    {
        // One ItemData per sid, each with count Rate. A null array gives an empty list, and an
        // unparseable sid throws through Str2Long.
        List<ItemData> resultList = new List<ItemData>();
        if(sidList == null)
        {
            return resultList;
        }
        for (int i = 0; i < sidList.Length; i++)
        {
            long itemSID = Str2Long(sidList[i]);
            ItemData templeData = ItemData.GetNewItemData(itemSID, null,Rate);
            resultList.Add(templeData);
        }
        return resultList;
    }
    /// <summary>
    /// 物品类型
    /// </summary>
    /// <param name="arr"></param>
    /// <returns></returns>
    public static List<ItemData> GetItemListForConfig(long[][] arr, int Rate = 1)
    {
        // Each row is [sid, count]. The count is cast to int and multiplied by Rate, so [1001, 5]
        // with Rate 2 gives an item of count 10. A row shorter than two entries throws.
        List<ItemData> resultList = new List<ItemData>();
        for (int i = 0; i < arr.Length; i++)
        {
            long[] tempArr = arr[i];
            ItemData templeData = ItemData.GetNewItemData(tempArr[0], null, (int)tempArr[1] * Rate);
            resultList.Add(templeData);
        }
        return resultList;
    }
    /// <summary>
    /// 物品类型
    /// </summary>
    /// <param name="arr"></param>
    /// <returns></returns>
    public static List<ItemData> GetItemListForConfig(string[][] arr, int Rate = 1)
    {
        // String form of the same row format, [sid text, count text]. A count that fails Str2Int's
        // check becomes 0 before the multiplication by Rate.
        List<ItemData> resultList = new List<ItemData>();
        for (int i = 0; i < arr.Length; i++)
        {
            string[] tempArr = arr[i];
            ItemData templeData = ItemData.GetNewItemData(Str2Long(tempArr[0]), null, Str2Int(tempArr[1]) * Rate);
            resultList.Add(templeData);
        }
        return resultList;
    }
    /// <summary>
    /// 获取道具概述
    /// </summary>
    /// <param name="arr"></param>
    /// <returns></returns>
    public static string GetItemBriefTxtForConfig(long[][] arr, int Rate = 1)
    {
        // Emits each item's inline picture from BriefTextPicHandler, then "X" and the count, with
        // no separator between items. Counts come from the rows as they are.
        List<ItemData> tempList = GetItemListForConfig(arr, 1);
        StringBuilder briefTxtBuilder = new StringBuilder();
        for (int i = 0; i < tempList.Count; i++)
        {
            briefTxtBuilder.Append(BriefTextPicHandler.GetPicString(tempList[i]));
            briefTxtBuilder.Append(string.Format("X{0}", tempList[i].count));
        }
        return briefTxtBuilder.ToString();
    }

    /// <summary>
    /// 获取道具概述--显示数量和名称样式
    /// </summary>
    /// <param name="arr"></param>
    /// <returns></returns>
    public static string GetItemBriefTxtForConfig_NumAndName(long[][] arr, int Rate = 1)
    {
        // Same as GetItemBriefTxtForConfig, but the count comes before the picture and has no "X".
        List<ItemData> tempList = GetItemListForConfig(arr, 1);
        StringBuilder briefTxtBuilder = new StringBuilder();
        for (int i = 0; i < tempList.Count; i++)
        {
            briefTxtBuilder.Append(string.Format("{0}", tempList[i].count));
            briefTxtBuilder.Append(BriefTextPicHandler.GetPicString(tempList[i]));
        }
        return briefTxtBuilder.ToString();
    }
    /// <summary>
    /// 转换资源类型
    /// </summary>
    /// <param name="_ConvertType"></param>
    /// <returns></returns>
    public static ResType TypeConvertOf(WareHouseType _ConvertType)
    {
        // Only four warehouse types have a resource counterpart; any other value gives
        // ResType.Null.
        ResType _ResultType = ResType.Null;
        switch (_ConvertType)
        {
            case WareHouseType.Forage:
                {
                    _ResultType = ResType.Res_Forage;
                    break;
                }
            case WareHouseType.Mineral:
                {
                    _ResultType = ResType.Res_Mineral;
                    break;
                }
            case WareHouseType.IronGain:
                {
                    _ResultType = ResType.Res_Iron;
                    break;
                }
            case WareHouseType.WoodGain:
                {
                    _ResultType = ResType.Res_Wood;
                    break;
                }
        }
        return _ResultType;
    }
    /// <summary>
    /// 添加到需要物品目标列表中进行合并操作
    /// </summary>
    public static void AddToNeedItemList(List<NeedItem> targetList, List<NeedItem> list)
    {
        // Merges by sid: a match in targetList has its NeedCount increased, otherwise a new
        // NeedItem with the same sid and count is appended. targetList never receives the source
        // objects themselves. Duplicates inside list are merged too, because the second one finds
        // the entry the first created.
        for (int i = 0; i < list.Count; i++)
        {
            if (targetList.Exists((v) => { return v.sid.Equals(list[i].sid); }))
            {
                NeedItem mainNum = targetList.Find((v) => { return v.sid.Equals(list[i].sid); });
                mainNum.NeedCount += list[i].NeedCount;
            }
            else
            {
                targetList.Add(new NeedItem() { sid = list[i].sid, NeedCount = list[i].NeedCount });
            }
        }
    }
    /// <summary>
    /// 添加到需要物品目标列表中进行合并操作
    /// </summary>
    public static void AddToNeedItemList(List<NeedItem> needItemList, long targetSid, int count)
    {
        // Single-item form of the merge above: adds count to the first entry with targetSid, or
        // appends a new one.
        if (needItemList.Exists((v) => { return v.sid == targetSid; }))
        {
            NeedItem needItem = needItemList.Find((v) => { return v.sid == targetSid; });
            needItem.NeedCount = needItem.NeedCount + count;
        }
        else
        {
            NeedItem needItem=new NeedItem() { sid = targetSid, NeedCount = count };
            needItemList.Add(needItem);
        }
    }
    /// <summary>
    /// 设置list到达特定长度，不足的部分补默认值
    /// </summary>
    public static List<T> SetListSize<T>(List<T> _list,int needSize)
    {
        // Returns a new list and leaves _list unchanged. Missing slots are filled with default(T),
        // which is null for reference types. A list already at or above needSize is copied whole
        // and never truncated. 3 items with needSize 5 give 5 items, the last two default.
        List<T> _list1 = new List<T>(_list);
        int listTooMuch = needSize - _list.Count;
        T[] addArray = new T[listTooMuch > 0 ? listTooMuch : 0];
        _list1.AddRange(addArray);
        return _list1;
    }
    #endregion
    /// <summary>
    /// Type 1 reads flat values (no '%') scaled by 0.0001; type 2 reads percent values through
    /// GetPercentValue. A row must match both the name and the kind. When several rows match, the
    /// last wins, because the value is assigned, not summed. ["Atk","2500"] with type 1 gives 0.25.
    /// </summary>
    public static double GetArrAttributeValue(string[][] arr, string _attributeName, int _type)
    {
        double __ResultValue = 0;
        if (1 == _type)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i][0].Equals(_attributeName))
                {
                    if (!arr[i][1].Contains("%"))
                    {
                        __ResultValue = Str2Double(arr[i][1]) * 0.0001;
                    }
                }
            }
        }
        else if (2 == _type)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i][0].Equals(_attributeName))
                {
                    if (arr[i][1].Contains("%"))
                    {
                        __ResultValue = GetPercentValue(arr[i][1]);
                    }
                }
            }
        }
        return __ResultValue;
    }
    /// <summary>
    /// 得到指定宝物属性
    /// </summary>
    /// <param name="_Treasure"></param>
    /// <param name="_attributeName"></param>
    /// <param name="_type"></param>
    /// <returns></returns>
    public static double GetTreasureArrAttribureValue(EquipData _Treasure, string _attributeName, int _type)
    {
        // Same selection as GetArrAttributeValue, applied to the treasure's config rows, with the
        // random offset at the same row index added on top. TreasureOriginAttrOffset must be at
        // least as long as the attribute list. Base "5%" with offset "1%" and type 2 gives 0.05 +
        // 0.01 = 0.06.
        double __ResultValue = 0;
        for (int i = 0; i < _Treasure.baseConfig.Attribute.Length; i++)
        {
            if (1 == _type)
            {
                if (_Treasure.baseConfig.Attribute[i][0].Equals(_attributeName))
                {
                    if (!_Treasure.baseConfig.Attribute[i][1].Contains("%"))
                    {
                        __ResultValue = Str2Double(_Treasure.baseConfig.Attribute[i][1]) * 0.0001;
                        __ResultValue += Str2Double(_Treasure.TreasureOriginAttrOffset[i]) * 0.0001;
                    }
                }
            }
            else if (2 == _type)
            {
                if (_Treasure.baseConfig.Attribute[i][0].Equals(_attributeName))
                {
                    if (_Treasure.baseConfig.Attribute[i][1].Contains("%"))
                    {
                        __ResultValue = GetPercentValue(_Treasure.baseConfig.Attribute[i][1]);
                        __ResultValue += GetPercentValue(_Treasure.TreasureOriginAttrOffset[i]);
                    }
                }
            }
        }
        return __ResultValue;
    }
    // 获得强化后的属性值返回的字符串前面带+的
    public static string GetIntensifyAttributeValueByName(EquipData data, string attributeName)
    {
        //检测是否是百分比类型的数据
        bool isPercent = false;
        // Total = the base rows for the name, plus the treasure random offset at the same index
        // when the item is a treasure, plus each matching strength row times the intensify level.
        // The percent flag comes only from the base rows. Base "5%", strength "1%" and level 3
        // give 0.05 + 0.03 = 0.08, shown as "8.0%". Neither config lookup by baseData.id is
        // null-checked.
        double baseValue = 0;
        string result = "";
        if (data==null)
        {
            return string.Empty;
        }
        EquipConfig config = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);
        for (int i = 0; i < config.Attribute.Length; i++)
        {
            if (config.Attribute[i][0] == attributeName)
            {
                if (config.Attribute[i][1].Contains("%"))
                {
                    isPercent = true;
                }
                baseValue += GetValue(config.Attribute[i][1]);
                if (data.baseConfig.bagType == (int)ItemBagType.treasure)//说明是宝物 宝物有随机属性
                {
                    baseValue += GetValue(data.TreasureOriginAttrOffset[i]);//宝物的随机属性值
                }
            }
        }
        EquipStrengthConfig strengthConfig = YoukiaCore.ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);
        for (int i = 0; i < strengthConfig.Attribute.Length; i++)
        {
            if (strengthConfig.Attribute[i][0] == attributeName)
            {
                baseValue += GetValue(strengthConfig.Attribute[i][1]) * data.intersify;
            }
        }
        if (isPercent)
        {
            baseValue=baseValue * 100;
            result = baseValue.ToString("f1") + "%";
        }
        else
        {
            result = baseValue.ToString("f1");
        }
        return result;
    }
    /// <summary>
    /// Percent text goes through GetPercentValue. Plain numbers are stored as ten-thousandths and
    /// scaled by 0.0001, so "1500" gives 0.15, and "15%" also gives 0.15.
    /// </summary>
    public static double GetValue(string value)
    {
        if (value.Contains("%"))
        {
            return GetPercentValue(value);
        }
        else
        {
            double t = Str2Double(value);
            return DoubleMul(t,0.0001);
        }
    }
    /// <summary>
    /// 格式： x% ; x%% ;x%
    /// </summary>
    public static double GetPercentValue(string value)
    {
        // "%%" is tested first because every "%%" text also contains "%". "5%%" gives 5 × 0.0001 =
        // 0.0005, "5%" gives 5 × 0.01 = 0.05, and text without '%' gives 0. Splitting on '%' keeps
        // only the number before the first sign.
        if (value.Contains("%%"))
        {
            string[] tmpList = value.Split(new char[2] { '%', '%' });
            return Str2Double(tmpList[0]) * 0.0001;
        }
        else if (value.Contains("%"))
        {
            string[] tmpList = value.Split('%');
            return Str2Double(tmpList[0]) *0.01;
        }
        return 0;
    }

    /// <summary>
    /// 取得百分值
    /// 格式： x% ; x%% ;x%
    /// </summary>
    public static double GetPercentOringinValue(string value)
    {
        // Returns the number before the signs without scaling, so "5%%", "5%" and "5" all give 5.
        if (value.Contains("%%"))
        {
            string[] tmpList = value.Split(new char[2] { '%', '%' });
            return Str2Double(tmpList[0]);
        }
        else if (value.Contains("%"))
        {
            string[] tmpList = value.Split('%');
            return Str2Double(tmpList[0]);
        }
        return Str2Double(value);
    }
    /// <summary>
    /// The Vector2 form prints floats with culture formatting, while the int forms print plain
    /// integers; all three use "x,y".
    /// </summary>
    public static string GetXYShowString(Vector2 _ShowVector2)
    {
        return _ShowVector2.x + "," + _ShowVector2.y;
    }

    public static string GetXYShowString(int[] _ShowInts)
    {
        return _ShowInts[0] + "," + _ShowInts[1];
    }

    public static string GetXYShowString(int _ShowX,int _ShowY)
    {
        return _ShowX + "," + _ShowY;
    }

    /// <summary>
    /// 获取显示字符串
    /// </summary>
    /// <param name="arr"></param>
    /// <param name="_attributeName"></param>
    /// <returns></returns>
    public static string GetShowArrAttribureValue(string[][] arr, string _attributeName)
    {
        // Formats the last matching row. Percent rows are scaled back by 100 after GetValue, so
        // "15%" gives "15%". Flat rows print the value scaled by 0.0001, so "1500" gives "0.15".
        // No match gives "".
        string __ResultString = "";
        double curAttri = 0;
        for (int i = 0; i < arr.Length; i++)
        {
            if (arr[i][0].Equals(_attributeName))
            {
                curAttri = GetValue(arr[i][1]);
                if (arr[i][1].Contains("%"))
                {
                    __ResultString = string.Format("{0}%", curAttri * 100);
                }
                else
                {
                    __ResultString = string.Format("{0}", curAttri);
                }
            }
        }
        return __ResultString;
    }
    /// <summary>
    /// 检测是不是百分比类型
    /// </summary>
    public static bool CheckIsPercentAttr(string value)
    {
        return value.Contains("%");
    }
    /// <summary>
    /// 得到属性对应的图片名称
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetPropSpriteName(PropType type)
    {
        return GetPropSpriteName(type.ToString());
    }
    /// <summary>
    /// 得到属性对应的图片图集名称
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetPropSpriteName(string type)
    {
        // The sprite name is "AttrIcon_" followed by the type text, which for the PropType
        // overload is the enum member name.
        return "AttrIcon_" + type;
    }
    /// <summary>
    /// 枚举类型转换
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <returns></returns>
    public static T EnumParse<T>(string name)
    {
        // Enum.Parse here is case-sensitive and throws ArgumentException for an unknown name;
        // numeric text is also accepted and parsed as a value.
        return (T)System.Enum.Parse(typeof(T), name);
    }
    /// <summary>
    /// 转化为大写字母
    /// </summary>
    public static string UpperFirst(string s)
    {
        // Capitalizes words of two or more characters that start with a lowercase ASCII letter, so
        // "hello world a" gives "Hello World a". Single-letter words, and words starting with a
        // digit or an uppercase letter, are left as they are.
        return System.Text.RegularExpressions.Regex.Replace(s, @"\b[a-z]\w+", delegate(System.Text.RegularExpressions.Match match)
        {
            string val = match.ToString();
            return char.ToUpper(val[0]) + val.Substring(1);
        });
    }
    /// <summary>
    /// 得到物品品质背景
    /// </summary>
    public static string GetItemQualityBGWithQuality(int quality)
    {
        // Quality 0 to 6 is appended to "sprite_0", giving "sprite_00" to "sprite_06"; anything
        // else, negatives included, falls back to "sprite_07".
        string qualityBgScipte = "sprite_0";
        if (quality < 7 && quality >=0)
        {
            qualityBgScipte = qualityBgScipte + quality;
        }
        else
        {
            qualityBgScipte = qualityBgScipte + 7;
        }
        return qualityBgScipte;
    }
    /// <summary>
    /// 武将系统的得到文字
    /// </summary>
    /// <param name="_Quality"></param>
    /// <returns></returns>
    public static string GetQualityName(int _Quality)
    {
        // Qualities 1 to 5 map to Common_Color_1 through Common_Color_5; any other value gives "".
        string _Result = "";
        switch (_Quality)
        {
            case 1:
                {
                    _Result = Lang.get("Common_Color_1");
                    break;
                }
            case 2:
                {
                    _Result = Lang.get("Common_Color_2");
                    break;
                }
            case 3:
                {
                    _Result = Lang.get("Common_Color_3");
                    break;
                }
            case 4:
                {
                    _Result = Lang.get("Common_Color_4");
                    break;
                }
            case 5:
                {
                    _Result = Lang.get("Common_Color_5");
                    break;
                }
        }
        return _Result;
    }

    /// <summary>
    /// 道具css
    /// </summary>
    /// <param name="_Quality"></param>
    /// <returns></returns>
    public static string GetQualityName_2(int _Quality)
    {
        // Same quality range as GetQualityName, using the "_2" key variants.
        string _Result = "";
        switch (_Quality)
        {
            case 1:
                {
                    _Result = Lang.get("Common_Color_1_2");
                    break;
                }
            case 2:
                {
                    _Result = Lang.get("Common_Color_2_2");
                    break;
                }
            case 3:
                {
                    _Result = Lang.get("Common_Color_3_2");
                    break;
                }
            case 4:
                {
                    _Result = Lang.get("Common_Color_4_2");
                    break;
                }
            case 5:
                {
                    _Result = Lang.get("Common_Color_5_2");
                    break;
                }
        }
        return _Result;
    }

    /// <summary>
    ///根据当前武将总阶得到对应的武将品质
    /// </summary>
    /// <param name="_Stage"></param>
    /// <returns></returns>
    public static int GetQualityBySumStage(int stage)
    {
        // Five stages per quality step: stages 1 to 5 give 0, 6 to 10 give 1, and 11 gives 2; zero
        // and negatives give 0.
        int quality = 0;
        if (stage > 0)
        {
            quality = (stage - 1) / 5;
        }
        return quality;
    }
    /// <summary>
    /// 根据总阶得到当前武将阶数
    /// </summary>
    /// <param name="_Stage"></param>
    /// <returns></returns>
    public static int GetCurStarBySumStar(int star)
    {
        // Position within the current group of five, counting 1 to 5: 5 and 10 give 5, 7 gives 2,
        // and 0 gives 0.
        int curSatr = 0;
        if (star > 0)
        {
            if (star % 5 == 0)
            {
                curSatr = 5;
            }
            else
            {
                curSatr = star % 5;
            }
        }
        return curSatr;
    }
    public static string GetStarDescBySumStar(int star)
    {
        // Combines both helpers: 7 gives key "Armament_Rank1" and star 2, followed by the
        // Common_Star text.
        int quality = GameUtils.GetQualityBySumStage(star);
        int curSatr = GameUtils.GetCurStarBySumStar(star);
        string key = "Armament_Rank";
        key += quality;
        string resultStr = string.Format("{0}{1}{2}", Lang.get(key), curSatr, Lang.get("Common_Star"));
        return resultStr;
    }


    /// <summary>
    /// 设置品阶阶图片
    /// </summary>
    /// <param name="quality"></param>
    public static void GetAramamentRankImageByRank(AorImage img, int star)
    {
        // Sprite "Icon_Rank_" plus the quality step from GetQualityBySumStage, loaded from the
        // shared common atlas path.
        int quality = GameUtils.GetQualityBySumStage(star);
        string spriteName = "Icon_Rank_";
        spriteName += quality;
        img.LoadImage("Ui/Common_New/Common_New_RGB", spriteName);
    }

    /// <summary>
    /// 设置武将军阵编队协调的提示
    /// </summary>
    /// <param name="hintNameType"></param>
    /// <returns></returns>
    public static string GetAramamentTroopHintName(int _FormationID)
    {
        string _ResultString = "Formation_Troop_Hint_";
        return _ResultString + _FormationID;
    }
    /// <summary>
    /// 根据品阶得到颜色
    /// </summary>
    public static Color GetColorByQuality(int quality)
    {
        // Qualities 1 to 5 map to the ColorTools quality colours; any other value stays white.
        Color _Result = UnityEngine.Color.white;
        switch (quality)
        {
            case 1: _Result = ColorTools.Qulity_Green; break;
            case 2: _Result = ColorTools.Qulity_Blue; break;
            case 3: _Result = ColorTools.Qulity_Purple; break;
            case 4: _Result = ColorTools.Qulity_Orange; break;
            case 5: _Result = ColorTools.Qulity_red; break;
        }
        return _Result;
    }

    /// <summary>
    /// The name is tinted by the config quality. With a positive Stage and showStage true, " +" and
    /// the stage are appended, giving "Name +2".
    /// </summary>
    public static string CommonRoleNameFormat(RoleData data, bool showStage = true)
    {
        string _ResultString = "";
        if (null != data)
        {
            int stage = data.Stage;

            if (stage > 0 & showStage)
            {
                _ResultString = ColorTools.HandlerTextAddColor(GetColorByQuality(data.baseConfig.quality), data.name + " +" + stage);
            }
            else
            {
                _ResultString = ColorTools.HandlerTextAddColor(GetColorByQuality(data.baseConfig.quality), data.name);
            }
        }

        return _ResultString;
    }

    /// <summary>
    /// Same colouring as CommonRoleNameFormat, but both branches leave out the stage, so the result
    /// never carries the " +stage" suffix.
    /// </summary>
    public static string _CommonRoleNameFormat(RoleData data, bool showStage = true)
    {
        string _ResultString = "";
        if (null != data)
        {
            int stage = data.Stage;

            if (stage > 0 & showStage)
            {
                _ResultString = ColorTools.HandlerTextAddColor(GetColorByQuality(data.baseConfig.quality), data.name);
            }
            else
            {
                _ResultString = ColorTools.HandlerTextAddColor(GetColorByQuality(data.baseConfig.quality), data.name);
            }
        }

        return _ResultString;
    }
    /// <summary>
    /// 购买界面道具名称显示
    /// </summary>
    public static string CommonItemNameFormat(ItemData data)
    {
        // Tinted by baseData.quality; null data gives "".
        string _ResultString = "";
        if (null != data)
        {
            _ResultString =ColorTools.HandlerTextAddColor(GetColorByQuality(data.baseData.quality), data.name);
        }
        return _ResultString;
    }

    /// <summary>
    /// Config-based variant for callers that hold only a RoleConfig and a stage value; same suffix
    /// rule as the RoleData overload.
    /// </summary>
    public static string CommonRoleNameFormat(RoleConfig config, int stage, bool showStage = true)
{
    string _ResultString = "";
    if (null != config)
    {
        if (stage > 0 & showStage)
        {
            _ResultString = ColorTools.HandlerTextAddColor(GetColorByQuality(config.quality), config.name + " +" + stage);
        }
        else
        {
            _ResultString = ColorTools.HandlerTextAddColor(GetColorByQuality(config.quality), config.name);
        }
    }

    return _ResultString;
}

    /// <summary>
    /// 获取武将属性资源路径
    /// </summary>
    public static string GetRoleAttributePicPath(string _AttriButeName)
    {
        string _ResultPath = "Textures/Attribute/" + _AttriButeName;
        return _ResultPath;
    }
    /// <summary>
    /// 设置是否足够的数量显示标签
    /// </summary>
    /// <param name="nowCount"></param>
    /// <param name="needCount"></param>
    /// <param name="tem"></param>
    /// <param name="c"></param>
    /// <returns></returns>
    public static string SetCountEnough(int nowCount, int needCount, string tem ="/", Color c = default(Color))
    {
        // The current count is coloured only when it falls short: red by default, or c when one is
        // given. The separator and the needed count follow, so (3, 5) gives a coloured "3" then
        // "/5". A null or empty tem shows the current count alone.
        string _ResultString = "";
        if (nowCount < needCount)
        {
            _ResultString = ColorTools.HandlerTextAddColor(c != default(Color) ? c : new Color(1,0,0), nowCount.ToString());
        }
        else
        {
            _ResultString = nowCount.ToString();
        }
        if (tem != null&&tem!="")
        {
            _ResultString += tem + needCount;
        }

        return _ResultString;
    }


    /// <summary>
    /// 显示CmdInfo信息
    /// </summary>
    public static void PrintCmdInfo(ErlKVMessage msg, string cmdName = "", Color col = default(Color))
    {
        // Runs only inside the Windows or macOS editor; player builds skip the message formatting
        // entirely.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            if (col != default(Color))
            {
                cmdName = ColorTools.HandlerTextAddColor(col, cmdName);
            }
            string debugInfo = cmdName + " " + msg.getLogStr();
            Log.Info(debugInfo);
        }
    }

    /// <summary>
    /// 得到兵种类图像名称
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetSoldierTypeSpriteName(int type)
    {
        // Unknown soldier types fall back to the Tank sprite name.
        SoldierType soldType = (SoldierType)type;
        if (soldType == SoldierType.Tank)
        {
            return "dunbing";
        }
        else if (soldType == SoldierType.Archer)
        {
            return "gongbing";
        }
        else if (soldType == SoldierType.Pikeman)
        {
            return "bubing";
        }
        else if (soldType == SoldierType.Cavalryman)
        {
            return "qibing";
        }
        return "dunbing";
    }

    /// <summary>
    /// 得到兵种对应武器的图片名称
    /// </summary>
    public static string GetWeaponSpriteName(int type)
    {
        // Maps soldier type to a weapon sprite index, with Tank as the fallback.
        SoldierType soldType = (SoldierType)type;
        if (soldType == SoldierType.Tank)
        {
            return "Weapon_1";
        }
        else if (soldType == SoldierType.Archer)
        {
            return "Weapon_4";
        }
        else if (soldType == SoldierType.Pikeman)
        {
            return "Weapon_2";
        }
        else if (soldType == SoldierType.Cavalryman)
        {
            return "Weapon_3";
        }
        return "Weapon_1";
    }

    public static string GetWeaponTexture(int _Type)
    {
        return "Textures/ItemsIcon/Weapon_Common_" + _Type;
    }
    /// <summary>
    /// 根据士兵类型得到类型图片
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public static string GetSoldierSpriteNameByType(int _type)
    {
        // Same mapping and fallback as GetSoldierTypeSpriteName.
        SoldierType _SoldState = (SoldierType)_type;
        string _ResultString = "dunbing";
        if (_SoldState == SoldierType.Tank)
        {
            _ResultString = "dunbing";
        }
        else if (_SoldState == SoldierType.Archer)
        {
            _ResultString = "gongbing";
        }
        else if (_SoldState == SoldierType.Pikeman)
        {
            _ResultString = "bubing";
        }
        else if (_SoldState == SoldierType.Cavalryman)
        {
            _ResultString = "qibing";
        }
        return _ResultString;
    }

    public static string SoldierTypeToName(int _type)
    {
        // The key is "HeroView_" plus the enum member name; a value with no member puts its number
        // in the key instead.
        SoldierType soldierType = (SoldierType)_type;
        return Lang.get("HeroView_" + soldierType);
    }
    /// <summary>
    /// 图集里没有去掉图集（这个图集以及删除，为了减少项目过大减少图集）
    /// </summary>
    [Obsolete("图集中已删除，调用注意报错")]
    public static string GetCountrySpriteName(int country)
    {
        return GetCountrySpriteName((PlayerCountry)country);
    }
    /// <summary>
    /// 图集里没有去掉图集（这个图集以及删除，为了减少项目过大减少图集）
    /// </summary>
    [Obsolete("图集中已删除，调用注意报错")]
    public static string GetCountrySpriteName(PlayerCountry _type)
    {
        // Any country other than Wei or Shu, including None, gives the Wu sprite.
        if (_type == PlayerCountry.Wei)
        {
            return "sprite_wei";
        }
        else if (_type == PlayerCountry.Shu)
        {
            return "sprite_shu";
        }
        return "sprite_wu";
    }

    public static string GetCountryFlagSpriteName(PlayerCountry _type)
    {
        // Everything that is not Wei, Shu or Wu, including None, gives "Qun".
        if (_type == PlayerCountry.Wei)
        {
            return "Wei";
        }
        else if (_type == PlayerCountry.Shu)
        {
            return "Shu";
        }
        else if (_type == PlayerCountry.Wu)
        {
            return "Wu";
        }
        return "Qun";
    }

    /// <summary>
    /// 得到国家姓名
    /// </summary>
    public static string GetCountryName(PlayerCountry country)
    {
        // Each PlayerCountry handled here maps to its Lang key; any other value gives "".
        if (country == PlayerCountry.None)
        {
            return Lang.get("Counrty_Null");
        }
        if (country == PlayerCountry.Wei)
        {
            return Lang.get("Country_Wei");
        }
        if (country == PlayerCountry.Shu)
        {
            return Lang.get("Country_Shu");
        }
        if (country == PlayerCountry.Wu)
        {
            return Lang.get("Country_Wu");
        }
        if (country == PlayerCountry.QunXiong)
        {
            return Lang.get("Country_Qun");
        }
        return "";
    }

    /// <summary>
    /// 得到国家姓名
    /// </summary>
    public static string GetColorCountryName(PlayerCountry _PlayerCoutry)
    {
        // Same mapping as GetCountryName, wrapped in the Def country colour; None and QunXiong
        // share the neutral colour.
        if (_PlayerCoutry == PlayerCountry.None)
        {
            return ColorTools.HandlerTextAddColor(Def.NeutralColor, Lang.get("Counrty_Null"));
        }
        if (_PlayerCoutry == PlayerCountry.Wei)
        {
            return ColorTools.HandlerTextAddColor(Def.WeiHintColor, Lang.get("Country_Wei"));
        }
        if (_PlayerCoutry == PlayerCountry.Shu)
        {
            return ColorTools.HandlerTextAddColor(Def.ShuHintColor, Lang.get("Country_Shu"));
        }
        if (_PlayerCoutry == PlayerCountry.Wu)
        {
            return ColorTools.HandlerTextAddColor(Def.WuHintColor, Lang.get("Country_Wu"));
        }
        if (_PlayerCoutry == PlayerCountry.QunXiong)
        {
            return ColorTools.HandlerTextAddColor(Def.NeutralColor, Lang.get("Country_Qun"));
        }
        return "";
    }

    /// <summary>
    /// 得到国家姓名
    /// </summary>
    public static Color32 GetCountryNameColor(PlayerCountry country)
    {
        // Colour counterpart of GetColorCountryName; unknown values give white.
        if (country == PlayerCountry.None)
        {
            return Def.NeutralColor;
        }
        if (country == PlayerCountry.Wei)
        {
            return Def.WeiHintColor;
        }
        if (country == PlayerCountry.Shu)
        {
            return Def.ShuHintColor;
        }
        if (country == PlayerCountry.Wu)
        {
            return Def.WuHintColor;
        }
        if (country == PlayerCountry.QunXiong)
        {
            return Def.NeutralColor;
        }
        return UnityEngine.Color.white;
    }
    /// <summary>
    /// 隐藏到显示（super powerful）
    /// </summary>
    public static void DoTweenAlpha(GameObject obj, float startValue, float endValue, float duration, float delay = 0f, DG.Tweening.Ease easeType = DG.Tweening.Ease.Linear, CallBack back = null)
    {
        // Reuses or adds a CanvasGroup on obj. A zero-duration fade first snaps alpha to
        // startValue, and the real fade starts from that fade's completion callback, so delay
        // counts from the snap. back runs after the second fade completes.
        CanvasGroup comps = obj.GetComponent<CanvasGroup>();
        if (comps == null)
        {
            comps = obj.AddComponent<CanvasGroup>();
        }
        comps.DOFade(startValue, 0).OnComplete(delegate
        {
            comps.DOFade(endValue, duration).SetDelay(delay).SetEase(easeType).OnComplete(delegate
            {
                if (back != null)
                {
                    back();
                }
            });
        });
    }

    public static void DoTweenAlphaLoop(GameObject obj, float startValue = 1f, float endValue = 0f, float duration = 1f, float delay = 0f, DG.Tweening.Ease easeType = DG.Tweening.Ease.Linear, DG.Tweening.LoopType loopType = DG.Tweening.LoopType.Yoyo)
    {
        // Alpha is set directly to startValue, then the fade loops forever (-1 loops in DOTween),
        // ping-ponging under Yoyo. The tween is not returned, so stopping it takes DOTween's kill
        // calls on the CanvasGroup.
        CanvasGroup comps = obj.GetComponent<CanvasGroup>();
        if (comps == null)
        {
            comps = obj.AddComponent<CanvasGroup>();
        }
        comps.alpha = startValue;
        comps.DOFade(endValue, duration).SetDelay(delay).SetEase(easeType).SetLoops(-1, loopType);
    }

    /// <summary>
    /// 返回显示文字
    /// </summary>
    public static string GetAwardDescribe(AwardData data)
    {
        // data.type doubles as the Lang key: a type "wood" with num 50 gives the localized text
        // followed by "+50".
        string showType = data.type;
        return string.Format("{0}+{1}", Lang.get(showType), data.num);
    }
    /// <summary>
    /// 转化为奖励数据结构
    /// </summary>
    public static List<AwardData> ParseItemToAwardData(string[] awards, string[] FirstAwards, string[] activityAwards)
    {
        // Output order is first-clear awards, then activity awards, then regular awards, and only
        // first-clear entries get isFirst. Each entry carries only its sid, and any of the three
        // arrays may be null.
        List<AwardData> result = new List<AwardData>();

        if (FirstAwards != null)
        {
            for (int i = 0; i < FirstAwards.Length; ++i)
            {
                AwardData award = new AwardData();
                award.sid = Str2Long(FirstAwards[i]);//将物品sid转化为物品类型
                award.isFirst = true;
                result.Add(award);
            }
        }
        if (activityAwards != null)
        {
            for (int i = 0; i < activityAwards.Length; ++i)
            {
                AwardData award = new AwardData();
                award.sid = Str2Long(activityAwards[i]);
                result.Add(award);
            }
        }
        //常规奖励放在最后
        if (awards != null)
        {
            for (int i = 0; i < awards.Length; ++i)
            {
                AwardData award = new AwardData();
                award.sid = Str2Long(awards[i]);
                result.Add(award);
            }
        }
        return result;
    }

    public static void ShowNoEnoughRmb()
    {

        // Outside cross-server mode the confirm button leads to recharge. Inside it, a different
        // message key is shown and the button leads to GuideRemovalGoods.
        if (!CrossBattleModel.Inst.IsInServer)
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("Tips_NoEnoughRmb"), "", "", Lang.get("Common_Recharge"), Lang.get("Common_Cancel")
                , (object[] obj) => { FunctionGuide.Instance.GuideRecharge(false); });

        }
        else
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("Tips_NoEnoughRmb_CrossBattle"), "", "", Lang.get("Common_Sure"), Lang.get("Common_Cancel")
                , (object[] obj) => { FunctionGuide.Instance.GuideRemovalGoods(); });

        }

    }

    public static string GetRandonRoleName(PlayerSex sex)
    {
        string firstName = "";
        string lastName = "";

        RandomNameConfig firstNameConfig = null;
        RandomNameConfig lastNameConfig = null;
        // Config rows 2 and 3 hold the female name parts and rows 0 and 1 the rest. One random
        // part is taken from each row, and the two are joined with no space.
        if (sex == PlayerSex.Female)
        {
            firstNameConfig = ConfigManager.Instance.GetConfigFromDic<RandomNameConfig>(2);
            lastNameConfig = ConfigManager.Instance.GetConfigFromDic<RandomNameConfig>(3);
        }
        else
        {
            firstNameConfig = ConfigManager.Instance.GetConfigFromDic<RandomNameConfig>(0);
            lastNameConfig = ConfigManager.Instance.GetConfigFromDic<RandomNameConfig>(1);
        }
        // UnityEngine.Random.Range with ints excludes the maximum, so every index is valid. An
        // empty name array makes Range return 0, and the indexing then throws.
        firstName = firstNameConfig.name[UnityEngine.Random.Range(0, firstNameConfig.name.Length)];
        lastName = lastNameConfig.name[UnityEngine.Random.Range(0, lastNameConfig.name.Length)];

        return string.Format("{0}{1}", firstName, lastName);
    }

    public static string GetRandonSociatyName()
    {
        // Same two-part random build, from rows 0 and 1 of the sociaty name config.
        string firstName = "";
        string lastName = "";

        RandomSociatyNameConfig firstNameConfig = null;
        RandomSociatyNameConfig lastNameConfig = null;

        firstNameConfig = ConfigManager.Instance.GetConfigFromDic<RandomSociatyNameConfig>(0);
        lastNameConfig = ConfigManager.Instance.GetConfigFromDic<RandomSociatyNameConfig>(1);

        firstName = firstNameConfig.name[UnityEngine.Random.Range(0, firstNameConfig.name.Length)];
        lastName = lastNameConfig.name[UnityEngine.Random.Range(0, lastNameConfig.name.Length)];

        return string.Format("{0}{1}", firstName, lastName);
    }

    /// <summary>
    /// 把物品列表转化为普通字符串, （物品个数）
    /// </summary>
    /// <returns> 道具 * 数量， 道具 * 数量，增加空格</returns>
    public static string ItemListToStr(List<ItemData> list, Color32 norColor = default(Color32), Color32 unEnoughColor = default(Color32))
    {
        // Writes the name and count of each item with no separators. Counts are coloured only when
        // norColor is non-default: enough items use norColor and short ones use unEnoughColor.
        // BagManager's check runs for every item, even when no colour is applied.
        string str = "";
        if (list == null)
        {
            return str;
        }
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            ItemData data = list[i];
            str += data.name;
            bool enough = BagManager.Inst.CheckItemCountEoungh(data, false);
            Color32 col = enough ? norColor : unEnoughColor;
            if (!norColor.Equals(default(Color32)))
            {
                str += ColorTools.HandlerTextAddColor(col, data.count.ToString());
            }
            else
            {
                str += data.count.ToString();
            }
        }
        return str;
    }

    /// <summary>
    /// This overload is the one chosen when only the list is passed: C# prefers it to the overload
    /// with an optional separator. Each entry reads coloured name, "x", count, with no space, such
    /// as "Swordx2", and entries are joined by commas.
    /// </summary>
    public static string ItemListToNameAndNumStr(List<ItemData> list)
    {
        if (list == null)
        {
            return "";
        }
        StringBuilder builder = new StringBuilder();
        int count = list.Count;

        for (int i = 0; i < count; i++)
        {
            ItemData data = list[i];
            builder.Append(string.Format("{0}x{1}", ColorTools.HandlerTextAddColorForquality(data.baseData.quality, data.baseData.name), data.count));
            if (i < count - 1)
            {
                builder.Append(",");
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// 通过得到的物品( 物品ItemData * "x" + ItemData)生成物品字符串列表
    /// </summary>
    /// <returns>道具  x  数量，  道具 x  数量</returns>
    public static string ItemListToNameAndNumStr(List<ItemData> list, char TempChar = 'x')
    {
        // Separator form: the ItemData overload builds each entry as coloured name, space,
        // separator, count, such as "Sword x2", and entries are joined by commas.
        if (list == null)
        {
            return "";
        }
        StringBuilder builder = new StringBuilder();
        int count = list.Count;

        for (int i = 0; i < count; i++)
        {
            builder.Append(ItemListToNameAndNumStr(list[i], TempChar));
            if (i < count - 1)
            {
                builder.Append(",");
            }
        }
        return builder.ToString();
    }

    public static string ItemListToNameAndNumStr(ItemData _data, char TempChar = 'x')
    {
        return string.Format("{0} " + TempChar + "{1}", ColorTools.HandlerTextAddColorForquality(_data.baseData.quality, _data.baseData.name), _data.count);
    }
    public static string ItemListToNameAndNumStr(ItemConfig _data, int count, char TempChar = 'x')
    {
        return string.Format("{0} " + TempChar + "{1}", ColorTools.HandlerTextAddColorForquality(_data.quality, _data.name), count);
    }
    public static string ItemListToNameAndNumStr(long sid, int count, char TempChar = 'x')
    {
        // Looks the item up by sid. An unknown sid passes null to the ItemConfig overload, which
        // then throws when it reads the fields.
        return ItemListToNameAndNumStr(ConfigManager.Instance.GetConfigFromDic<ItemConfig>(sid), count, TempChar);
    }

    /// <summary>
    /// Maps the four base resources to their safe counterparts and returns any other type
    /// unchanged; GetUnSafeResType is its inverse.
    /// </summary>
    public static ResType GetSafeResType(ResType type)
    {
        if (type == ResType.Res_Wood)
        {
            return ResType.Res_Wood_Safe;
        }
        if (type == ResType.Res_Forage)
        {
            return ResType.Res_Forage_Safe;
        }
        if (type == ResType.Res_Mineral)
        {
            return ResType.Res_Mineral_Safe;
        }
        if (type == ResType.Res_Iron)
        {
            return ResType.Res_Iron_Safe;
        }
        return type;
    }


    public static ResType GetUnSafeResType(ResType type)
    {
        if (type == ResType.Res_Wood_Safe)
        {
            return ResType.Res_Wood;
        }
        if (type == ResType.Res_Forage_Safe)
        {
            return ResType.Res_Forage;
        }
        if (type == ResType.Res_Mineral_Safe)
        {
            return ResType.Res_Mineral;
        }
        if (type == ResType.Res_Iron_Safe)
        {
            return ResType.Res_Iron;
        }
        return type;
    }

    /// <summary>
    /// Sorts award type strings into resource currencies, bag items (mail_ variants included),
    /// month cards and town exp. Unknown strings give ObjectType.end.
    /// </summary>
    public static ObjectType GetTypeWithAwardType(string str)
    {
        ObjectType type = ObjectType.end;
        switch (str)
        {
            case "exp":
            case "money":
            case "wood":
            case "mineral":
            case "iron":
            case "forage":
            case "wood_safe":
            case "mineral_safe":
            case "iron_safe":
            case "forage_safe":
            case "vip_exp":
            case "feats":
            case "rmb":
            case "card_soul":
            case "horse_soul":
            case "flare_soul":
            case "wisdom":
            case "card_exp":
            case "corps_exp":
            case "contribute":
            case "corps_money":
            case "treasure_money":
            case "ground_silver":
            case "cb_forage":
            case "cb_wood":
            case "cb_mineral":
            case "cb_iron":
            case "officer_silver":
                type = ObjectType.Resource;
                break;
            case "prop":
            case "goods":
            case "mail_goods":
            case "equipment_part":
            case "mail_equipment_part":
            case "card_part":
            case "mail_card_part":
            case "equipment":
            case "mail_equipment":
            case "card":
            case "mail_card":
            case "material":
            case "mail_material":
            case "treasure_material":
            case "mail_treasure_material":
            case "treasure_draw":
            case "mail_treasure_draw":
            case "treasure":
            case "mail_treasure":
            case "mount_equipment":
            case "mount_material":

            case "mail_treasure_draw_part":
            case "treasure_draw_part":
                type = ObjectType.Prop;
                break;
            case "month_card":
            case "super_card":
                type = ObjectType.Month_card;
                break;
            case "town_exp":
                type = ObjectType.TownExp;
                break;
        }
        return type;
    }


    public static ResType GetResTypeByName(string str)
    {
        // Round trip through GetResourceSid, which returns a number derived from the matched
        // ResType. Unknown names are logged and come back as ResType.Null.
        return (ResType)GetResourceSid(str);
    }
    /// <summary>
    /// 当出现首次奖励的时候，为了判断首次奖励加上固定前缀
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static long GetResourceSid(string str)
    {
        // Maps award names to ResType and returns type.GetHashCode(), which for an enum comes from
        // its underlying value; GetResTypeByName casts it straight back. Unknown names log an
        // error and leave ResType.Null.
        ResType type = ResType.Null;
        switch (str)
        {
            case "exp":
                type = ResType.Res_Exp;
                break;
            case "money":
                type = ResType.Res_Money;
                break;
            case "wood":
                type = ResType.Res_Wood;
                break;
            case "mineral":
                type = ResType.Res_Mineral;
                break;

            case "iron":
                type = ResType.Res_Iron;
                break;
            case "forage":
                type = ResType.Res_Forage;
                break;
            case "wood_safe":
                type = ResType.Res_Wood_Safe;
                break;
            case "mineral_safe":
                type = ResType.Res_Mineral_Safe;
                break;
            case "iron_safe":
                type = ResType.Res_Iron_Safe;
                break;
            case "forage_safe":
                type = ResType.Res_Forage_Safe;
                break;
            case "vip_exp":
                type = ResType.Res_VipExp;
                break;
            case "feats":
                type = ResType.Res_Feats;
                break;
            case "rmb":
                type = ResType.Res_Rmb;
                break;
            case "card_soul":
                type = ResType.Res_CardSoul;
                break;
            case "horse_soul":
                type = ResType.Res_HorseSoul;
                break;
            case "flare_soul":
                type = ResType.Res_FlareSoul;
                break;
            case "wisdom":
                type = ResType.Res_Wisdom;
                break;
            case "card_exp":
                type = ResType.Res_CardExp;
                break;
            case "cb_forage":
                type = ResType.Res_cb_forage;
                break;
            case "cb_iron":
                type = ResType.Res_cb_iron;
                break;
            case "cb_mineral":
                type = ResType.Res_cb_mineral;
                break;
            case "cb_wood":
                type = ResType.Res_cb_wood;
                break;
            case "corps_exp":
                type = ResType.Res_SociatyExp;
                break;
            case "corps_money":
                type = ResType.Res_SociatyCoin;
                break;
            case "contribute":
                type = ResType.Res_SociatyContribute;
                break;
            case "treasure_money":
                type = ResType.Res_TreasureCoin;
                break;
            case "ground_silver":
                type = ResType.Res_ImperialCapitalCoin;
                break;
            case "officer_silver":
                type = ResType.Res_MysteriousShopCoin;
                break;
            case "sociaty_num":
                type = ResType.Res_SociatyNum;
                break;
            case "personal_num":
                type = ResType.Res_PersonalNum;
                break;
            default:
                Log.Error("未定义的奖励类型：" + str);
                break;
        }
        return type.GetHashCode();
    }

    /// <summary>
    /// 得到背包类型
    /// </summary>
    public static ItemBagType GetItemBagType(string str)
    {
        // Plain and mail_ variants share a bag, except the two mount types, which have only a
        // plain form here. Unknown strings give ItemBagType.end.
        switch (str)
        {
            case "goods":
            case "mail_goods":
                return ItemBagType.goods;
            case "equipment_part":
            case "mail_equipment_part":
                return ItemBagType.equipment_part;
            case "card_part":
            case "mail_card_part":
                return ItemBagType.card_part;
            case "equipment":
            case "mail_equipment":
                return ItemBagType.equipment;
            case "card":
            case "mail_card":
                return ItemBagType.card;
            case "material":
            case "mail_material":
                return ItemBagType.material; 
            case "treasure":
            case "mail_treasure":
                return ItemBagType.treasure; 
            case "treasure_material":
            case "mail_treasure_material":
                return ItemBagType.treasure_material;
            case "treasure_draw":
            case "mail_treasure_draw":
                return ItemBagType.treasure_blueprint;
            case "treasure_draw_part":
            case "mail_treasure_draw_part":
                return ItemBagType.treasure_blueprint_part;
            case "mount_equipment":
                return ItemBagType.mount_equipment;
            case "mount_material":
                return ItemBagType.mount_equipment_material;
        }
        return ItemBagType.end;
    }

    /// <summary>
    /// 得到资源的名称
    /// </summary>
    public static string GetResChineseNameByType(ResType type)
    {
        string _ResultString = "";
        // Reads the display name from the ItemConfig whose id equals the ResType value; no such
        // row gives "".
        ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)type);
        if (itemConfig != null)
            _ResultString = itemConfig.name;

        return _ResultString;
    }
    /// <summary>
    /// 得到资源的图片名称"储备"
    /// </summary>
    public static string GetResSpriteNameByType_2(ResType type)
    {
        // Builds "ResIcon_" plus a suffix for each resource. Any type without a branch logs a
        // warning and returns null, so callers must handle null rather than "".
        string _ResultString = "ResIcon_";
        if (type == ResType.Res_Forage)
        {
            _ResultString += "Forage";
        }
        else if (type == ResType.Res_Iron)
        {
            _ResultString += "Iron";
        }
        else if (type == ResType.Res_Mineral)
        {
            _ResultString += "Mineral";
        }
        else if (type == ResType.Res_Wood)
        {
            _ResultString += "Wood";
        }
        else if (type == ResType.Res_Money)
        {
            _ResultString += "money";
        }
        else if (type == ResType.Res_Rmb)
        {
            _ResultString += "Rmb";
        }
        else if (type == ResType.Res_Pve)
        {
            _ResultString += "tili";
        }
        else if (type == ResType.Res_Pvp)
        {
            _ResultString += "taofaling";
        }
        else if (type == ResType.Res_Wisdom)
        {
            _ResultString += "Ability";
        }
        else if (type == ResType.Res_SociatyExp)
        {
            _ResultString += "SociatyExp";
        }
        else if (type == ResType.Res_SociatyContribute)
        {
            _ResultString += "SociatyContribute";
        }
        else if (type == ResType.Res_VipExp)
        {
            _ResultString += "VipExp";
        }
        else if (type == ResType.Res_Feats)
        {
            _ResultString += "Feats";
        }
        else if (type == ResType.Res_CardSoul)
        {
            _ResultString += "CardSoul";
        }
        else if (type == ResType.Res_CardExp)
        {
            _ResultString += "Exp";
        }
        else if (type == ResType.Res_Exp)
        {
            _ResultString += "PlayerExp";
        }
        else if (type == ResType.Res_SociatyCoin)
        {
            _ResultString += "SociatyCoin";
        }
        else if (type == ResType.Res_TreasureCoin)
        {
            _ResultString += "TreasureCoin";
        }
        else if (type == ResType.Res_ImperialCapitalCoin)
        {
            _ResultString += "ImperialCapitalCoin";
        }
        else if (type == ResType.Res_MysteriousShopCoin)
        {
            _ResultString += "MysteriousShopCoin";
        }
        else if (type == ResType.Res_cb_forage)
        {
            _ResultString += "CB_Forage";
        }
        else if (type == ResType.Res_cb_wood)
        {
            _ResultString += "CB_Wood";
        }
        else if (type == ResType.Res_cb_mineral)
        {
            _ResultString += "CB_Mineral";
        }
        else if (type == ResType.Res_cb_iron)
        {
            _ResultString += "CB_Iron";
        }
        
        else
        {
            Log.Warning("图标Image暂缺:" + type);
            _ResultString = null;
        }
        return _ResultString;
    }
    /// <summary>
    /// 得到资源显储备的资源
    /// </summary>
    /// <param name="_ResType"></param>
    /// <returns></returns>
    public static string GetHarvestShowResIconPath(ResType _ResType)
    {
        // The name is "Harvest_" plus the enum member name: Res_Wood gives "Harvest_Res_Wood".
        string _ResultPath = "Harvest_";
        _ResultPath += _ResType.ToString();
        return _ResultPath;
    }
    /// <summary>
    /// 获取物品名称加数量
    /// </summary>
    /// <param name="arr"></param>
    /// <returns>道具 x 数量   道具 x 数量</returns>
    public static string GetItemDescByUids(long[][] arr)
    {
        // Names and counts without colour, as "Namexcount" entries joined by single spaces, such
        // as "Woodx100 Ironx50".
        StringBuilder _ResultString = new StringBuilder();
        List<ItemData> tempListItemData = GameUtils.GetItemListForConfig(arr, 1);
        for (int i = 0; i < tempListItemData.Count; i++)
        {
            _ResultString.Append(string.Format("{0}x{1}", tempListItemData[i].name, tempListItemData[i].count));
            if (i != tempListItemData.Count - 1)
            {
                _ResultString.Append(" ");
            }
        }
        return _ResultString.ToString();
    }
    /// <summary>
    /// 带品质点的
    /// </summary>
    /// <param name="arr"></param>
    /// <returns>道具 x 数量   道具 x 数量</returns>
    public static string GetColorfulItemDescByUids(long[][] arr, bool bShowNum=true)
    {
        // Names are coloured by quality and entries joined by commas; bShowNum false drops the "x
        // count" part.
        StringBuilder _ResultString = new StringBuilder();
        List<ItemData> tempListItemData = GameUtils.GetItemListForConfig(arr, 1);
        for (int i = 0; i < tempListItemData.Count; i++)
        {
            if (bShowNum)
            {
                _ResultString.Append(string.Format("{0}x{1}", ColorTools.HandlerTextAddColorForquality(tempListItemData[i].baseData.quality, tempListItemData[i].baseData.name), tempListItemData[i].count));
            }
            else
            {
                 _ResultString.Append(ColorTools.HandlerTextAddColorForquality(tempListItemData[i].baseData.quality, tempListItemData[i].baseData.name));
            }
            if (i != tempListItemData.Count - 1)
            {
                _ResultString.Append(",");
            }
        }
        return _ResultString.ToString();
    }
    /// <summary>
    /// 得到军团战军阵的ICON
    /// </summary>
    /// <param name="_MSGFormationID"></param>
    /// <returns></returns>
    public static string GetMSGFormationIconName(int _MSGFormationID)
    {
        string _ResultString = "Formation";
        _ResultString += _MSGFormationID;
        return _ResultString;
    }
    /// <summary>
    /// 得到装备类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetEquipTypeName(EquipPart type)
    {
        // The enum member name is used directly as the Lang key.
        string key = type.ToString();
        return Lang.get(key);
    }
    /// <summary>
    /// 得到宝物类型的名称
    /// </summary>
    public static string GetMountEquipTypeName(MountEquipPart type)
    {
        string key = type.ToString();
        return Lang.get(key);
    }
    /// <summary>
    /// 穿戴装备属性加成
    /// </summary>
    /// <param name="lastEquipData">上一次穿戴的装备 </param>
    /// <param name="currentEquipData">这一次穿戴的装备</param>
    /// <returns></returns>
    public static List<FloatAttrInfo> PutOnEquipAttributeStrings(EquipData lastEquipData, EquipData currentEquipData,string extra="")
    {
        // Builds float-text rows for equipping: a header that depends on whether an item was
        // replaced, an optional extra line, then one row per attribute of the new item. An
        // attribute the old item also had shows the difference of the texts with '+' removed:
        // green when zero or above, red below zero. "+12.0" against "+10.0" gives "+2.0". New-only
        // attributes show their value in green. A row whose name already exists is removed and
        // re-added at the end. Attributes only the old item had get no row.
        List<FloatAttrInfo> resultArr = new List<FloatAttrInfo>();
        List<KeyValuePair<string, string>> currentArr = EquipmentModel.Instance.GetIntensifyAttr(currentEquipData, currentEquipData.intersify);
        List<KeyValuePair<string, string>> lastArr = new List<KeyValuePair<string, string>>();
        if (lastEquipData != null)
        {
            resultArr.Add(new FloatAttrInfo(Lang.get("HeroEquipWindow_1")));
            lastArr = EquipmentModel.Instance.GetIntensifyAttr(lastEquipData, lastEquipData.intersify);
        }
        else
        {
            resultArr.Add(new FloatAttrInfo(Lang.get("HeroEquipWindow_2")));
        }
        if (!string.IsNullOrEmpty(extra))
        {
            resultArr.Add(new FloatAttrInfo(extra));
        }
        for (int i = 0; i < currentArr.Count; i++)
        {
            bool isExit = lastArr.Exists(v => { return v.Key == currentArr[i].Key; });
            if (isExit)
            {
                string t = currentArr[i].Value.Replace("+", "");
                string lastt = lastArr.Find(v => { return v.Key == currentArr[i].Key; }).Value.Replace("+", "");
                float num = GameUtils.Str2Float(t) - GameUtils.Str2Float(lastt);
                string changeAttr = num < 0 ? num.ToString("f1") : "+" + num.ToString("f1");
                FloatAttrInfo info = new FloatAttrInfo(GetRoleAttributePicPath(currentArr[i].Key), Lang.get(currentArr[i].Key), ColorTools.HandlerTextAddColor(num < 0 ? Def.RedColor : Def.GreenColor, changeAttr));
                if (resultArr.Exists(v => { return v.attrName == info.attrName; }))
                {
                    resultArr.Remove(resultArr.Find(v => { return v.attrName == info.attrName; }));
                }
                resultArr.Add(info);
            }
            else
            {
                FloatAttrInfo info = new FloatAttrInfo(GetRoleAttributePicPath(currentArr[i].Key), Lang.get(currentArr[i].Key), ColorTools.HandlerTextAddColor(Def.GreenColor, " +" + currentArr[i].Value));
                if (resultArr.Exists(v => { return v.attrName == info.attrName; }))
                {
                    resultArr.Remove(resultArr.Find(v => { return v.attrName == info.attrName; }));
                }
                resultArr.Add(info);
            }
        }
        return resultArr;
    }
    /// <summary>
    /// 脱下装备属性变少
    /// </summary>
    /// <param name="currentEquipData">这一次穿戴的装备</param>
    /// <returns></returns>
    public static List<FloatAttrInfo> PutOffEquipAttributeStrings(EquipData currentEquipData, string extra = "")
    {
        // One red row per attribute of the removed item, with the " -" prefix and every '+' in the
        // value text turned into '-'.
        List<FloatAttrInfo> resultArr = new List<FloatAttrInfo>();
        List<KeyValuePair<string, string>> currentArr = EquipmentModel.Instance.GetIntensifyAttr(currentEquipData, currentEquipData.intersify);
        for (int i = 0; i < currentArr.Count; i++)
        {
            FloatAttrInfo info = new FloatAttrInfo(GetRoleAttributePicPath(currentArr[i].Key), Lang.get(currentArr[i].Key), ColorTools.HandlerTextAddColor(Def.RedColor, " -" + currentArr[i].Value.Replace("+", "-")));
            resultArr.Add(info);
        }
        return resultArr;
    }
    /// <summary>
    /// 得到队伍状态图标
    /// </summary>
    public static string GetFormationStateIcon(FormationState state, MapArmyData data=null)
    {

        // HelpDefense is the only state with two icons. When data is given and the army's end tile
        // holds a role-station army, it returns "zhufangzhong"; otherwise it returns
        // "xiefangzhong". Unlisted states give "".
        switch (state)
        {
            case FormationState.March: return "zhengzhanzhong";
            case FormationState.March_GoBack: return "fanhuizhong";
            case FormationState.Garrison: return "zhushouzhong";
            case FormationState.RoleStation: return "zhayingzhong";
            case FormationState.HelpDefense:
                //驻方是按照UI显示来的
                if (data != null && state == FormationState.HelpDefense && MapRoleStationModel.Instance.HasArmyInRoleStation(MapUtils.UVToInt(data.endPos)))
                {
                    return "zhufangzhong";
                }
                else
                {
                    return "xiefangzhong";
                }
            case FormationState.Collect: return "caijizhong";
            case FormationState.Mapcity_Defense: return "shouchengzhong";
            case FormationState.Collect_Def: return "zhushouzhong";
            case FormationState.Map_Explore: return "xunfangzhong";
            case FormationState.MapBuidingDefense: return "zhushouzhong";
        }
        return "";
    }
    /// <summary>
    /// 通过queue消息队列找到队伍信息
    /// </summary>
    public static MapArmyData GetArmyData(FormationData formationData)
    {
        if (formationData == null)
        {
            return null;
        }
        // Looks up the formation's queue entry and returns its Arg when that is a MapArmyData. A
        // missing entry or an Arg of another type gives null.
        MSGQueueItemData queueItem = MSGQuequeManager.Inst.GetMSGQueue(formationData.id, MSGQueueType.Formation);
        MapArmyData mapArmyData = queueItem != null ? queueItem.Arg as MapArmyData : null;
        return mapArmyData;
    }

    /// <summary>
    /// 通过建筑状态得到对应的图标
    /// </summary>
    public static string GetBuildingBubbleIconNameBy(BuildingBubbleState _BuildingBubbleState)
    {
        string _ResultString = _BuildingBubbleState.ToString();
        return _ResultString;
    }

    /// <summary>
    ///通过建筑类型拿到对应的图片
    /// </summary>
    public static string GetBuildingIconPathBy(BuildingSID _BuildingSID)
    {
        // Only LordMansion has an icon path; other buildings give "".
        string _ResultString = "";
        if (_BuildingSID == BuildingSID.LordMansion)
        {
            _ResultString = "Textures/Building/LordMansion";
        }
        return _ResultString;
    }

    /// <summary>
    /// 通过功能Id得到该规则图片的路径
    /// </summary>
    public static string GetBuildingCircleFunctionIconPath(int _IconIndex)
    {
        // Indexes 1 and 2 map to the two icons; anything else gives "".
        string _ResultString = "";
        switch (_IconIndex)
        {
            case 1: _ResultString = "Textures/BuildingFunctionCircle/Upgrade"; break;
            case 2: _ResultString = "Textures/BuildingFunctionCircle/Speed"; break;
        }
        return _ResultString;
    }
    /// <summary>
    /// 通过建筑的type得到对应建筑建造中的图片资源
    /// </summary>
    /// <param name="_BuildingType"></param>
    /// <returns></returns>
    public static string GetBuildingBuildCircleIconPath(BuildingType _BuildingType)
    {
        string _ResultString = "Textures/BuildingFunctionCircle/";
        _ResultString += _BuildingType.ToString();
        return _ResultString;
    }
    /// <summary>
    /// 返回功能图标的名称根据其状态
    /// </summary>
    /// <param name="_IconType"></param>
    /// <param name="_TagState"></param>
    /// <returns></returns>
    public static string GetTagIconName(TagIconType _IconType, TagState _TagState)
    {
         // TagState.UnSelect gives the bare enum name, and every other state adds the "Un" prefix.
         string _ResultString = _TagState == TagState.UnSelect ? "" : "Un";
         _ResultString += _IconType.ToString();
        return _ResultString;
    }
    /// <summary>
    /// 获取主角属性来源显示名称描述
    /// </summary>
    public static string GetAddAttrSouceName(AddAttrSource source)
    {
         return Lang.get(string.Format("AddAttrSource_{0}", source.ToString()));
    }
    /// <summary>
    /// 获取军团公会升级能提高的属性名称
    /// </summary>
    /// <param name="attrName"></param>
    /// <returns></returns>
    public static string GetLordMansionAttrName(string attrName)
    {
        // MaxSoldierCount uses a separate key on this screen; every other name is its own Lang
        // key.
        if (attrName == "MaxSoldierCount")
        {
            return Lang.get("MaxSoldierCount_2");
        }
        return Lang.get(attrName);
    }
    public static string GetFormationTipSpriteName(long teamIndex) 
    {
        // Positive team indexes map to "Common_Team_n"; zero and negatives give "".
        if (teamIndex > 0)
        {
            return string.Format("Common_Team_{0}", teamIndex);
        }
        return "";
    }

    /// <summary>
    /// 当解锁功能的时候进行打开提示的音效
    /// </summary>
    /// <param name="_BuildingSID"></param>
    public static string GetOpenBuildingFunctionAudioPathBy(BuildingSID _BuildingSID)
    {
        string _Path = "Audio/Building/BuildingOpenFunction_";
        _Path += _BuildingSID.ToString();
        return _Path;
    }

    /// <summary>
    /// 得到需要转换成SERVER类型的转换方式
    /// </summary>
    public static int RankTypeSConvertToServerType(RankType _RankType, RankCountryType _RankCountryType, RankPersonalReferType _RankReferType)
    {
        // Adds the three enum values and, when the sum is a multiple of 100, divides it by 100: a
        // sum of 300 becomes 3, while 301 stays 301.
        int result_Type = (int)_RankType + (int)_RankCountryType + (int)_RankReferType;
        if (result_Type % 100 == 0)
        {
            result_Type = result_Type / 100;
        }
        return result_Type;
    }

    /// <summary>
    /// 得到;服务器的排行版本
    /// </summary>
    public static int RankTypeSConvertToServerType(RankType _RankType, RankCountryType _RankCountryType, RankArmyGroupReferType _RankReferType)
    {
        // Same encoding as above, applied to army-group rankings.
        int result_Type = (int)_RankType + (int)_RankCountryType + (int)_RankReferType;
        if (result_Type % 100 == 0)
        {
            result_Type = result_Type / 100;
        }
        return result_Type;
    }
    /// <summary>
    /// 生成战斗结果
    /// </summary>
    public static Dictionary<BattleRole, ThreeKingdomsBattle.RoleBattleRecord> GenerateBattleRecord(BattleData data, Action<int> getter = null)
    {
        // Runs a whole battle synchronously and returns statistics for each role. Manual control
        // is turned off, and every attacker and defender gets a record. Damage and heal handlers
        // are attached before Start, so no event is missed. Update then runs in a tight loop until
        // the scene raises BattleEnd. Afterwards HP is converted into troop losses, and monster
        // records with the same name are merged. The returned dictionary is the battle's own
        // BattleRecord.
        BattleScene scene = new BattleScene();
        data.IsCanManual = false;
        Battle battle = BattleAPI.Create(scene, data);
        ThreeKingdomsBattle battleData = battle as ThreeKingdomsBattle;

        //bind normal hurts event
        EventCallBack OnRoleUnderAtk = (object[] args) =>
            {
                BattleRole target = args[0] as BattleRole;
                DamageEffect dmgEffect = args[1] as DamageEffect;
                int hurt = (int)args[2];
                // Damage dealt by a bullet is credited to the role that fired it.
                BattleRole attacker = dmgEffect.Caster as BattleRole;
                if (attacker is Bullet)
                {
                    attacker = (attacker as Bullet).RootCaster;
                }
                // Normal attacks add to AttackDamage and strength or intellect skills to
                // SkillDamage. Other attack types are counted only as damage taken, below.
                if (attacker.Battle.BattleRecord.ContainsKey(attacker) && dmgEffect.AttackType == EAttackType.Attack)
                {
                    attacker.Battle.BattleRecord[attacker].AttackDamage += hurt;
                }
                else if (attacker.Battle.BattleRecord.ContainsKey(attacker))
                {
                    if (dmgEffect.AttackType == EAttackType.StrengthSkill || dmgEffect.AttackType == EAttackType.IntellectSkill)
                        attacker.Battle.BattleRecord[attacker].SkillDamage += hurt;
                }
                //上面代码一定要写成if-else形式，不然，如果技能是怒气技，在用怒气场景为SceneInRage时会重复计数
                if (target.Battle.BattleRecord.ContainsKey(target))
                {
                    // The target's damage taken is recorded for every attack type, whatever was
                    // credited to the attacker.
                    target.Battle.BattleRecord[target].AffectedDamage += hurt;
                }
            };

        //bind heal event
        EventCallBack OnRoleOverHeal = (object[] args) =>
            {
                HealEffect heal = args[1] as HealEffect;
                int value = (int)args[2];
                BattleRole caster = heal.Caster as BattleRole;
                if (caster.Battle.BattleRecord.ContainsKey(caster))
                {
                    caster.Battle.BattleRecord[caster].RecoverNum += value;
                }
            };

        for (int i = 0; i < battleData.Attackers.Count; ++i)
        {
            battleData.BattleRecord.Add(battleData.Attackers[i], new ThreeKingdomsBattle.RoleBattleRecord(battleData.Attackers[i]));
            battleData.Attackers[i].AddEvent(EBattleRoleEvent.RoleDamaged, OnRoleUnderAtk);
            battleData.Attackers[i].AddEvent(EBattleRoleEvent.RoleHealed, OnRoleOverHeal);
        }
        for (int i = 0; i < battleData.Defensers.Count; ++i)
        {
            // Each defender group is sorted by PositionIndex before its records are added, which
            // fixes the order in which those roles enter BattleRecord.
            battleData.Defensers[i].Sort((r1, r2) =>
            {
                return r1.Data.PositionIndex - r2.Data.PositionIndex;
            });

            for (int j = 0; j < battleData.Defensers[i].Count; j++)
            {              
                battleData.BattleRecord.Add(battleData.Defensers[i][j], new ThreeKingdomsBattle.RoleBattleRecord(battleData.Defensers[i][j]));
                battleData.Defensers[i][j].AddEvent(EBattleRoleEvent.RoleDamaged, OnRoleUnderAtk);
                battleData.Defensers[i][j].AddEvent(EBattleRoleEvent.RoleHealed, OnRoleOverHeal);
            }
        }

        //结束标记                
        bool isEnd = false;

        //战斗结束时初始化展示数据
        (scene as YoukiaCore.YKEvent).AddEvent(EBattleEvent.BattleEnd, (object[] args) =>
        {
            isEnd = true;
        });

        battle.Start();
        // The loop has no frame yield and no iteration cap; it returns only after the BattleEnd
        // handler sets isEnd.
        while (!isEnd)
        {
            battle.Update();
        }
        if (getter != null)
            getter(battleData.VictorCamp);

        foreach (var record in battleData.BattleRecord)
        {
            //这取巧的做法还是避免不了浮点数不精致问题。
            //预估的掉伤，预估的恢复值，预估的损失兵数第一波都会直接使用结果中的BattleRecord[r].OriginTroopHp，如果有问题这个值可能要针对计算
            int curHp =  (int)record.Key.Data[ERoleProperty.Hp] / record.Value.OriginTroopHp * record.Value.OriginTroopHp;
            int curMaxHp = (int)record.Key.Data[ERoleProperty.MaxHp] / record.Value.OriginTroopHp * record.Value.OriginTroopHp;
            long sid = record.Key.Data.Sid;
            // Sids above 100000 are divided by 10 once to reach the RoleConfig key, so 200015
            // becomes 20001.
            if (sid > 100000)
            {
                sid /= 10;
            }
            RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(sid);
            if (roleConfig != null)
            {
                record.Value.RoleName = roleConfig.name;
            }                                
            
            record.Value.Camp = record.Key.Camp;
            // Lost troops come from the drop in max HP, and troops hurt in the fight from the drop
            // in HP; the difference is troops injured but not lost. OriginMaxHp 5000, curMaxHp
            // 4000, OriginHp 5000, curHp 3500 and troop HP 100 give 10 lost, 15 hurt and 5
            // injured.
            record.Value.LossTroopNum = (record.Value.OriginMaxHp - curMaxHp) / record.Value.OriginTroopHp;
            record.Value.FightInjured = (record.Value.OriginHp - curHp) / record.Value.OriginTroopHp;
            record.Value.InjuredTroopNum = record.Value.FightInjured - record.Value.LossTroopNum;  
        }

        //战斗结果统计  战报年兽，藤甲兵同名武将合并.

        List<BattleRole> monsterList = new List<BattleRole>();

        foreach (var record in battleData.BattleRecord)
        {
            // Records are grouped by the localized DemoUtils_1 name, and every such record is
            // folded into the first one found.
            if (record.Value.RoleName == Lang.get("DemoUtils_1"))
            {
                monsterList.Add(record.Key);
            }
        }

        if (monsterList.Count > 1)
        {
            for (int i = 1; i < monsterList.Count; i++)
            {
                battleData.BattleRecord[monsterList[0]].LossTroopNum += battleData.BattleRecord[monsterList[i]].LossTroopNum;
                battleData.BattleRecord[monsterList[0]].FightInjured += battleData.BattleRecord[monsterList[i]].FightInjured;
                battleData.BattleRecord[monsterList[0]].InjuredTroopNum += battleData.BattleRecord[monsterList[i]].InjuredTroopNum;
                battleData.BattleRecord[monsterList[0]].RecoverNum += battleData.BattleRecord[monsterList[i]].RecoverNum;
                battleData.BattleRecord[monsterList[0]].AffectedDamage += battleData.BattleRecord[monsterList[i]].AffectedDamage;
                battleData.BattleRecord[monsterList[0]].SkillDamage += battleData.BattleRecord[monsterList[i]].SkillDamage;
                battleData.BattleRecord[monsterList[0]].AttackDamage += battleData.BattleRecord[monsterList[i]].AttackDamage;
                // Entries are removed only after the enumeration above has finished, so
                // BattleRecord is never modified while it is being enumerated.
                battleData.BattleRecord.Remove(monsterList[i]);
            }
        }

        return battleData.BattleRecord;
    }
    /// <summary>
    /// 生成战斗数据的MD5
    /// </summary>
    public static Dictionary<string, string> GenerateBattleVersionMD5()
    {
        // Hashes the battle assembly and every battle config text file. sb collects the assembly
        // hash, then each file's text in path order, so the "end" hash changes when any input or
        // the file set changes. Per-file hashes are keyed by full path. Paths are built from the
        // app domain base directory and Application.dataPath, so those folders must exist.
        Dictionary<string, string> result = new Dictionary<string, string>();
        StringBuilder sb = new StringBuilder();
        string path = AppDomain.CurrentDomain.BaseDirectory;
        byte[] assemblyByteList = File.ReadAllBytes(path + "../Unity/Assets/Resources/Plugins/BattleSystem.dll");            

        sb.Append(YoukiaCore.Misc.MD5Utils.GetMD5(assemblyByteList));
        result["assembly"] = YoukiaCore.Misc.MD5Utils.GetMD5(sb.ToString());
        List<string> battleConfigFiles = Directory.GetFiles(Application.dataPath + "/Resources/Config/BattleSystem", "*.txt", SearchOption.AllDirectories).ToList();
        // Sorting makes the combined hash independent of the order in which Directory.GetFiles
        // returns the files.
        battleConfigFiles = battleConfigFiles.OrderBy(v => v).ToList();
        foreach (string filePath in battleConfigFiles)
        {
            string configText = File.ReadAllText(filePath);
            sb.Append(configText);
            result[filePath] = YoukiaCore.Misc.MD5Utils.GetMD5(configText);
        }
        result["end"] = YoukiaCore.Misc.MD5Utils.GetMD5(sb.ToString());
        return result;
    }
    /// <summary>
    /// 测试战斗系统
    /// </summary>    
    public static void TestBattle(BattleData baseData, int count)
    {
        // Copies every public field of baseData into a new object of the same runtime type. The
        // loop can then change RandomSeed without touching baseData, while reference fields are
        // shared by both objects.
        Type type = baseData.GetType();
        FieldInfo[] fieldInfos = type.GetFields();
        BattleData data = Activator.CreateInstance(type) as BattleData;
        for (int i = 0; i < fieldInfos.Length; ++i)
            fieldInfos[i].SetValue(data, fieldInfos[i].GetValue(baseData));

        // The seed generator starts from the original seed, so the same baseData and count always
        // replay the same series of battles.
        YoukiaCore.YKRandom random = new YoukiaCore.YKRandom();
        random.setSeed(data.RandomSeed);

        // One baseline run on baseData fixes the number and order of roles; it is not included in
        // the averages.
        var record = GenerateBattleRecord(baseData);
        long[] totalAttackHurts = new long[record.Count];
        long[] totalTroopHurts = new long[record.Count];
        long[] totalBuffNum = new long[record.Count];

        int resultCounter = 0;

        for (int i = 0; i < record.Count; ++i)
        {
            totalAttackHurts[i] = 0;
            totalTroopHurts[i] = 0;
            totalBuffNum[i] = 0;
        }

        //启动测试
        for (int i = 0; i < count; ++i)
        {
            data.RandomSeed = random.randomInt();

            // A victor camp of 0 is counted as an attacker win, matching the summary log below.
            var re = GenerateBattleRecord(data, (result) =>
            {
                if (result == 0)
                    resultCounter++;
            });

            // Totals are summed by position in Keys, so each run must list roles in the same order
            // as the baseline.
            var tempList = re.Keys.ToList();
            for (int j = 0; j < tempList.Count; ++j)
            {
                totalAttackHurts[j] += re[tempList[j]].AttackDamage;
                totalTroopHurts[j] += re[tempList[j]].SkillDamage;
                totalBuffNum[j] += re[tempList[j]].AffectedDamage;
            }
        }

        var roleBattleRecord = record.Keys.ToList();

        Log.Error(string.Format("战斗结果：攻方胜{0}次，守方胜{1}次 ", resultCounter, count - resultCounter));

        for (int i = 0; i < roleBattleRecord.Count; ++i)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(string.Format("角色名：{0} 阵营：{1} ", roleBattleRecord[i].Name, roleBattleRecord[i].Camp == 0 ? "攻方" : "守方"));
            // count must be positive, because the averages divide by it as longs.
            builder.Append(string.Format("平均普通伤害：{0} ", totalAttackHurts[i] / count));
            builder.Append(string.Format("平均技能伤害：{0} ", totalTroopHurts[i] / count));
            builder.Append(string.Format("平均承受伤害：{0}", totalBuffNum[i] / count));
            Log.Error(builder.ToString());
        }
    }
    /// <summary>
    /// 效率最高的二分查找
    /// </summary>
    /// <param name="array"></param>
    /// <param name="des"></param>
    /// <returns></returns>
    public static int BinarySearch(int[] array, int des)
    {
        // array must be sorted in ascending order. The result is the index of a matching element,
        // not necessarily the first of several duplicates, or -1. For {1,3,5,7} and 5: mid 1 holds
        // 3, so start moves to 2; mid 2 holds 5 and is returned.
        var start = 0;
        var end = (array.Length - 1);
        while (start <= end)
        {
            //需要移位防溢出
            var mid = start + ((end - start) >> 1);
            //去一次
            if (des == array[mid])
            {
                return mid;
            }
            //去二分之一
            else if (des < array[mid])
            {
                end = mid - 1;
            }
            //去二分之一
            else
            {
                start = mid + 1;
            }
        }
        return -1;
    }
    // 根据世界坐标转换UI坐标
    public static Vector2 WorldToViewPoint(Camera camera, Vector3 worldPosition)
    {
        // Maps a world point to UI stage coordinates with the origin at the stage centre: the 0 to
        // 1 viewport range is scaled by StageSize and shifted by half of it. A 1280×720 stage with
        // viewport (0.75, 0.5) gives (320, 0). A null camera gives zero, and the depth of the
        // viewport point is dropped.
        if (null == camera)
            return Vector2.zero;
        //坐标转换
        AorUIManager uiManager = YKApplication.Instance.GetManager<AorUIManager>();
        float viewWidth = uiManager.StageSize.x;
        float viewHeight = uiManager.StageSize.y;
        Vector3 viewPosition = camera.WorldToViewportPoint(worldPosition);
        Vector2 retPos = new Vector3(viewPosition.x * viewWidth - viewWidth * 0.5f, viewPosition.y * viewHeight - viewHeight * 0.5f);

        return retPos;
    }
    /// <summary>
    /// 得到武将的攻击距离类型
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    public static AttackDistance GetAttackDistance(RoleConfig config)
    {
        // Only archers are ranged; every other commander type, unknown values included, is near.
        SoldierType troopType = (SoldierType)config.commanderType;
        switch (troopType)
        {
            case SoldierType.Tank:
                return AttackDistance.Near;
            case SoldierType.Cavalryman:
                return AttackDistance.Near;
            case SoldierType.Pikeman:
                return AttackDistance.Near;
            case SoldierType.Archer:
                return AttackDistance.Far;
        }
        return AttackDistance.Near;
    }

    /// <summary>
    /// 通过阵营得到对应的颜色
    /// </summary>
    public static Color32 GetColor32ByCountry(PlayerCountry _Country)
    {
        // Wei, Shu and Wu get their own colours; everything else is neutral.
        Color32 _ResultColor32 = Def.NeutralColor;
        switch (_Country)
        {
            case PlayerCountry.Wei: _ResultColor32 = Def.WeiHintColor; break;
            case PlayerCountry.Shu: _ResultColor32 = Def.ShuHintColor; break;
            case PlayerCountry.Wu: _ResultColor32 = Def.WuHintColor; break;
        }
        return _ResultColor32;
    }

    /// <summary>
    /// 需要某个建筑有自身展示出来独特的状态效果
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <returns></returns>
    public static bool IsHasSlefAnimationBuilding(BuildingSID _BuildingSID)
    {
        if (BuildingManager.Inst.IsStonePitBuilding(_BuildingSID))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 需要某个建筑有自身展示出来的独特的状态效果
    /// </summary>
    /// <param name="_BuldingSID"></param>
    /// <returns></returns>
    public static bool IsHasSelfEffectBuilding(BuildingSID _BuldingSID)
    {
        // Iron mines and the smithy are the buildings with an effect of their own;
        // GetBuildingEffectAddress supplies the matching prefab path.
        if (BuildingManager.Inst.IsIronMineBuilding(_BuldingSID) || _BuldingSID == BuildingSID.Smithy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 通过建筑的Id 获取建筑的特效地址
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <returns></returns>
    public static string GetBuildingEffectAddress(BuildingSID _BuildingSID)
    {
        string _ResultString = "";

        switch (_BuildingSID)
        {
            case BuildingSID.IronMine_1:
            case BuildingSID.IronMine_2:
            case BuildingSID.IronMine_3:
            case BuildingSID.IronMine_4:
            case BuildingSID.IronMine_5:
            case BuildingSID.IronMine_6:
                _ResultString = "Effect/Scenes_effect/tiekuang_effect/tiekuang_effect";
                break;
            case BuildingSID.Smithy:
                _ResultString = "Effect/Ui_effect/huishousuo_effect/huoshousuo01"; break;
        }
        return _ResultString;
    }

    /// <summary>
    /// 根据建筑类型得到对应预制体名字的尾部
    /// </summary>
    public static string GetBuildRenderModelAddrTailBy(BuildingType _BuildingType)
    {
        // Returns the model-name tail for the five resource building types; others give "".
        switch (_BuildingType)
        {
            case BuildingType.House: return "minju";
            case BuildingType.Cropland: return "nongtian";
            case BuildingType.Sawmill: return "famuchang";
            case BuildingType.IronMine: return "kuangchang";
            case BuildingType.StonePit: return "caishichang";
        }
        return "";
    }

    /// <summary>
    /// 随机获取进度条购买背景
    /// </summary>
    /// <returns></returns>
    public static string GetRandomLoadingBGPath()
    {
        // Picks one of the four background paths uniformly; Random.Range with ints excludes the
        // upper bound.
        var resList = new List<string>
        {
                "Textures/loadingbg_Boat",
                "Textures/loadingbg_Horse",
                "Textures/loadingbg_MongHuo",
                "Textures/loadingbg_ZhuRong",
        };

        int index = UnityEngine.Random.Range(0, resList.Count);
        return resList[index];
    }
    /// <summary>
    /// 得到通用的图片
    /// </summary>
    /// <param name="_ResourceID"></param>
    /// <returns></returns>
    public static string GetResourceIconPath_1(long _ResourceID)
    {
        string _ResultString = "Textures/ItemsIcon/ResIcon_";
        _ResultString += _ResourceID;
        return _ResultString;
    }

    /// <summary>
    /// Names eight compass directions from the angle to +x, with north along +y. Each quadrant uses
    /// 10-degree bands around the axes: (1, 1) is 45 degrees and gives "NorthEast", and (1, 0.1) is
    /// about 5.7 degrees and gives "East". The lower quadrants first convert the unsigned angle
    /// into the 180 to 360 range. A zero vector matches no branch and gives "".
    /// </summary>
    public static string GetDirectionName(Vector2 vector)
    {
        string retStr = "";
        vector = vector.normalized;
        float angle_right = Vector2.Angle(Vector2.right, vector);
        //第一象限
        if (vector.x > 0 && vector.y > 0)
        {
            if (angle_right < 10f)
                retStr = "East";
            else if (angle_right > 10f && angle_right < 80f)
                retStr = "NorthEast";
            else
                retStr = "North";
        }
        //第二象限
        else if (vector.x < 0 && vector.y > 0)
        {
            if (angle_right < 100f)
                retStr = "North";
            else if (angle_right > 100f && angle_right < 170f)
                retStr = "NorthWest";
            else
                retStr = "West";
        }
        //第三象限
        else if (vector.x < 0 && vector.y < 0)
        {
            angle_right = 360f - angle_right;
            if (angle_right < 190f)
                retStr = "West";
            else if (angle_right > 190f && angle_right < 260f)
                retStr = "SouthWest";
            else
                retStr = "South";
        }
        //第四象限
        else if (vector.x > 0 && vector.y < 0)
        {
            angle_right = 360f - angle_right;
            if (angle_right < 280f)
                retStr = "South";
            else if (angle_right > 280f && angle_right < 350f)
                retStr = "SouthEast";
            else
                retStr = "East";
        }
        else if (vector.x > 0 && vector.y == 0)
            retStr = "East";
        else if (vector.x == 0 && vector.y > 0)
            retStr = "North";
        else if (vector.x < 0 && vector.y == 0)
            retStr = "West";
        else if (vector.x == 0 && vector.y < 0)
            retStr = "South";
        return retStr;
    }

    /// <summary>
    /// Shared capture texture that every captureScreenshot call reuses; it is created at the size
    /// of the first rect.
    /// </summary>
    private static Texture2D screenShot = null;
    /// <summary>
    /// Render texture created once by CreateCacheScreenShot and written by CaptureScreenshotCamera,
    /// so it must exist before that method runs.
    /// </summary>
    private static RenderTexture RT = null;

    /// <summary>
    /// Splits the circle into regionNum sectors and returns a letter counted from start. The angle
    /// from +x runs anticlockwise from 0 to 360. baseAngle puts sector 0 at that direction, and the
    /// half-sector shift centres each sector on its direction. Defaults: (1, 1) gives 45 - 45 -
    /// 11.25 = -11.25, wrapped to 348.75; ceil(15.5) = 16 and 16 - 16 = 0, so 'a'. (1, 0) gives
    /// 303.75, ceil(13.5) = 14, so 'c'.
    /// </summary>
    public static string GetMapArmyDirectionName(Vector2 vector, int regionNum = 16, float baseAngle = 45f, char start = 'a', bool isclockwise = true)
    {
        vector = vector.normalized;

        float oneRegion = 360f / regionNum;

        float angle_right = Vector2.Angle(Vector2.right, vector);

        if (vector.y < 0)
            angle_right = 360 - angle_right;

        angle_right -= baseAngle;

        if (isclockwise)
            angle_right -= oneRegion / 2f;
        else
            angle_right += oneRegion / 2f;

        if (angle_right < 0)
            angle_right += 360;

        angle_right = angle_right % 360;
        int index = Mathf.CeilToInt(angle_right / oneRegion);
        if (isclockwise)
            index = regionNum - index;
        else
            index--;

        start += (char)index;
        return start.ToString();
    }

    /// <summary>
    /// Angle anticlockwise from +x in the 0 to 360 range. Vectors below the x-axis on either side
    /// are mirrored into 180 to 360, so (1, -1) gives 315.
    /// </summary>
    public static float GetDirectionDegree(Vector2 vector)
    {
        vector = vector.normalized;

        float angle_right = Vector2.Angle(Vector2.right, vector);

        if (vector.x < 0 && vector.y < 0)
            angle_right = 360 - angle_right;

        if (vector.x > 0 && vector.y < 0)
            angle_right = 360 - angle_right;

        return angle_right;
    }

    /// <summary>
    /// 将总数转换成[1,modelNum]
    /// </summary>
    /// <param name="all"></param>
    /// <param name="modelNum"></param>
    /// <returns></returns>
    public static int ModifyCount(int all, int modelNum)
    {
        // Wraps a positive count into 1..modelNum instead of 0..modelNum-1: with modelNum 5, 10
        // gives 5, 11 gives 1 and 0 gives 0. Negative counts keep C#'s negative remainder, so -3
        // gives -3.
        int mod = all % modelNum;

        if (all > 0 && mod.Equals(0))
            mod = modelNum;
        return mod;
    }

    /// <summary>
    /// Distance from point to the infinite line through the two points, by Pythagoras: the squared
    /// length of the offset minus the squared length of its projection onto the line.
    /// </summary>
    public static float DisPoint2Line(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
    {
        Vector3 point2linePoint1 = point - linePoint1;
        Vector3 line1Toline2 = linePoint2 - linePoint1;
        Vector3 project = Vector3.Project(point2linePoint1, line1Toline2);
        float dis = Mathf.Sqrt(Mathf.Pow(Vector3.Magnitude(point2linePoint1), 2) - Mathf.Pow(Vector3.Magnitude(project), 2));
        return dis;
    }

    /// <summary>
    /// Distance to the segment. cross holds the dot product of the segment direction with the
    /// point's offset, using only x and y. At or before the first end, the distance to linePoint1
    /// is returned; past the second end, where the dot product reaches the squared length, the
    /// distance to linePoint2; otherwise the perpendicular distance. Segment (0,0)-(10,0) with
    /// point (15,3) gives 150 ≥ 100, so the distance to (10,0), about 5.83.
    /// </summary>
    public static double PointToSegDist(Vector3 point, Vector3 linePoint1, Vector3 linePoint2)
    {
        double cross = (linePoint2.x - linePoint1.x) * (point.x - linePoint1.x) + (linePoint2.y - linePoint1.y) * (point.y - linePoint1.y);
        if (cross <= 0) return Vector3.Magnitude(point - linePoint1);

        double d2 = (linePoint2.x - linePoint1.x) * (linePoint2.x - linePoint1.x) + (linePoint2.y - linePoint1.y) * (linePoint2.y - linePoint1.y);
        if (cross >= d2) return Vector3.Magnitude(point - linePoint2);

        return DisPoint2Line(point, linePoint1, linePoint2);
    }

    public static string FilterSpace(string content)
    {
        string replaceStr = content;
        replaceStr = replaceStr.Replace(" ", "");
        replaceStr = replaceStr.Replace("\\u3000", "");
        return replaceStr;
    }

    /// <summary>
    /// Loads the effect asynchronously from the pool. If parent or caller is null when it arrives,
    /// the instance is destroyed instead of shown. It is placed at local (0, 0, -10) with unit
    /// scale. A destroyTime above 0 schedules destruction and tracks the effect for ClearEffect;
    /// below 0 destroys it at once; exactly 0 keeps it untracked. action runs whenever the effect
    /// was placed.
    /// </summary>
    public static void ShowEffectWithCaller(string path, float destroyTime, Transform parent, object caller, Action<GameObject> action)
    {
        AorUIAssetLoader.LoadPrefabFromPool(path, (GameObject effect) =>
        {
            if (null != effect)
            {
                if (null == parent || caller == null)
                {
                    UnityEngine.Object.Destroy(effect);
                    return;
                }
                effect.transform.SetParent(parent);
                effect.transform.localPosition = new Vector3(0, 0, -10);
                effect.transform.localScale = Vector3.one;
                if (destroyTime > 0f)
                {
                    UnityEngine.Object.Destroy(effect, destroyTime);
                    m_effectList.Add(effect);
                }
                else if (destroyTime < 0f)
                {
                    UnityEngine.Object.Destroy(effect);
                }
                if (action != null)
                    action(effect);
            }
        });
    }
    /// <summary>
    /// 播放结束后销毁
    /// </summary>
    public static void ShowEffect(string path, float destroyTime, Transform parent,bool useActiveHandle = false,bool modifyPostion = true, bool useParticleHideController = true)
    {
        // Same loading and lifetime rules as ShowEffectWithCaller, without the caller check and
        // callback. modifyPostion chooses a z of -10 or 0, and a ParticleHideController is added
        // unless useParticleHideController is false.
        AorUIAssetLoader.LoadPrefabFromPool(path, (GameObject effect) =>
        {
            if (null != effect)
            {
                if (null == parent)
                {
                    UnityEngine.Object.Destroy(effect);
                    return;
                }
                effect.transform.SetParent(parent);
                if(modifyPostion)
                {
                    effect.transform.localPosition = new Vector3(0, 0, -10);
                }
                else
                {
                    effect.transform.localPosition = new Vector3(0, 0, 0);
                }
                effect.transform.localScale = Vector3.one;

                if (useParticleHideController)
                {
                    ParticleHideController controller = effect.AddComponent<ParticleHideController>();
                    if (useActiveHandle)
                    {
                        controller.UseActiveHandle();
                    }
                }

                if (destroyTime > 0f)
                {
                    UnityEngine.Object.Destroy(effect, destroyTime);
                    m_effectList.Add(effect);
                }
                else if (destroyTime < 0f)
                {
                    UnityEngine.Object.Destroy(effect);
                }
            }
        });
    }
    /// <summary>
    /// 清除特效
    /// </summary>
    public static void ClearEffect()
    {
        // Destroys tracked effects that are still alive, since destroyed ones read as null through
        // Unity's equality, then empties the list. Effects shown with destroyTime 0 were never
        // tracked.
        for (int i = 0; i < m_effectList.Count; i++)
        {
            if (null != m_effectList[i])
            {
                UnityEngine.Object.Destroy(m_effectList[i]);
            }
        }
        m_effectList.Clear();
    }

    /// <summary>
    /// Holds effects created with a positive destroyTime so ClearEffect can remove them early; only
    /// ClearEffect empties it.
    /// </summary>
    private static List<GameObject> m_effectList = new List<GameObject>();

    public static string GetFunctionDescLangKey(BuildingSID _BuildingSID)
    {
        // Maps building sids to description keys. All sids of one resource kind share a key, and
        // the buildings listed just before default give "".
        string _BuildingLangKey = "";
        switch (_BuildingSID)
        {
            case BuildingSID.House1_1:
            case BuildingSID.House1_2:
            case BuildingSID.House1_3:
            case BuildingSID.House1_4:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_5"; break;
            case BuildingSID.Cropland_1:
            case BuildingSID.Cropland_2:
            case BuildingSID.Cropland_3:
            case BuildingSID.Cropland_4:
            case BuildingSID.Cropland_5:
            case BuildingSID.Cropland_6:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_1"; break;
            case BuildingSID.Sawmill_1:
            case BuildingSID.Sawmill_2:
            case BuildingSID.Sawmill_3:
            case BuildingSID.Sawmill_4:
            case BuildingSID.Sawmill_5:
            case BuildingSID.Sawmill_6:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_2"; break;
            case BuildingSID.StonePit_1:
            case BuildingSID.StonePit_2:
            case BuildingSID.StonePit_3:
            case BuildingSID.StonePit_4:
            case BuildingSID.StonePit_5:
            case BuildingSID.StonePit_6:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_3"; break;
            case BuildingSID.IronMine_1:
            case BuildingSID.IronMine_2:
            case BuildingSID.IronMine_3:
            case BuildingSID.IronMine_4:
            case BuildingSID.IronMine_5:
            case BuildingSID.IronMine_6:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_4"; break;
            case BuildingSID.WareHouse:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_9"; break;
            case BuildingSID.TechnologyAcademy:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_10"; break;
            case BuildingSID.Armoury:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_11"; break;
            case BuildingSID.Barrack:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_7"; break;
            case BuildingSID.Invalides:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_8"; break;
            case BuildingSID.Mintage:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_6"; break;
            case BuildingSID.StrategyAcademy:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_12"; break;
            case BuildingSID.DefensiveWall:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_13"; break;
            case BuildingSID.BlackMarket:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_14"; break;
            case BuildingSID.Treasury:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_15"; break;
            case BuildingSID.WeaponFactory:
                _BuildingLangKey = "BuildingLinkRole_BuildingFunctionDesc_16"; break;
            case BuildingSID.Altar:
            case BuildingSID.MarketPlace:
            case BuildingSID.Smithy:
            case BuildingSID.WineShop:
            default:
                { break; }
        }
        return _BuildingLangKey;
    }

    /// <summary>
    /// Splits an experience amount greedily into role-exp items. Items are sorted by their exp
    /// value, largest first, and each takes as many copies as fit in what is left. Values 1000, 100
    /// and 10 with exp 2345 give 2, 3 and 4 items, and the leftover 5 is not covered. Each item's
    /// value is read from propValue[0][0].
    /// </summary>
    public static List<NeedItem> ExpToProp(int exp)
    {
        List<NeedItem> resultArr = new List<NeedItem>();
        long needExp = exp;
        List<ItemConfig> itemConfigs = GetItemConfigListByShowTypeAndChildType(ItemType.其他道具, ItemChildType.role_Exp);
        itemConfigs = itemConfigs.OrderByDescending((v) => { return Str2Int(v.propValue[0][0]); }).ToList();

        for (int i = 0; i < itemConfigs.Count; i++)
        {
            int needNum = 0;
            int temExp = Str2Int(itemConfigs[i].propValue[0][0]);

            needNum = (int)(needExp / temExp);
            if (needNum != 0)
            {
                NeedItem itemData = new NeedItem() { sid = itemConfigs[i].id, NeedCount = needNum };
                resultArr.Add(itemData);
                needExp -= temExp * needNum;
            }
        }
        return resultArr;
    }

    /// <summary>
    /// 通过显示类型和物品类型得到物品集合（有点小优化，遍历了一次）
    /// </summary>
    /// <param name="showType"></param>
    /// <param name="childType"></param>
    /// <returns></returns>
    public static List<ItemConfig> GetItemConfigListByShowTypeAndChildType(ItemType showType, ItemChildType childType)
    {
        // One pass over all item configs, keeping those whose showType and childType both equal
        // the given enum values, compared through GetHashCode.
        List<ItemConfig> resultArr = new List<ItemConfig>();
        ItemConfig[] itemConfigs = ConfigManager.Instance.GetConfigDic<ItemConfig>();

        for (int i = 0; i < itemConfigs.Length; i++)
        {
            if (itemConfigs[i].showType.Equals(showType.GetHashCode()))
            {
                if (itemConfigs[i].childType.Equals(childType.GetHashCode()))
                {
                    resultArr.Add(itemConfigs[i]);
                }
            }
        }
        return resultArr;
    }
    /// <summary>
    /// 延迟帧处理
    /// </summary>
    /// <param name="frame">帧数</param>
    /// <param name="callBack">到达帧数执行的操作</param>
    public static void DelayFrameExcute(int frame, CallBack callBack)
    {
        // Runs on the ResourcesManager's coroutine host, so the delay stops if that component is
        // disabled or destroyed. frame 0 invokes callBack immediately inside this call, because a
        // coroutine runs synchronously up to its first yield.
        YKApplication.Instance.GetManager<ResourcesManager>().StartCoroutine(delayFrame(frame, callBack));
    }
    /// <summary>
    /// 延迟帧执行
    /// </summary>
    /// <param name="frame">帧数</param>
    /// <param name="callBack">到达帧数执行的操作</param>
    private static IEnumerator delayFrame(int frame, CallBack callBack)
    {
        // Each yield null waits one frame, so frame 2 runs the callback two frames after the
        // start.
        while (frame-- > 0)
        {
            yield return null;             
        }
        if (callBack != null)
        {
            callBack();
        }
    }
    /// <summary>
    /// 延迟一段时间
    /// </summary>
    /// <param name="time"></param>
    /// <param name="callBack"></param>
    /// <returns></returns>
    private static IEnumerator delayTime(float time, CallBack callBack)
    {
        // Waits time seconds of scaled game time, then calls back.
        yield return new WaitForSeconds(time);            
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// 动画播放，播放完闲置一段时间再播放
    /// </summary>
    /// <param name="anim"></param>
    public static void AnimationPlay(Animation anim)
    {
        // Plays the "show" clip if present; otherwise the object stays on "idle_02". After the
        // show length, truncated to an int, a timer returns to "idle_02", and a second timer of 6
        // calls this method again. The cycle repeats until anim is destroyed: the null checks use
        // Unity's destroyed-object equality, which is what stops the loop.
        if (null == anim)
            return;

        anim.Play("idle_02");
        float length = 0;
        if (null != anim.GetClip("show"))
        {
            anim.Play("show");
            length = anim.GetClip("show").length;
        }
        TimerManager.AddTimer((int)length, () =>
        {
            if (null != anim)
            {
                anim.Play("idle_02");
                TimerManager.AddTimer(6, () =>
                {
                    AnimationPlay(anim);
                }, true);
            }
        }, true);
    }
    /// <summary>
    /// 将坐标转换为带下划线的坐标
    /// </summary>
    public static string ToCoordText(string coord)
    {
        // Produces the green link that FilterHrefText strips again; the same coordinate text
        // serves as both target and label.
        return string.Format("<a href={0}><color=green>{0}</color></a>", coord);
    }

    public static string ToCoordTextNoColor(string coord)
    {
        return string.Format("<a href={0}>{0}</a>", coord);
    }

    /// <summary>
    /// Range test on one code point. It covers several symbol and punctuation blocks, surrogate
    /// code units (0xD800 to 0xDFFF), the private-use area, variation selectors, and anything at or
    /// above 0x10000.
    /// </summary>
    public static bool isEmojiCharacter(int codePoint)
    {
        if ((codePoint >= 0x2600 && codePoint <= 0x27bf))
        {
            return true;
        }
        if (codePoint == 0x303d || codePoint == 0x2049 || codePoint == 0x203c)
        {
            return true;
        }
        if (codePoint >= 0x2000 && codePoint <= 0x200F)
        {
            return true;
        }
        if (codePoint >= 0x2028 && codePoint <= 0x202F)
        {
            return true;
        }
        if (codePoint == 0x205F)
        {
            return true;
        }
        if (codePoint >= 0x2065 && codePoint <= 0x206F)
        {
            return true;
        }
        if (codePoint >= 0x2100 && codePoint <= 0x214F)
        {
            return true;
        }
        if (codePoint >= 0x2300 && codePoint <= 0x23FF)
        {
            return true;
        }
        if (codePoint >= 0x2B00 && codePoint <= 0x2BFF)
        {
            return true;
        }
        if (codePoint >= 0x2900 && codePoint <= 0x297F)
        {
            return true;
        }
        if (codePoint >= 0x3200 && codePoint <= 0x32FF)
        {
            return true;
        }
        if (codePoint >= 0xD800 && codePoint <= 0xDFFF)
        {
            return true;
        }
        if (codePoint >= 0xE000 && codePoint <= 0xF8FF)
        {
            return true;
        }
        if (codePoint >= 0xFE00 && codePoint <= 0xFE0F)
        {
            return true;
        }
        if (codePoint >= 0x10000)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 屏蔽emoji.
    /// </summary>
    public static string ShieldEmoji(string text)
    {
        // Tests each UTF-16 code unit separately. A character outside the BMP is removed because
        // both of its surrogate halves fall in the surrogate range. Each removed unit is logged
        // with its index.
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char chr = text[i];
            if (isEmojiCharacter(chr))
            {
                Log.Warning("Has EmojiCode  " + i + "   " + chr);
                continue;
            }
            builder.Append(chr);
        }
        return builder.ToString();
    }
    /// <summary>
    /// 武将界面排序方法
    /// </summary>
    public static List<RoleData> HeroSortOrder(List<RoleData> list, RoleSortOrder order, bool showOther = false ,int _IsInGuideStarOrStageTroopPos = 0, bool bShowAll = true,List<RoleExcludeOrder> excludeOrder=null)
    {

        // Splits roles into buckets: in formation first, then, only with showOther, assigned in
        // the lord mansion, linked to a building, and the rest. Without showOther, everything not
        // in formation is normal. Each bucket is sorted by the chosen order, and modes 1 and 2
        // first put rise-star or rise-stage candidates ahead in the formation bucket. Buckets are
        // joined formation, lord, build, normal, or normal first in mode 3.
        List<RoleData> tempList_formation = new List<RoleData>();
        List<RoleData> tempList_lord = new List<RoleData>();
        List<RoleData> tempList_build = new List<RoleData>();
        List<RoleData> tempList_normal = new List<RoleData>();
        List<RoleData> resultList = null;
        for (int i = 0; i < list.Count; ++i)
        {
            if (showOther)
            {
                if (list[i].IsInFormation)
                {
                    tempList_formation.Add(list[i]);
                    continue;
                }
                if (list[i].IsAssignInLordMansion)
                {

                    tempList_lord.Add(list[i]);
                    continue;
                }
                if (list[i].LinkBuildingItemData != null)
                {
                    tempList_build.Add(list[i]);
                    continue;
                }
                tempList_normal.Add(list[i]);
            }
            else
            {
                if (list[i].IsInFormation)
                {
                    tempList_formation.Add(list[i]);
                    continue;
                }
                tempList_normal.Add(list[i]);
            }
        }
        // For an order other than these three, the buckets keep the input order.
        if (order == RoleSortOrder.Quality)
        {   
            if (_IsInGuideStarOrStageTroopPos == 1)
            {
                //起用备用武将的顺序
                tempList_formation = tempList_formation.OrderBy((v => { return v.CanRiseStarSortIndex; }))
                 .ThenBy((v => { return v.CurrentFormationIndex; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                .ThenByDescending((v => { return v.Star; }))
                .ThenBy((v => { return v.baseConfig.id; }))
                .ThenByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; })).ToList();
            }
            else if (_IsInGuideStarOrStageTroopPos == 2)
            {
                tempList_formation = tempList_formation.OrderBy((v => { return v.CanRiseStageSortIndex; }))
                 .ThenBy((v => { return v.CurrentFormationIndex; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                .ThenByDescending((v => { return v.Star; }))
                .ThenBy((v => { return v.baseConfig.id; }))
                .ThenByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; })).ToList();
            }else
            {
                tempList_formation = tempList_formation.OrderBy((v => { return v.CurrentFormationIndex; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                .ThenByDescending((v => { return v.Star; }))
                .ThenBy((v => { return v.baseConfig.id; }))
                .ThenByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; })).ToList();
            }

            // The lord and build buckets stay empty without showOther, so they are sorted only
            // when filled.
            if (showOther)
            {
                tempList_lord = tempList_lord.OrderByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
               .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenByDescending((v => { return v.Star; }))
               .ThenBy((v => { return v.baseConfig.id; }))
               .ThenByDescending((v => { return v.Lv; }))
               .ThenByDescending((v => { return v.Exp; })).ToList();

                tempList_build = tempList_build.OrderByDescending((v => { return (v.LinkBuildingItemData != null); }))
                 .ThenByDescending((v => { return v.baseConfig.quality; }))
                 .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                  .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                 .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                 .ThenByDescending((v => { return v.Star; }))
                 .ThenBy((v => { return v.baseConfig.id; }))
                 .ThenByDescending((v => { return v.Lv; }))
                 .ThenByDescending((v => { return v.Exp; })).ToList();

            }

            tempList_normal = tempList_normal.OrderByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
               .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenByDescending((v => { return v.Star; }))
               .ThenBy((v => { return v.baseConfig.id; }))
               .ThenByDescending((v => { return v.Lv; }))
               .ThenByDescending((v => { return v.Exp; })).ToList();
        }
        else if (order == RoleSortOrder.Level)
        {
            if (_IsInGuideStarOrStageTroopPos == 1)
            {
               
                //起用备用武将的顺序
                tempList_formation = tempList_formation.OrderBy((v => { return v.CanRiseStarSortIndex; }))               
                    .ThenBy((v => { return v.CurrentFormationIndex; }))
                    .ThenByDescending((v => { return v.Lv; }))
                    .ThenByDescending((v => { return v.Exp; }))
                    .ThenByDescending((v => { return v.baseConfig.quality; }))
                    .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                    .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                    .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                    .ThenByDescending((v => { return v.Star; }))
                    .ThenBy((v => { return v.baseConfig.id; })).ToList();
            }
            else if(_IsInGuideStarOrStageTroopPos == 2)
            {
                tempList_formation = tempList_formation.OrderBy((v => { return v.CanRiseStageSortIndex; }))
                   .ThenBy((v => { return v.CurrentFormationIndex; }))
                  .ThenByDescending((v => { return v.Lv; }))
                  .ThenByDescending((v => { return v.Exp; }))
                  .ThenByDescending((v => { return v.baseConfig.quality; }))
                  .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                  .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                  .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                  .ThenByDescending((v => { return v.Star; }))
                  .ThenBy((v => { return v.baseConfig.id; })).ToList();
            }
            else
            {
                tempList_formation = tempList_formation.OrderBy((v => { return v.CurrentFormationIndex; }))
                .ThenByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                .ThenByDescending((v => { return v.Star; }))
                .ThenBy((v => { return v.baseConfig.id; })).ToList();
            }

            if (showOther)
            {
                tempList_lord = tempList_lord.OrderByDescending((v => { return v.IsAssignInLordMansion; }))
               .ThenByDescending((v => { return v.Lv; }))
               .ThenByDescending((v => { return v.Exp; }))
               .ThenByDescending((v => { return v.baseConfig.quality; }))
               .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
               .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenByDescending((v => { return v.Star; }))
               .ThenBy((v => { return v.baseConfig.id; })).ToList();

                tempList_build = tempList_build.OrderByDescending((v => { return (v.LinkBuildingItemData != null); }))
                 .ThenByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                 .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                .ThenByDescending((v => { return v.Star; }))
                .ThenBy((v => { return v.baseConfig.id; })).ToList();
            }

            tempList_normal = tempList_normal.OrderByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
               .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenByDescending((v => { return v.Star; }))
               .ThenBy((v => { return v.baseConfig.id; })).ToList();
        }
        else if (order == RoleSortOrder.SoldierType)
        {
            if (_IsInGuideStarOrStageTroopPos == 1)
            {
                //起用备用武将的顺序
                tempList_formation = tempList_formation.OrderBy((v => { return v.CanRiseStarSortIndex; }))
                 .ThenBy((v => { return v.CurrentFormationIndex; }))
                .ThenBy((v => { return v.baseConfig.commanderType; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                .ThenByDescending((v => { return v.Star; }))
                .ThenBy((v => { return v.baseConfig.id; }))
                .ThenByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; })).ToList();
            }
            else if (_IsInGuideStarOrStageTroopPos == 2)
            {
                tempList_formation = tempList_formation.OrderBy((v => { return v.CanRiseStageSortIndex; }))
                 .ThenBy((v => { return v.CurrentFormationIndex; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                .ThenByDescending((v => { return v.Star; }))
                .ThenBy((v => { return v.baseConfig.id; }))
                .ThenByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; })).ToList();
            }
            else
            {
                tempList_formation = tempList_formation.OrderBy((v => { return v.CurrentFormationIndex; }))
                .ThenBy((v => { return v.baseConfig.commanderType; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                .ThenByDescending((v => { return v.Star; }))
                .ThenBy((v => { return v.baseConfig.id; }))
                .ThenByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; })).ToList();
            }

            if (showOther)
            {
                tempList_lord = tempList_lord.OrderByDescending((v => { return v.IsAssignInLordMansion; }))
                .ThenBy((v => { return v.baseConfig.commanderType; }))
                 .ThenByDescending((v => { return v.baseConfig.quality; }))
                 .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                 .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                 .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                 .ThenByDescending((v => { return v.Star; }))
                 .ThenBy((v => { return v.baseConfig.id; }))
                 .ThenByDescending((v => { return v.Lv; }))
                 .ThenByDescending((v => { return v.Exp; })).ToList();

                tempList_build = tempList_build.OrderByDescending((v => { return (v.LinkBuildingItemData != null); }))
                 .ThenBy((v => { return v.baseConfig.commanderType; }))
                 .ThenByDescending((v => { return v.baseConfig.quality; }))
                 .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                 .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                 .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                 .ThenByDescending((v => { return v.Star; }))
                 .ThenBy((v => { return v.baseConfig.id; }))
                 .ThenByDescending((v => { return v.Lv; }))
                 .ThenByDescending((v => { return v.Exp; })).ToList();

            }

            tempList_normal = tempList_normal.OrderBy((v => { return v.baseConfig.commanderType; }))
                 .ThenByDescending((v => { return v.baseConfig.quality; }))
                 .ThenByDescending((v => { return v.IsAssignInLordMansion; }))
                 .ThenByDescending((v => { return (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null); }))
                 .ThenByDescending((v => { return v.baseConfig.aptitude; }))
                 .ThenByDescending((v => { return v.Star; }))
                 .ThenBy((v => { return v.baseConfig.id; }))
                 .ThenByDescending((v => { return v.Lv; }))
                 .ThenByDescending((v => { return v.Exp; })).ToList();
        }
        resultList = new List<RoleData>();
        // Mode 3 puts unassigned roles first, ahead of the formation, lord and building roles.
        if(_IsInGuideStarOrStageTroopPos ==3)
        {
            for (int i = 0; i < tempList_normal.Count; i++)
            {
                resultList.Add(tempList_normal[i]);
            }
            for (int i = 0; i < tempList_formation.Count; i++)
            {
                resultList.Add(tempList_formation[i]);
            }
            for (int i = 0; i < tempList_lord.Count; i++)
            {
                resultList.Add(tempList_lord[i]);
            }
            for (int i = 0; i < tempList_build.Count; i++)
            {
                resultList.Add(tempList_build[i]);
            }
        }
        else
        {
            for (int i = 0; i < tempList_formation.Count; i++)
            {
                resultList.Add(tempList_formation[i]);
            }
            for (int i = 0; i < tempList_lord.Count; i++)
            {
                resultList.Add(tempList_lord[i]);
            }
            for (int i = 0; i < tempList_build.Count; i++)
            {
                resultList.Add(tempList_build[i]);
            }
            for (int i = 0; i < tempList_normal.Count; i++)
            {
                resultList.Add(tempList_normal[i]);
            }
        }
        // Applies only in mode 0 with bShowAll false and a non-null excludeOrder. Roles matching a
        // listed category are kept, not dropped. Each role is tested for in-formation, then
        // assigned, then dispatched, and is added at most once.
        if(_IsInGuideStarOrStageTroopPos ==0 && bShowAll == false && excludeOrder != null)
        {
            List<RoleData> resultList2 = new List<RoleData>();
            for (int i = 0; i < resultList.Count; i++)
            {
                if(resultList[i].IsAssignInLordMansion)
                {
                    YoukiaCore.Log.Info(resultList[i].name);
                }
                if(excludeOrder.Contains(RoleExcludeOrder.InFormation) &&resultList[i].IsInFormation)
                {
                    resultList2.Add(resultList[i]);
                }
                else if(excludeOrder.Contains(RoleExcludeOrder.Assgined) && resultList[i].IsAssignInLordMansion)
                {
                    resultList2.Add(resultList[i]);
                }
                else if (excludeOrder.Contains(RoleExcludeOrder.Dispatch) && resultList[i].LinkBuildingItemData != null)
                {
                    resultList2.Add(resultList[i]);
                }
            }
            return resultList2;
        }
        
        return resultList;
    }

    /// <summary>
    /// Sorts the whole list in one pass instead of by bucket, so formation membership and
    /// assignment only break ties after the primary key. With bShowAll false, excludeOrder must be
    /// non-null, and only roles matching one of its categories are kept. An unhandled order leaves
    /// the list as given.
    /// </summary>
    public static List<RoleData> HeroRecircleSortOrder(List<RoleData> list, RoleSortOrder order, bool bShowAll, List<RoleExcludeOrder> excludeOrder)
    {
        if (order == RoleSortOrder.Quality)
        {
            list = list.OrderByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.CurrentFormationIndex != 0; }))
            .ThenByDescending((v => { return ((v.CurrentFormationIndex == 0) && v.IsAssignInLordMansion); }))
               .ThenByDescending((v => { return ((v.CurrentFormationIndex == 0) && (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null)); }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenByDescending((v => { return v.Star; }))
               .ThenBy((v => { return v.baseConfig.id; }))
               .ThenByDescending((v => { return v.Lv; }))
               .ThenByDescending((v => { return v.Exp; })).ToList();
        }
        else if (order == RoleSortOrder.Level)
        {
            list = list.OrderByDescending((v => { return v.Lv; }))
                .ThenByDescending((v => { return v.Exp; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                            .ThenByDescending((v => { return v.CurrentFormationIndex != 0; }))
                            .ThenByDescending((v => { return ((v.CurrentFormationIndex == 0) && v.IsAssignInLordMansion); }))
                               .ThenByDescending((v => { return ((v.CurrentFormationIndex == 0) && (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null)); }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenByDescending((v => { return v.Star; }))
               .ThenBy((v => { return v.baseConfig.id; })).ToList();
        }
        else if (order == RoleSortOrder.SoldierType)
        {
            list = list.OrderBy((v => { return v.baseConfig.commanderType; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => { return v.CurrentFormationIndex != 0; }))
            .ThenByDescending((v => { return ((v.CurrentFormationIndex == 0) && v.IsAssignInLordMansion); }))
               .ThenByDescending((v => { return ((v.CurrentFormationIndex == 0) && (!v.IsAssignInLordMansion && v.LinkBuildingItemData != null)); }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenByDescending((v => { return v.Star; }))
               .ThenBy((v => { return v.baseConfig.id; }))
               .ThenByDescending((v => { return v.Lv; }))
               .ThenByDescending((v => { return v.Exp; })).ToList();
        }
        if (!bShowAll)
        {
            List<RoleData> resultList2 = new List<RoleData>();
            for (int i = 0; i < list.Count; i++)
            {
                if (excludeOrder.Contains(RoleExcludeOrder.InFormation) && list[i].IsInFormation)
                {
                    resultList2.Add(list[i]);
                }
                else if (excludeOrder.Contains(RoleExcludeOrder.Assgined) && list[i].IsAssignInLordMansion)
                {
                    resultList2.Add(list[i]);
                }
                else if (excludeOrder.Contains(RoleExcludeOrder.Dispatch) && list[i].LinkBuildingItemData != null)
                {
                    resultList2.Add(list[i]);
                }
            }
            return resultList2;
        }
        return list;
    }
   

    /// <summary>
    /// Pieces that can already be combined sort first: those whose bag count reaches the first cost
    /// row of their CompoundConfig. Quality or soldier type follows. Each comparison key repeats
    /// the bag and config lookups, and a missing CompoundConfig throws. The filter keeps pieces
    /// whose role sid is in formation, assigned or linked to a building, per excludeOrder.
    /// </summary>
    public static List<HeroPieceData> HeroPieceSortOrder(List<HeroPieceData> list, RoleSortOrder order,bool bShowAll,List<RoleExcludeOrder> excludeOrder)
    {
        if (order == RoleSortOrder.Quality)
        {
            list = list.OrderByDescending((Func<HeroPieceData, bool>)(v =>
            {
                CompoundConfig config = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(v.baseConfig.id);
                int haveNum = BagManager.Inst.GetItemDataCountBySid(v.baseData.id);
                int needNum = (int)config.CostPropArray[0][1];
                return haveNum >= needNum;
            }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v => 
                {
                    int number = BagManager.Inst.GetItemDataCountBySid(v.baseData.id);
                    return number;
                }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenBy((v => { return v.baseConfig.id; }))
               .ThenBy((v => { return v.baseConfig.commanderType; })).ToList();
        }
        else if (order == RoleSortOrder.SoldierType)
        {
            list = list.OrderByDescending((Func<HeroPieceData, bool>)(v =>
            {
                CompoundConfig config = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(v.baseConfig.id);
                int haveNum = BagManager.Inst.GetItemDataCountBySid(v.baseData.id);
                int needNum = (int)config.CostPropArray[0][1];
                return haveNum >= needNum;
            }))
                .ThenBy((v => { return v.baseConfig.commanderType; }))
                .ThenByDescending((v => { return v.baseConfig.quality; }))
                .ThenByDescending((v =>
                {
                    int number = BagManager.Inst.GetItemDataCountBySid(v.baseData.id);
                    return number;
                }))
               .ThenByDescending((v => { return v.baseConfig.aptitude; }))
               .ThenBy((v => { return v.baseConfig.id; })).ToList();
        }
        if (!bShowAll)
        {
            List<HeroPieceData> resultList2 = new List<HeroPieceData>();
            for (int i = 0; i < list.Count; i++)
            {
                long checkSID = list[i].baseConfig.id;
                if (excludeOrder.Contains(RoleExcludeOrder.InFormation) && FormationManager.Instance.HasSameSIDHeroInFormation(checkSID))
                {
                    resultList2.Add(list[i]);
                }
                else if (excludeOrder.Contains(RoleExcludeOrder.Assgined) && LordMansionModel.Instance.CheckHeroIsAssigned(checkSID))
                {

                    resultList2.Add(list[i]);
                }
                else if (excludeOrder.Contains(RoleExcludeOrder.Dispatch) && BuildingManager.Inst.IsHasSameSIDRoleInlink(checkSID))
                {
                    resultList2.Add(list[i]);
                }
            }
            return resultList2;
        }
        return list;
    }

    public static List<EquipData> TreasureSortOrder(List<EquipData> list)
    {
        // New items first, then quality, intensify level and sid, each in descending order.
        list = list.OrderByDescending((v => { return v.IsNew; }))
             .ThenByDescending((v => { return v.quality; }))
              .ThenByDescending((v => { return v.intersify; }))
              .ThenByDescending((v => { return v.sid; }))
            .ToList();
        return list;
    }
    /// <summary>
    /// 连营技强度
    /// </summary>
    /// <param name="_PoliticalPower"></param>
    /// <returns></returns>
    public static double LinkRoleSpeedPercent(double _PoliticalPower)
    {
        // Saturating curve 7500·p/(p + 300), rounded up and scaled by 0.0001: p = 300 gives 3750,
        // so 0.375; p = 0 gives 0, and large p approaches 0.75.
        return 0.0001 * Mathf.CeilToInt((float)(7500 * _PoliticalPower / (_PoliticalPower + 300)));
    }

    /// <summary>
    /// 连营技强度可视化字段
    /// </summary>
    public static string LinkRoleSpeedPercentDesc(double _PoliticalPower)
    {
        // Shows the ratio as a percent with one decimal, so 0.375 becomes "37.5", passed as the
        // Lang format argument.
        double _ResultNum = LinkRoleSpeedPercent(_PoliticalPower);
        return Lang.get("BuildingLinkRole_Percent", new object[] { (_ResultNum * 100).ToString("f1") });
    }

    /// <summary>
    /// 对战力从小到大进行排序
    /// </summary>
    /// <param name="array"></param>
    public static void BubbleSort(ref int[] array)
    {
        // Sorts in place, ascending. For each i, every later element smaller than array[i] is
        // swapped into position i, so after pass i the smallest remaining value sits there.
        for (int i = 0; i < array.Length; i++)
        {
            for (int j = array.Length - 1; j > i; j--)
            {
                if (array[i] > array[j])
                {
                    int temp = 0;
                    temp = array[i];
                    array[i] = array[j];
                    array[j] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Checks in order: the player, then a member of the player's sociaty, then the same country,
    /// else red. MySociatyData must be non-null for the second check.
    /// </summary>
    public static Color32 GetPlayerNameColorInMap(string uid, PlayerCountry Country)
    {
        if (uid == PlayerModel.Inst.Uid)
            return new Color32(179, 247, 112, 255);
        if (SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid) != null)
            return new Color32(112, 247, 141, 255);
        if (Country == PlayerModel.Inst.Country)
            return new Color32(129, 203, 255, 255);
        return new Color32(250, 78, 78, 255);
    }

    /// <summary>
    /// Builds the format arguments in pairs for each value, current level then next level, each in
    /// a colour tag. desc uses {0} and {1} for the first value's current and next, {2} and {3} for
    /// the second, and so on. At the last level the next value becomes Common_ReachMaxLevel. An
    /// empty table returns desc unchanged. [["10"],["20"]] at level 0 gives {0}=10 and {1}=20.
    /// </summary>
    public static string ParseDesByLevel(string desc, string[][] lvDescValue, int lv)
    {

        string ret = string.Empty;
        int lvDescValuelength = lvDescValue.Length;
        List<string> valueList = new List<string>();
        if (lvDescValue.Length == 0)
        {

            ret = desc;
        }
        else
        {

            if (lv == 0 && lvDescValuelength > 1)
            {

                for (int i = 0; i < lvDescValue[lv].Length; i++)
                {
                    valueList.Add(string.Format("<color=#7fb05e>{0}</color>", lvDescValue[lv][i]));
                    valueList.Add(string.Format("<color=#7fb05e>{0}</color>", lvDescValue[lv + 1][i]));
                }
            }
            else if (lvDescValuelength == lv + 1)
            {

                for (int i = 0; i < lvDescValue[lv].Length; i++)
                {
                    valueList.Add(string.Format("<color=#7fb05e>{0}</color>", lvDescValue[lv][i]));
                    valueList.Add(string.Format("<color=#7fb05e>{0}</color>", Lang.get("Common_ReachMaxLevel")));
                }
            }
            else
            {

                for (int i = 0; i < lvDescValue[lv].Length; i++)
                {
                    valueList.Add(string.Format("<color=#7fb05e>{0}</color>", lvDescValue[lv][i]));
                    valueList.Add(string.Format("<color=#7fb05e>{0}</color>", lvDescValue[lv + 1][i]));
                }
            }

            //加入相应的描述
            ret = string.Format(desc, valueList.ToArray());
        }
        return ret;
    }

    /// <summary>
    /// The escaped double-backslash n form is replaced before the single form, which would
    /// otherwise consume part of it. "[-]" becomes "&lt;/color&gt;" before '[' and ']' turn into
    /// "&lt;color=#" and "&gt;". So "[ff0000]Hi[-]" becomes
    /// "&lt;color=#ff0000&gt;Hi&lt;/color&gt;".
    /// </summary>
    public static string ParseGMSentence(string content)
    {
        return content.Replace("\\\\n", "\n")
            .Replace("[-]", "</color>")
            .Replace("[", "<color=#")
            .Replace("]", ">")
            .Replace("\\n", "\n")
            .Replace("\\r", "\r");
    }

    public static string GetDescWithParameterArray(string desc, int index, string[][] ParameterArray)
    {
        // Uses row index of the parameter table as the string.Format arguments; the number of
        // placeholders in desc must fit that row's length.
        return string.Format(desc, ParameterArray[index]);
    }
    /// <summary>
    /// 创建渲染纹理
    /// </summary>

    /// <param name="rect"></param>

    public static void CreateCacheScreenShot(Rect rect)

    {
        // Creates RT once, sized from getRect; later calls keep the first texture even if the
        // screen size has changed.
        if (null == RT)
        {

            Rect screenRect = getRect();

            RT = new RenderTexture((int)screenRect.width, (int)screenRect.height, 0);

        }
    }

    private static Rect getRect()
    {

        // Starts from the full screen and clamps only for exact 16:9, 4:3 and 1.6 aspect ratios,
        // to at most 1280×720, 960×640 and 1280×800. Any other ratio keeps the full screen size.
        // The float ratio is compared with ==, so the clamp applies only when the division gives
        // exactly the same float.
        Rect imageAipceRect = new Rect(0, 0, Screen.width, Screen.height);

        float wh = imageAipceRect.width / imageAipceRect.height;


        float wScale = 16.0f / 9.0f;

        float wScale2 = 4.0f / 3.0f;

        float wScale3 = 1.6f;



        if (wh == wScale)
        {
            imageAipceRect.width = Mathf.Clamp(imageAipceRect.width, 0, 1280);
            imageAipceRect.height = Mathf.Clamp(imageAipceRect.height, 0, 720);
        }


        if (wh == wScale2)
        {
            imageAipceRect.width = Mathf.Clamp(imageAipceRect.width, 0, 960);
            imageAipceRect.height = Mathf.Clamp(imageAipceRect.height, 0, 640);
        }

        if (wh == wScale3)
        {
            imageAipceRect.width = Mathf.Clamp(imageAipceRect.width, 0, 1280);
            imageAipceRect.height = Mathf.Clamp(imageAipceRect.height, 0, 800);
        }

        return imageAipceRect;

    }
    /// <summary>
    /// 半张截图，截背景大图使用
    /// </summary>
    /// <param name="camera"></param>
    /// <param name="rect"></param>
    /// <param name="_OutTexture"></param>
    /// <returns></returns>
    public static string CaptrueCamera(Camera camera, Rect rect, out Texture2D _OutTexture)
    {

        // Renders camera once into a temporary render texture and makes it active so ReadPixels
        // copies from it. The camera target and active texture are then restored and the temporary
        // is released. The pixels are encoded as PNG and written to persistentDataPath, named from
        // the current time with '/', ' ' and ':' replaced by '-'. The caller owns the new texture
        // returned through the out parameter.
        RenderTexture rt = RenderTexture.GetTemporary((int)rect.width, (int)rect.height, 99);

        camera.targetTexture = rt;

        camera.Render();

        RenderTexture.active = rt;

        Texture2D screenshotPreview = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);

        screenshotPreview.ReadPixels(rect, 0, 0);

        screenshotPreview.Apply();

        camera.targetTexture = null;

        RenderTexture.active = null;

        RenderTexture.ReleaseTemporary(rt);



        string fileType = ".png";

        string fileName = System.DateTime.Now.ToString();

        fileName = fileName.Replace('/', '-').Replace(' ', '-').Replace(':', '-');



        byte[] bytes = screenshotPreview.EncodeToPNG();

        _OutTexture = screenshotPreview;

        string relaPath = null;

        relaPath = Application.persistentDataPath + "/" + fileName + fileType;

        System.IO.File.WriteAllBytes(relaPath, bytes);

        return relaPath;

    }



    /// <summary>
    /// Starts the coroutine on the ResourcesManager; callBack receives the shared screenShot
    /// texture.
    /// </summary>
    public static void CaptureScreenshot(Rect rect, CallBack<Texture2D> callBack)
    {

        YKApplication.Instance.GetManager<ResourcesManager>().StartCoroutine(captureScreenshot(rect, callBack));

    }

    private static IEnumerator captureScreenshot(Rect rect, CallBack<Texture2D> callBack)
    {

        // Waits for the end of the frame so ReadPixels reads the finished frame. screenShot is
        // created once at the first rect's size and then reused. Every callback gets the same
        // texture, so a later capture overwrites pixels an earlier caller still holds.
        yield return new WaitForEndOfFrame();

        if (null == screenShot)
        {

            screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);

        }


        screenShot.ReadPixels(rect, 0, 0);

        screenShot.Apply();

        callBack(screenShot);

    }


    public static Texture2D CaptureScreenshot(Rect rect)
    {

        // Synchronous capture from whatever render target is active at the moment of the call;
        // each call creates a new texture.
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);

        screenShot.ReadPixels(rect, 0, 0, true);

        screenShot.Apply();

        return screenShot;

    }

    public static void CaptureScreenshotCamera(CallBack<Texture> callBack)
    {
        // Blits the UI camera image into RT, which CreateCacheScreenShot must have created first.
        // callBack receives RT itself, so later captures overwrite what it holds.
        YoukiaUnity.Graphics.ScreenshotTool.GetAllImageUI(Main.Inst.GetManager<AorUIManager>().UICamera, (RenderTexture img) =>
        {
            UnityEngine.Graphics.Blit(img, RT);
            if (callBack != null)
                callBack(RT);
        });
    }

    private static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {

        // Bilinear resample: each target pixel samples the source at its normalised position.
        // source must be readable, and the SetPixel loop visits every target pixel one at a time.
        Texture2D texture = new Texture2D(targetWidth, targetHeight, source.format, false);

        float incX = (1.0f / (float)targetWidth);

        float incY = (1.0f / (float)targetHeight);

        for (int i = 0; i < texture.height; ++i)
        {

            for (int j = 0; j < texture.width; ++j)
            {

                Color newColor = source.GetPixelBilinear((float)j / (float)texture.width, (float)i / (float)texture.height);

                texture.SetPixel(j, i, newColor);

            }

        }



        texture.Apply();

        return texture;

    }

    /// <summary>
    /// 加载通用背景
    /// </summary>

    /// <param name="img"></param>

    public static void LoadCommonBG(AorRawImage img, Action<AorRawImage> callBack = null)
    {

        if (null == img)
            return;

    }

    /// <summary>
    /// 将character ID 转换为monsterSID
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public static long GetMonsterSidForUid(long uid)
    {
        // Integer arithmetic on a non-negative uid extracts bits 16 to 31, then adds
        // MONSTER_SID_DESC. uid / 65536 drops the low 16 bits, and subtracting (uid / 2^32) ×
        // 65536 removes everything above bit 31. uid 0x300020001 gives 196610 - 196608 = 2, so
        // 550002.
        return (uid) / (65536) - (uid) / (4294967296) * 65536 + MONSTER_SID_DESC;
    }

    private static CanvasGroup getCanvasGroup(Transform target)
    {

        // Walks up the parent chain and returns the nearest CanvasGroup, or null when none exists
        // up to the root.
        if (null == target)
            return null;

        CanvasGroup result = target.GetComponent<CanvasGroup>();

        if (null == result)
            result = getCanvasGroup(target.parent);


        return result;
    }

    /// <summary>
    /// 添加画布组件
    /// </summary>
    /// <param name="root"></param>
    public static void AddCanvasGroup(Transform root)
    {

        // Gives every graphic under root that lacks one its own CanvasGroup with
        // ignoreParentGroups set, so parent group settings no longer reach it. Graphics whose
        // object has a mask, button, event listener, sprite text, input field, toggle or slider
        // keep raycast blocking. All others get blocksRaycasts false and let clicks pass through.
        MaskableGraphic[] imageAipces = root.GetComponentsInChildren<MaskableGraphic>();

        int len = imageAipces.Length;

        for (int i = 0; i < len; ++i)
        {
            MaskableGraphic image = imageAipces[i];

            CanvasGroup canvasGroup = image.transform.GetComponent<CanvasGroup>();


            if (null == canvasGroup)
            {
                UnityEngine.UI.Mask mask = image.transform.GetComponent<UnityEngine.UI.Mask>();

                Button button = image.transform.GetComponent<Button>();

                AorButton aorButton = image.transform.GetComponent<AorButton>();

                AorUIEventListener eventListener = image.transform.GetComponent<AorUIEventListener>();

                AorTextIncSprites incSprites = image.transform.GetComponent<AorTextIncSprites>();

                InputField inputField = image.transform.GetComponent<InputField>();

                AorInputField aorInputField = image.transform.GetComponent<AorInputField>();


                Toggle checkBox = image.transform.GetComponent<Toggle>();

                Slider slider = image.transform.GetComponent<Slider>();


                if (null == mask
                    && null == button && null == aorButton
                    && null == eventListener && null == incSprites
                    && null == inputField && null == aorInputField
                    && null == checkBox && null == slider)
                {
                    CanvasGroup NewCanvasGroup = image.gameObject.AddComponent<CanvasGroup>();

                    NewCanvasGroup.interactable = true;

                    NewCanvasGroup.blocksRaycasts = false;

                    NewCanvasGroup.ignoreParentGroups = true;
                }
                else
                {
                    CanvasGroup NewCanvasGroup = image.gameObject.AddComponent<CanvasGroup>();

                    NewCanvasGroup.interactable = true;

                    NewCanvasGroup.blocksRaycasts = true;

                    NewCanvasGroup.ignoreParentGroups = true;
                }
            }
        }

    }

    /// <summary>
    /// 设置当前士兵数
    /// </summary>
    /// <param name="list"></param>
    /// <param name="target"></param>
    public static void SetRoleCurrentSoldierCount(List<RoleData> list, Dictionary<long, RoleSoldierInfo> target)
    {

        // Copies the dictionary's values once. For each role, every entry with the same sid
        // assigns its count, so the last match wins; roles with no match keep their previous
        // value.
        int len = target.Values.Count;

        RoleSoldierInfo[] extemp = new RoleSoldierInfo[len];

        target.Values.CopyTo(extemp, 0);

        for (int i = 0; i < list.Count; ++i)
        {

            for (int k = 0; k < len; ++k)
            {
                if (list[i].sid == extemp[k].sid)
                {
                    list[i].CurrentSoldierCount = extemp[k].count;
                }
            }
        }
    }

    /// <summary>
    /// 设置父节点
    /// </summary>
    /// <param name="target"></param>
    /// <param name="parent"></param>
    public static void SetTargetParent(Transform target, Transform parent)
    {

        if (null == target)
            return;

        target.SetParent(parent);
    }

    /// <summary>
    /// 设置坐标
    /// </summary>
    /// <param name="target"></param>
    /// <param name="position"></param>
    public static void SetTargetPosition(Transform target, Vector3 position)
    {

        if (null == target)
            return;

        target.localPosition = position;
    }

    /// <summary>
    /// 设置角度
    /// </summary>
    /// <param name="target"></param>
    /// <param name="euler"></param>
    public static void SetTargetRotation(Transform target, Vector3 euler)
    {

        if (null == target)
            return;

        target.localRotation = Quaternion.Euler(euler);
    }

    /// <summary>
    /// 设置范围
    /// </summary>
    /// <param name="target"></param>
    /// <param name="scale"></param>
    public static void SetTargetScale(Transform target, Vector3 scale)
    {
        if (null == target)
            return;

        target.localScale = scale;
    }

    /// <summary>
    /// 设置图层
    /// </summary>
    /// <param name="target"></param>
    /// <param name="layerName"></param>
    public static void SetLayer(Transform target, string layerName)
    {
        // Applies to each direct child through its SetLayer call, not to target itself. Layer
        // names unknown to the project give -1 from NameToLayer.
        if (null != target)
        {
            int childCount = target.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                Transform childTF = target.GetChild(i);
                childTF.SetLayer(LayerMask.NameToLayer(layerName));
            }
        }
    }


    /// <summary>
    /// Computes adler32 checksum checksum and returns it as an unsigned int.
    /// </summary>
    public static uint Adler32(byte[] bytes)
    {
        // Whole-array form: start 0 and len 0, which the main overload reads as "to the end".
        return Adler32(bytes, 0, 0);
    }

    /// <summary>
    /// Computes adler32 checksum checksum and returns it as an unsigned int.
    /// </summary>
    public static uint Adler32(byte[] bytes, uint start, uint len)
    {
        // Standard Adler-32 over bytes[start, start + len), modulo 65521. A start past the end is
        // clamped to the length, len 0 means "to the end", and an over-long len is cut at the end.
        // Bytes {1, 2} give s1 = 4 and s2 = 6, so (6 << 16) | 4 = 393220.
        if (start >= bytes.Length)
            start = (uint)bytes.Length;

        if (len == 0)
            len = (uint)bytes.Length - start;

        if (len + start > bytes.Length)
            len = (uint)bytes.Length - start;

        uint index = start;
        uint s1 = 1;
        uint s2 = 0;

        for (; index < start + len; index++)
        {
            s1 = (s1 + bytes[index]) % 65521;
            s2 = (s1 + s2) % 65521;
        }

        return (s2 << 16) | s1;
    }

    /// <summary>
    /// 获取指定文本字符的字符串（处理标签嵌套）
    /// </summary>
    /// <param name="text">源字符串</param>
    /// <param name="limitLength">限制长度</param>
    /// <returns></returns>
    public static string GetInvalidTitleWithoutEnter(string text, int limitLength = 20)
    {
        // Copies text up to limitLength visible characters while keeping rich-text tags whole.
        // tagSignNum counts '<' and bigTagSignNum counts '>'; while they differ the scan is inside
        // a tag, and characters are copied without counting. Newlines are dropped. "..." truncates
        // only at the limit, outside a tag, after an even number of tags has closed, so an open
        // tag first gets its closing tag. "<b>abcdef</b>" with limit 3 gives "<b>abc</b>...".
        int tagSignNum = 0;
        int bigTagSignNum = 0;
        int returnTextNum = 0;
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '<')
                tagSignNum++;

            if(text[i] != '\n')
            {
                if (tagSignNum.Equals(bigTagSignNum))
                {
                    if (returnTextNum < limitLength)
                    {
                        builder.Append(text[i]);
                        returnTextNum++;
                    }
                }
                else
                {
                    builder.Append(text[i]);
                }
            }

            if(text[i] == '>')
                bigTagSignNum++;

            //截取content
            if (tagSignNum.Equals(bigTagSignNum) && bigTagSignNum % 2 == 0 && returnTextNum >= limitLength)
                return builder.ToString() + "...";
        }
        return builder.ToString();
    }
}
