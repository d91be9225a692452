/// <summary>
/// 剧情物体类型
/// </summary>
public enum GameStoryItemType
{
	/// <summary>
	/// Values start at 1, so default(GameStoryItemType), which is 0, names no member.
	/// </summary>
	StoryAudio = 1,//声音
	StoryChat = 2,//聊天
	StoryAnimation = 3,//动画
	Preface = 4,//序言
	Narrate = 5,//描绘
	Scene = 6,//场景
	Camera = 7,//镜头
}
