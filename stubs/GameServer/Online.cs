// Stand-in for the game's server: pushes to the other accounts online; numbers the client sends.
using System;
using System.Collections.Generic;
using System.IO;

public partial class GameWorld
{
    static long Number(ErlKVMessage req, string key)
    {
        return Number(Text(req, key));
    }

    /// <summary>
    /// A number the client sent (e.g. one of a comma-separated list of uids)
    /// </summary>
    static long Number(string text)
    {
        long n;
        if (!long.TryParse(text, out n))
        {
            throw new RefusedException("input_error");
        }
        return n;
    }

    /// <summary>
    /// The other accounts with a role whose connection is open
    /// </summary>
    IEnumerable<Account> Others(Account self)
    {
        foreach (Account a in accounts.Values)
        {
            if (a != self && a.HasRole && a.Session != null)
            {
                yield return a;
            }
        }
    }

    /// <summary>
    /// A system marquee to every role online: the broadcast push [[MarqueeType, text]] (MarqueeModel.AddMarquee), the text a LanguagePackage row's with the values put in
    /// </summary>
    void Broadcast(string key, params object[] values)
    {
        string text = string.Format(Tables.Rows("Game/LanguagePackage").Find(row => row["key"] == key)["value"], values);
        foreach (Account a in accounts.Values)
        {
            if (a.HasRole)
            {
                PushTo(a, "broadcast", Array(Array(new ErlInt((int)MarqueeType.System), new ErlString(text))));
            }
        }
    }

    /// <summary>
    /// A push to another account's connection; a closed one is let go
    /// </summary>
    static void PushTo(Account a, string cmd, ErlType value)
    {
        try
        {
            if (a.Session != null && a.Session.Account == a)
            {
                a.Session.Push(cmd, value);
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException || e is ArgumentException)
        {
            a.Session = null;
        }
    }
}
