/*
 * Row for one guide step: the next step id, where to jump on failure, preconditions, an action
 * with parameters, tip parameters, text, voice and a close delay, so steps chain through nextId.
 */
using LitJson;
using YoukiaCore;

public class GuideConfig : Config {
     [ConfigCommentAttribute("下一步Id")]
		public readonly long nextId;
     [ConfigCommentAttribute("失败后去哪里")]
		public readonly long faildJumpId;
     [ConfigCommentAttribute("前置条件")]
		public readonly string[] condition;
     [ConfigCommentAttribute("动作")]
		public readonly string action;
     [ConfigCommentAttribute("参数")]
		public readonly string[] param;
     [ConfigCommentAttribute("小提示参数")]
        public readonly string[] tips;
     [ConfigCommentAttribute("描述")]
		public readonly string desc;
     [ConfigCommentAttribute("语音")]
		public readonly string Voice;
     [ConfigCommentAttribute("延迟关闭")]
        public readonly int DelayTime;

	} // GuideConfig
