/*
 * Row for one lottery: name, type, free time and cooldown, VIP limits, an item id, single and
 * ten-draw costs with a tenOriginal value, time limit data and a gift id.
 */
using LitJson;
using YoukiaCore;


public class LotteryConfig : Config {
        public readonly string name;
        public readonly int type;
        public readonly int freeTime;
        public readonly int cd;
        public readonly int vipLimit;
        public readonly long itemId;
        public readonly int onceCost;
        public readonly int tenCost;
        public readonly int tenOriginal;
        public readonly int timeLimit;
        public readonly int[] timePara;
        public readonly int vipLvCheck;
        public readonly int giftId;
} // LotteryConfig
