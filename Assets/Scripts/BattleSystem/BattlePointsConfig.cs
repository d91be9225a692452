/*
 * Holds battle position tables as arrays of [x, y] pairs. Battle index 0 selects the own side's
 * start points and 1 to 3 select the three enemy waves. GetPoint reads one entry from the chosen
 * table, and GetPointCenter reduces a whole table to the centre of its bounding box. Neither
 * method reads CameraPoints.
 */
using System;
using YoukiaCore;

namespace BattleSystem
{
    [Serializable]
    public class BattlePointsConfig : Config
    {
        [ConfigCommentAttribute("我军出生位置")]
        public readonly float[][] StartPoints;
        [ConfigCommentAttribute("第一波敌军位置")]
        public readonly float[][] BattlePoints1;
        [ConfigCommentAttribute("第二波敌军位置")]
        public readonly float[][] BattlePoints2;
        [ConfigCommentAttribute("第三波敌军位置")]
        public readonly float[][] BattlePoints3;
        [ConfigCommentAttribute("相机位置")]
        public readonly float[][] CameraPoints;

        /// <summary>
        /// Only the first two numbers of each entry are used. A posIndex outside the chosen table
        /// throws from the array access, and a battle index outside 0 to 3 throws the explicit
        /// IndexOutOfRangeException.
        /// </summary>
        public YKVector2d GetPoint(int battleIndex, int posIndex)
        {
            switch (battleIndex)
            {
                case 0:
                    return new YKVector2d(StartPoints[posIndex][0], StartPoints[posIndex][1]);
                case 1:
                    return new YKVector2d(BattlePoints1[posIndex][0], BattlePoints1[posIndex][1]);
                case 2:
                    return new YKVector2d(BattlePoints2[posIndex][0], BattlePoints2[posIndex][1]);
                case 3:
                    return new YKVector2d(BattlePoints3[posIndex][0], BattlePoints3[posIndex][1]);
                default:
                    throw new IndexOutOfRangeException("The battle points do not exist!");
            }
        }

        public YKVector2d GetPointCenter(int battleIndex)
        {
            switch (battleIndex)
            {
                case 0:
                    return _GetCenter(StartPoints);
                case 1:
                    return _GetCenter(BattlePoints1);
                case 2:
                    return _GetCenter(BattlePoints2);
                case 3:
                    return _GetCenter(BattlePoints3);
                default:
                    throw new IndexOutOfRangeException("The battle points do not exist!");
            }
        }

        /// <summary>
        /// Returns the centre of the axis-aligned box around all points, not their average. For
        /// example, the points (0,0), (2,0) and (10,4) span x 0 to 10 and y 0 to 4, so the result
        /// is (5,2).
        /// </summary>
        YKVector2d _GetCenter(float[][] points)
        {
            // The box is reset before any AddPoint, so it grows only from this table's points.
            YKAABB2d range = new YKAABB2d().Reset();
            for (int i = 0; i < points.Length; i++)
            {
                range.AddPoint(new YKVector2d(points[i][0], points[i][1]));
            }
            return range.Center;
        }
    }
}
