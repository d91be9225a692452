using BattleSystem;
using YoukiaCore;

/// <summary>An object of a BattleScene: a position and direction on the ground plane, a query mask, its own events.</summary>
public class SceneObject : YKEvent
{
    BattleScene _scene;
    bool _enable = true;
    /// <summary>Which scene queries find this object (BattleScene.Query's mask).</summary>
    public uint Mask = 0xFFFFFFFF;

    public SceneObject()
    {
    }

    public SceneObject(BattleScene scene)
    {
        _scene = scene;
        UUID = (ulong)scene.GenerateUUID();
    }

    public ulong UUID { get; internal set; }

    public virtual BattleScene Scene
    {
        get { return _scene; }
        set { _scene = value; }
    }

    /// <summary>A disabled object is not updated and not found by queries of enabled objects.</summary>
    public virtual bool Enable
    {
        get { return _enable; }
        set { _enable = value; }
    }

    public YKVector2d Position;
    public YKVector2d Direction = new YKVector2d(1, 0);

    public void LookAt(YKVector2d target)
    {
        YKVector2d dir = (target - Position).Normalized;
        if (dir.x != 0 || dir.y != 0)
            Direction = dir;
    }

    public virtual YKRect OnRefreshBounds()
    {
        return new YKRect(Position.x, Position.y, 0, 0);
    }

    public virtual void Update()
    {
    }
}
