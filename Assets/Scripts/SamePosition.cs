/*
 * Each update, copies the followed transform's world position onto this object; Init sets the
 * target.
 */
using UnityEngine;
using YoukiaUnity.App;

public class SamePosition : MonoSwitch {

    Transform mFollowObject;

    public override void OnAwake()
    {
    }
    
    // Use this for initialization
    protected override void Initialization ()
    {
	    base.Initialization();
	}

    public void Init(Transform _FollowObject)
    {
        mFollowObject = _FollowObject;
    }
    
    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Until Init is given a transform, nothing moves.
        if (mFollowObject != null)
        {
            transform.position = mFollowObject.position;
        }
    }
}
