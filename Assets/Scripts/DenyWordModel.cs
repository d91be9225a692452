/*
 * Holds a comma-separated list of forbidden words and checks or masks them in user text, with
 * helpers for whitespace, all-CJK and punctuation tests. Init must run before any deny-word
 * method, since the list stays null until then. Matching ignores case because both the list
 * entries and the tested text are lowercased. The masking path strips punctuation, symbols and
 * spaces, then masks the bare text. It then puts each stripped character back at its old index and
 * masks once more. It returns the lowercased result together with the first matched list entry.
 */
using UnityEngine;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class DenyWordModel
{
    /// <summary>
    /// Lazily created shared instance; the public constructor still allows separate instances.
    /// </summary>
    private static DenyWordModel m_Instance;
    public static DenyWordModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new DenyWordModel();
            }
            return m_Instance;
        }
    }

    //禁词
    string[] m_DenyWordList;
    //汉字界限
    Regex m_nRegexChinese = new Regex(@"[\u4e00-\u9fa5]");
    public DenyWordModel()
    {
    }

    public void Init(string text)
    {
        // Each comma-separated entry has its double quotes removed and is lowercased, so
        // "Foo","bar" becomes foo and bar; no trimming is done, so spaces next to commas stay part
        // of the word.
        string[] wordArray = text.Split(',');
        m_DenyWordList = new string[wordArray.Length];
        for (int i = 0; i < wordArray.Length; i++)
        {
            string word = wordArray[i];
            word = word.Replace("\"", "");
            word = word.ToLower();
            m_DenyWordList[i] = word;
        }
    }

    /// <summary>
    /// 判断字符串中是否存在空格
    /// </summary>
    /// <param name="content"></param>
    /// <returns>存在空格返回true, 不存在返回false</returns>
    public bool IsExistSpace(string content)
    {
        // Only three characters count: the ASCII space, the ideographic space U+3000 and the
        // newline; tabs and carriage returns do not.
        if (content.Contains(" ") || content.Contains("\u3000") || content.Contains("\n"))
        {
            return true;
        }

        return false;
    }

    public string ReplaceSpace(string content)
    {
        content = content.Replace(" ", "");
        content = content.Replace("\n", "");
        content = content.Replace("\u3000", "");

        return content;
    }

    /// <summary>
    /// 检测是否全为汉字
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public bool CheckIsAllChienseName(string text)
    {
        // Counts matches in the U+4E00–U+9FA5 ideograph range and compares the count with the
        // length, so a single letter, digit or other character outside the range makes the result
        // false.
        int chineseCharCount = Regex.Matches(text, @"[\u4e00-\u9fa5]").Count;
        if (chineseCharCount == text.Length)
            return true;
        else
            return false;
    }

    // 判断是否含有特殊符号
    public bool HasSpecialCharcter(string text)
    {
        // \p{P} matches Unicode punctuation and \p{S} matches symbols (math, currency, modifier,
        // other); the text contains one exactly when stripping both changes it.
        Regex stripReg = new Regex(@"\p{P}");
        Regex stripReg2 = new Regex(@"\p{S}");
        string pureText = stripReg.Replace(text, "");
        pureText = stripReg2.Replace(pureText, "");

        return (pureText != text);
    }

    /// <summary>
    /// 替换特殊字符与标点符号
    /// </summary>
    /// <param name="text">文本</param>
    /// <returns></returns>
    public string ReplaceSpecialCharcter(string text)
    {
        Regex stripReg = new Regex(@"\p{P}");
        Regex stripReg2 = new Regex(@"\p{S}");
        // Letters, digits and spaces survive, and only punctuation and symbol characters go, so
        // "a,b$" becomes "ab".
        string pureText = stripReg.Replace(text, "");
        pureText = stripReg2.Replace(pureText, "");

        return pureText;
    }

    /// <summary>
    /// 判断是否含有禁词
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    bool HasDenyWord(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        text = text.ToLower();
        // A plain substring test per entry in list order, returning at the first hit.
        for (int i = 0; i < m_DenyWordList.Length; i++)
        {
            if (text.Contains(m_DenyWordList[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// 判断是否含有禁词(忽略特殊符号)
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public bool HasDenyWordIgnoreSpecialCharacter(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        text = text.ToLower();
        for (int i = 0; i < m_DenyWordList.Length; i++)
        {
            if (text.Contains(m_DenyWordList[i]))
                return true;
        }

        // The first pass catches words written as they are; this second pass, over text without
        // punctuation, symbols and spaces, catches split forms such as "b-a d" for the entry
        // "bad".
        Regex stripReg = new Regex(@"\p{P}");
        Regex stripReg2 = new Regex(@"\p{S}");
        string pureText = stripReg.Replace(text, "");
        pureText = stripReg2.Replace(pureText, "");
        pureText = pureText.Replace(" ", "");
        for (int i = 0; i < m_DenyWordList.Length; i++)
        {
            if (pureText.Contains(m_DenyWordList[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// 替换关键词(忽略特殊符号)
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public string ReplaceWordIgnoreSpecialCharacter(string text)
    {
        return ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(text).Key;
    }

    /// <summary>
    /// 替换禁词并返回被屏蔽的词(忽略特殊符号)
    /// </summary>
    /// <param name="text"></param>
    /// <returns>处理后的文本</returns>
    public KeyValuePair<string, string> ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new KeyValuePair<string, string>(text, "");
        }
        text = text.ToLower();
        Regex stripReg = new Regex(@"\p{P}");
        Regex stripReg2 = new Regex(@"\p{S}");
        string pureText = stripReg.Replace(text, "");
        pureText = stripReg2.Replace(pureText, "");
        pureText = pureText.Replace(" ", "");
        // j walks the original text while i walks the stripped text, and each original character
        // that differs from the next stripped character is recorded with its original index. For
        // "a,b" the stripped text is "ab": 'a' matches at 0, (1, ',') is recorded, and 'b' matches
        // at 2.
        List<KeyValuePair<int, char>> needDelSpeicalCharactorList = new List<KeyValuePair<int, char>>();
        int j = 0; 
        for (int i = 0; i < pureText.Length; i++)
        {
            for (; j < text.Length; j++)
            {
                if (pureText[i] != text[j])
                {
                    needDelSpeicalCharactorList.Add(new KeyValuePair<int, char>(j, text[j]));
                }
                else
                {
                    // break skips the loop's own increment, so j is advanced here so that the next
                    // search starts after the matched character.
                    j++;
                    break;
                }
            }
        }
        // Characters after the last stripped match, such as the '!' in "ab!", are never reached by
        // the loop above, so they are recorded here.
        if (pureText.Length + needDelSpeicalCharactorList.Count < text.Length)
        {
            for (; j < text.Length; j++)
            {
                needDelSpeicalCharactorList.Add(new KeyValuePair<int, char>(j, text[j]));
            }
        }
        string maskWord = GetMaskWord(pureText);//先获取屏蔽词
        pureText = ReplaceWord(pureText);
        // Starring keeps the length, so inserting in ascending original index rebuilds the
        // original positions; with entry "ab" and text "a.b", the stripped "ab" becomes "**" and
        // inserting '.' at 1 gives "*.*".
        for (int i = 0; i < needDelSpeicalCharactorList.Count; i++)
        {
            pureText = pureText.Insert(needDelSpeicalCharactorList[i].Key, needDelSpeicalCharactorList[i].Value.ToString());
        }
        if (string.IsNullOrEmpty(maskWord))
        {
            maskWord = GetMaskWord(pureText);//因为之前去了特殊符号，所以找不到屏蔽词，需要补漏
        }
        pureText = ReplaceWord(pureText);//之前是去掉特殊字符的，重新加入之后还要屏蔽一下
        return new KeyValuePair<string, string>(pureText, maskWord);
    }

    /// <summary>
    /// 替换禁词
    /// </summary>
    /// <param name="text"></param>
    /// <returns>处理后的文本</returns>
    string ReplaceWord(string text)
    {
        if (string.IsNullOrEmpty(text)) {
            return text;
        }
        string textTemp = text.ToLower();
        //判断文本LowerCase中是否包含敏感词
        StringBuilder sb = new StringBuilder();
        // Each entry present is handled in list order. Its first position in the lowercased copy
        // selects the same-length slice of text, and every occurrence of that exact slice becomes
        // as many '*' as the entry has characters. Entry "ab" in "xABy" gives the slice "AB" and
        // the result "x**y". Stars written for earlier entries can keep later entries from
        // matching.
        for (int i = 0; i < m_DenyWordList.Length; i++)
        {
            if (textTemp.Contains(m_DenyWordList[i]))
            {
                sb.Remove(0, sb.Length);
                int index = textTemp.IndexOf(m_DenyWordList[i]);
                string oldText = text.Substring(index, m_DenyWordList[i].Length);
                for (int j = 0; j < m_DenyWordList[i].Length; j++)
                {
                    sb.Append('*');
                }
                text = text.Replace(oldText, sb.ToString());
            }
        }

        return text;
    }

    /// <summary>
    /// 获取文本中的屏蔽词
    /// </summary>
    /// <param name="text"></param>
    /// <returns>第一个被屏蔽的词</returns>
    string GetMaskWord(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }
        string textTemp = text.ToLower();
        // Returns the first matching entry in list order, not the one that appears earliest in the
        // text.
        for (int i = 0; i < m_DenyWordList.Length; i++)
        {
            if (textTemp.Contains(m_DenyWordList[i]))
            {
                return m_DenyWordList[i];
            }
        }

        return "";
    }
}
