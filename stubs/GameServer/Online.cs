// Stand-in for the game's server: pushes to the other accounts online.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

public partial class GameWorld
{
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
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
        {
            a.Session = null;
        }
    }
}
