/*
 * Defines the base row type for tables loaded by ConfigManager, with reflection helpers that read
 * a field as text and gather asset paths. It also declares the interfaces for configs that
 * reference other configs or build objects. Level-varying values live in ConfigLevelVar rows; a
 * VaryingExtension picks one value from such a row, and LevelVaryingExtension picks it by level.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace YoukiaCore
{
    /// <summary>
    /// 配置表的一行。表中的列按列名填入同名的公有字段（ConfigManager.ImportStrInfo）
    /// </summary>
    [Serializable]
    public class Config : YoukiaUnity.GUI.AorUI.UtilityComponents.Animation.DataGrid
    {
        /// <summary>
        /// Read-only only to ordinary code: ConfigManager fills this and the other readonly fields
        /// through FieldInfo.SetValue.
        /// </summary>
        [ConfigComment("编号")]
        public readonly long id;

        [ConfigComment("描述")]
        public readonly string describe;

        /// <summary>
        /// 取用时才解析的单元格：引用别的表的、含等级变量的
        /// </summary>
        [NonSerialized]
        internal Dictionary<FieldInfo, string> LateCells;

        /// <summary>
        /// Set by ConfigManager.Take once the late cells have been parsed into this instance;
        /// per-extension copies start with it set.
        /// </summary>
        [NonSerialized]
        internal bool Resolved;

        /// <summary>
        /// 本配置及其引用的配置中标了 ConfigAsset 的资源路径
        /// </summary>
        public List<string> Assets
        {
            get
            {
                List<string> assets = new List<string>();
                AddAssets(this, assets);
                // Only this config and the configs in ConfigRef are scanned, not their own
                // ConfigRef lists; ConfigManager's AddRef already copies indirect references into
                // the owner's list.
                IConfigRef configRef = this as IConfigRef;
                if (configRef != null)
                {
                    foreach (Config config in configRef.ConfigRef)
                    {
                        AddAssets(config, assets);
                    }
                }
                return assets;
            }
        }

        /// <summary>
        /// 字段值的文字，没有该字段时为 null
        /// </summary>
        public string Get(string name)
        {
            FieldInfo field = GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
            object value = field == null ? null : field.GetValue(this);
            return value == null ? null : value.ToString();
        }

        private static void AddAssets(Config config, List<string> assets)
        {
            foreach (FieldInfo field in config.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsDefined(typeof(ConfigAssetAttribute), true))
                {
                    continue;
                }
                object value = field.GetValue(config);
                // A field that is neither string nor string[] becomes { null } here and is then
                // skipped by the empty check.
                string[] paths = value as string[] ?? new[] { value as string };
                foreach (string path in paths)
                {
                    if (!string.IsNullOrEmpty(path) && !assets.Contains(path))
                    {
                        assets.Add(path);
                    }
                }
            }
        }

        internal Config Copy()
        {
            // Shallow copy: arrays, lists and referenced configs are shared with the original;
            // ConfigUtils.DeepCopy clones arrays and lists on top of this.
            return (Config)MemberwiseClone();
        }
    }

    /// <summary>
    /// 引用别的表的配置：ConfigRef 收集它（直接和间接）引用的全部配置
    /// </summary>
    public interface IConfigRef
    {
        List<Config> ConfigRef { get; }
    }

    /// <summary>
    /// 能由配置生成对象的配置
    /// </summary>
    public interface IParsableConfig<T>
    {
        T GetObject();
    }

    /// <summary>
    /// 由配置生成的对象
    /// </summary>
    public interface IConfigurable<T>
    {
        T Config { get; }

        void SetConfig(T config);
    }

    /// <summary>
    /// 按等级变化的数值（表 BattleSystem/ConfigLevelVar）。别的表的数值单元格写 $编号 引用它，
    /// 取配置时按 VaryingExtension 取值，不带时取第1级
    /// </summary>
    [Serializable]
    public class ConfigLevelVar : Config
    {
        [ConfigComment("第1级起各等级的数值，超出最高级取最高级")]
        public readonly double[] Values;
    }

    /// <summary>
    /// 取配置时决定等级变量取值的扩展
    /// </summary>
    public abstract class VaryingExtension
    {
        public abstract double GetValue(ConfigLevelVar levelVar);
    }

    public class LevelVaryingExtension : VaryingExtension
    {
        public readonly int Level;

        public LevelVaryingExtension(int level)
        {
            Level = level;
        }

        public override double GetValue(ConfigLevelVar levelVar)
        {
            // The level is clamped into 1..Length and turned into an index. With three values,
            // level 5 gives index 2, level 2 gives index 1 and level 0 gives index 0. An empty
            // Values array throws.
            return levelVar.Values[Math.Max(0, Math.Min(Level, levelVar.Values.Length) - 1)];
        }
    }

    /// <summary>
    /// 记住取出它时所用扩展的配置
    /// </summary>
    public interface IVaryingExtensionRef
    {
        VaryingExtension VaryingExtension { get; set; }
    }
}
