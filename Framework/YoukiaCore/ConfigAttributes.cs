/*
 * Attributes that describe config tables and their fields: the class's output directory, author
 * and server-export flag, a per-field comment, a marker for asset-path fields that Config.Assets
 * collects, and a description for enum members. ConfigPath holds directory constants.
 */
using System;

namespace YoukiaCore
{
    /// <summary>
    /// 配置类：生成它的目录、配置员、是否导出到服务器
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigAttribute : Attribute
    {
        public readonly string Path;

        public readonly string Author;

        public readonly bool Server;

        public ConfigAttribute(string path, string author = null, bool server = true)
        {
            Path = path;
            Author = author;
            Server = server;
        }

        /// <summary>
        /// Same as ConfigAttribute(path, null, server); when only path is given, server defaults to
        /// true.
        /// </summary>
        public ConfigAttribute(string path, bool server) : this(path, null, server)
        {
        }
    }

    /// <summary>
    /// 配置字段的说明（表头第四行）
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ConfigCommentAttribute : Attribute
    {
        public readonly string Comment;

        public ConfigCommentAttribute(string comment)
        {
            Comment = comment;
        }
    }

    /// <summary>
    /// 值为资源路径的配置字段（Config.Assets）
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ConfigAssetAttribute : Attribute
    {
    }

    /// <summary>
    /// 配置类所在的目录
    /// </summary>
    public static class ConfigPath
    {
        public const string DYNAMIC_RELEASECONFIG_PATH = "ScriptsConfig/DynamicReleaseConfig";

        public const string STRATEGY_SYSTEM_PATH = "ScriptsConfig/StrategySystem";
    }
}

/// <summary>
/// 枚举项的说明
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumDescriptionAttribute : Attribute
{
    /// <summary>
    /// Declared outside the YoukiaCore namespace, so it is reachable without that namespace's
    /// using.
    /// </summary>
    public readonly string Description;

    public EnumDescriptionAttribute(string description)
    {
        Description = description;
    }
}
