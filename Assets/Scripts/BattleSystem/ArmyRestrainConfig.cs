/*
 * Scales combat by the kind of unit a role is, using seven configurable factors that all default
 * to 1.0. GetFactor sorts a role through GetItem into an index from 1 to 7, and GetValue returns
 * the field for that index. A role that GetItem cannot place gets index 0, which GetValue maps to
 * 1.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class ArmyRestrainConfig : Config
    {
        #region Field members

        [ConfigCommentAttribute("枪兵")]
        public readonly double Lancer = 1.0;

        [ConfigCommentAttribute("骑兵")]
        public readonly double Rider = 1.0;

        [ConfigCommentAttribute("盾兵")]
        public readonly double Foot = 1.0;

        [ConfigCommentAttribute("弓兵")]
        public readonly double Archer = 1.0;

        [ConfigCommentAttribute("投石车")]
        public readonly double Mangonel = 1.0;

        [ConfigCommentAttribute("井栏")]
        public readonly double Brandreth = 1.0;

        [ConfigCommentAttribute("战鼓")]
        public readonly double Drum = 1.0;
        #endregion

        #region Method members
        public double GetFactor(BattleRole target)
        {
            return GetValue(GetItem(target));
        }
        /// <summary>
        /// Public and static, so an index can be worked out without a config instance. Far and Near
        /// roles are sorted by arms type into 1 to 4, and Other roles by Sid into 5 to 7. Any other
        /// position type, an unlisted arms type or an unlisted Sid falls through to 0. Example: a
        /// Near role whose arms type is Archer gives 4, so GetFactor returns the Archer field.
        /// </summary>
        public static int GetItem(BattleRole caster)
        {
            if (caster.Data.PosType == ERolePosType.Far || caster.Data.PosType == ERolePosType.Near)
            {
                switch (caster.Data.ArmsType)
                {
                    case EArmsType.Lancer:
                        return 1;
                    case EArmsType.Rider:
                        return 2;
                    case EArmsType.Foot:
                        return 3;
                    case EArmsType.Archer:
                        return 4;
                }
            }
            else if (caster.Data.PosType == ERolePosType.Other)
            {
                switch (caster.Data.Sid)
                {
                    case 23101:
                        return 5;
                    case 23301:
                        return 6;
                    case 23401:
                        return 7;
                }
            }
            return 0;
        }
        private double GetValue(int item)
        {
            switch (item)
            {
                case 1:
                    return Lancer;
                case 2:
                    return Rider;
                case 3:
                    return Foot;
                case 4:
                    return Archer;
                case 5:
                    return Mangonel;
                case 6:
                    return Brandreth;
                case 7:
                    return Drum;
            }
            // Index 0, and any index above 7, gives 1 instead of a configured field.
            return 1;
        }
        #endregion
    }

}
