/*
 * Holds one battle role's numeric properties in arrays indexed by ERoleProperty values. InitProps
 * keeps the base values and NowProps the current ones. Get multiplies a current value by its
 * BuffFactor entry and clamps the result at zero, so a buff can scale a property without rewriting
 * it. The string overloads parse the name with Enum.Parse and forward to the index overloads, and
 * the indexers route to Get and Set. SpecialProps and SpecialFactor form a separate pair, read and
 * changed only through their own methods.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

namespace BattleSystem
{
    /// <summary>
    /// 战斗角色基础属性表
    /// </summary>
    public class BattleRoleData
    {
        #region 服务器传输过来的数据

        public long Uid;
        /// <summary>
        /// 战斗角色表单id
        /// </summary>
        public long Sid;
        public long TreasureId;//武将宝物
        public int shengBingStar;
        public int LV;
        public int Stage;
        public int StarOrder;
        public BattleRole Role;
        public double[] InitProps;
        public double[] BuffFactor;
        public double[] NowProps;
        public double[] SpecialProps;
        public double[] SpecialFactor;
        public double[][] cdRatio;
        public uint[] SkillLevels;
        public int[] SkillUseLimit;//0:宝物，1阵法，2技能,3三级技能
        public int Morale;
        public Dictionary<string, string> FuseSkill;//式神融合技
        public int receiveHarm = 0;
        public int PositionIndex;
        public EArmsType ArmsType;
        public long MountId;
        public TreasureConfig Treasure;
        public EBattleRoleType BattleRoleType;
        public BattlePlayerInfo PlayerInfo;
        public double RealMaxHp;
        public double ConsecrationHp;
        #endregion

        public BattleRoleData()
        {
            // Thirty slots, so every property index used with these arrays must be below 30.
            // SpecialProps and SpecialFactor are not allocated here and must be assigned before
            // the special-property methods run.
            InitProps = new double[30];
            NowProps = new double[InitProps.Length];
            BuffFactor = new double[InitProps.Length];
            InitBuffFactor();
        }

        
        private double _collisionRadius = 0.9f;
        public double CollisionRadius 
        {
            get
            {
                return _collisionRadius;
            }
            set
            {
                _collisionRadius = value;
            }
        }

        public double CollisionRadiusSquared
        {
            get { return _collisionRadius * _collisionRadius; }
        }

        public double CollisionWeight { get; set; }

        public int Troops
        {
            // Scales MaxTroops by the fraction of health left and rounds up, using the buffed
            // values. For example, MaxTroops 100, Hp 15 and MaxHp 1000 give 1.5, reported as 2.
            // MaxHp must be nonzero.
            get { return (int)Math.Ceiling(this[ERoleProperty.MaxTroops] * this[ERoleProperty.Hp] / this[ERoleProperty.MaxHp]); }
        }

        public ERolePosType PosType = ERolePosType.Near;

            private void InitBuffFactor()
        {
            // Every factor starts at 1.0, so Get returns NowProps unchanged until a buff changes a
            // factor.
            for (int i = 0; i < BuffFactor.Length; i++)
            {
                BuffFactor[i] = 1.0;
            }
        }

        private void InitSpecialFactor()
        {
            for(int i = 0;i < SpecialFactor.Length;i++)
            {

            }
        }

        public void SetInitValue(string propName, int v)
        {
            // Enum.Parse throws if the name is not an ERoleProperty member.
            int iPropName = (int)Enum.Parse(typeof(ERoleProperty), propName);
            SetInitValue(iPropName, v);            
        }

        public void SetInitValue(int propIndex, int v)
        {
            InitProps[propIndex] = v;
            // Writes both the base and the current value, discarding any earlier change to the
            // current one.
            NowProps[propIndex] = v;
        }

        public void AddInitValue(int propIndex, int v)
        {
            InitProps[propIndex] += v;
            // The current value is reset to the new base, so any change made through Set is lost.
            // For example, base 100 and current 80, after adding 20, leave both at 120.
            NowProps[propIndex] = InitProps[propIndex];
        }

        public void AddInitValue(string propName, int v)
        {
            AddInitValue((int)Enum.Parse(typeof(ERoleProperty), propName), v);
        }

        public void MulInitValue(string propName, int v)
        {
            MulInitValue((int)Enum.Parse(typeof(ERoleProperty), propName), v);
        }

        public void MulInitValue(int propIndex, int v)
        {
            InitProps[propIndex] *= v;
            NowProps[propIndex] = InitProps[propIndex];
        }

        public double GetInitValue(string propName)
        {
            return GetInitValue((int)Enum.Parse(typeof(ERoleProperty), propName));
        }

        public double GetInitValue(ERoleProperty propName)
        {
            return GetInitValue((int)propName);
        }

        public double GetInitValue(int propIndex)
        {
            return InitProps[propIndex];
        }

        public void Set(ERoleProperty propName, double v)
        {
            Set((int)propName, v);
        }

        public void Set(ERoleProperty propName, int v, bool god)
        {

        }

        public void Set(int propIndex, double v)
        {
            // Changes only the current value; InitProps and BuffFactor stay as they are.
            NowProps[propIndex] = v;
        }

        public void Set(string propName, int v)
        {
            Set((int)Enum.Parse(typeof(ERoleProperty), propName), v);
        }

        public double Get(ERoleProperty propName)
        {
            return Get((int)propName);
        }

        public double Get(int propIndex)
        {
            // A current value of 200 with factor 1.5 reads as 300; a negative product reads as 0.
            return Math.Max(NowProps[propIndex] * BuffFactor[propIndex], 0);
        }

        public double Get(string propName)
        {
            return Get((int)Enum.Parse(typeof(ERoleProperty), propName));
        }
        public virtual double this[string key]
        {
            get
            {
                return Get(key);
            }
        }

        public double GetNoFactorProp(int propIndex)
        {
            return NowProps[propIndex];
        }

        public virtual double this[ERoleProperty propName]
        {
            get { return Get(propName); }
            // Reads go through the buff factor but writes store the raw value. So += 10 on a
            // property with current value 100 and factor 1.5 stores 160.
            set { Set(propName, value); }
        }

        public virtual double this[int propIndex]
        {
            get { return Get(propIndex); }
            set { Set(propIndex, value); }
        }

        public  double GetSpecialProps(int index, bool factor = false)
        {
            if (factor)
            {
                // Both arrays are clamped to zero only on read; ModifySpecialProps can drive the
                // stored values below zero.
                return Math.Max(SpecialFactor[index], 0);
            }
            return Math.Max(SpecialProps[index], 0);
        }

        public void ModifySpecialProps(int index, double value, bool factor = false)
        {
            if (factor)
            {
                SpecialFactor[index] += value;
            }
            else
            {
                SpecialProps[index] += value;
            }
        }

        public void SetSpecialPropsFactor(int index, double value)
        {
            SpecialFactor[index] = value;
        }
    }
}
