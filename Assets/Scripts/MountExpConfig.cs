/*
 * Holds a mount exp value and returns it as text only for the key "Exp", and null for any other
 * key.
 */
using System;
using LitJson;
using YoukiaCore;

public class MountExpConfig : Config, IStringDataSource {
    public readonly long Exp;

    public string Get(string str) {
        if ("Exp".Equals(str))
        {
            return Exp.ToString();
        }
        else
            return null;
    }

} // MountExpConfig
