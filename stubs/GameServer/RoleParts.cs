// Stand-in for the game's server: the keyed parts of the role's data requests (get_extra_user, get_data; get_user's are UserSection methods), each from its module's file, and pushes to the other accounts online.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

/// <summary>
/// A module's part of a role data request: a method of GameWorld, ErlType M(Account a), whose value the client reads under the key
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class RolePartAttribute : Attribute
{
    public readonly string Request;
    public readonly string Key;

    public RolePartAttribute(string request, string key)
    {
        Request = request;
        Key = key;
    }
}

public partial class GameWorld
{
    /// <summary>
    /// [[key, value] ...]: every module's part of the request
    /// </summary>
    ErlType RoleParts(Session s, string request)
    {
        Account account = Role(s);
        List<ErlType> parts = new List<ErlType>();
        foreach (MethodInfo method in typeof(GameWorld).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            foreach (RolePartAttribute part in method.GetCustomAttributes<RolePartAttribute>())
            {
                if (part.Request == request)
                {
                    parts.Add(Array(new ErlString(part.Key), (ErlType)method.Invoke(this, new object[] { account })));
                }
            }
        }
        return new ErlArray(parts.ToArray());
    }

    static long Long(ErlKVMessage req, string key)
    {
        return Long(Text(req, key));
    }

    /// <summary>
    /// A number the client sent (e.g. one of a comma-separated list of uids)
    /// </summary>
    static long Long(string text)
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
    /// A push to another account's connection; a closed one is let go
    /// </summary>
    static void PushTo(Account a, string cmd, ErlType value)
    {
        try
        {
            a.Session.Push(cmd, value);
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
        {
            a.Session = null;
        }
    }
}
