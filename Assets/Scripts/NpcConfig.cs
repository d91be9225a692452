/*
 * Row for one NPC: model, start position, the action tags it uses, speed, scale and int arrays for
 * animation events.
 */
using YoukiaCore;

public class NpcConfig : Config {
     [ConfigCommentAttribute("NPC模型")]
		public readonly string models;
     [ConfigCommentAttribute("NPC初始位置")]
		public readonly int[] position;
     [ConfigCommentAttribute("用到的动作")]
		public readonly string[] tags;
     [ConfigCommentAttribute("NPC速度")]
		public readonly int speed;
     [ConfigCommentAttribute("NPC缩放")]
		public readonly int scale;
     [ConfigCommentAttribute("动画事件")]
		public readonly int[][] actions;
} // NpcConfig
