// Stand-in for the game's server: the role's extra information (/game/role/get_extra_user), a [key, value] part from each module.
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// A module's part of the role's extra information: a method of GameWorld taking the Account, marked with the part's key
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class ExtraUserAttribute : Attribute
{
    public readonly string Key;

    public ExtraUserAttribute(string key)
    {
        Key = key;
    }
}

public partial class GameWorld
{
    /// <summary>
    /// [[key, value], ...], as UserInfoNet.GetUserExtraInfo reads it
    /// </summary>
    ErlType ExtraUser(Session s, ErlKVMessage req)
    {
        Account account = Role(s);
        List<ErlType> parts = new List<ErlType>();
        foreach (MethodInfo method in typeof(GameWorld).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            ExtraUserAttribute part = method.GetCustomAttribute<ExtraUserAttribute>();
            if (part != null)
            {
                parts.Add(Array(new ErlString(part.Key), (ErlType)method.Invoke(method.IsStatic ? null : this, new object[] { account })));
            }
        }
        return new ErlArray(parts.ToArray());
    }
}
