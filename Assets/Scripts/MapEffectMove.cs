/*
 * Moves a bird or cloud effect to the right every frame. Once it is more than 15 units away from
 * its effect camera in x and y, MapEffectManage is asked to reposition it. Birds measure against
 * effectCamera and clouds against effectCamera2, and nothing moves until mapView is assigned.
 */
using UnityEngine;

public class MapEffectMove : MonoBehaviour {

    public int movespeed = 10;
    public enum effectType
    {
        Brid = 0,
        Cloud,
    }

    public effectType type;

    private Transform trans;
    public MapTileView mapView;
    
    private float tempDistance;

    // Use this for initialization
    public void Awake()
    {
        trans = this.transform;
    }

    // Update is called once per frame
    public void Update()
    {
        if (mapView == null)
        {
            return;
        }
        // The lerp factor is movespeed / 10000 · dt toward a point 100 units right. With the
        // default 10 and a dt of 0.016, the object moves about 0.0016 units per frame, linear in
        // movespeed.
        transform.position = Vector3.Lerp(transform.position, transform.position + Vector3.right * 100, movespeed/10000f * Time.deltaTime);
        switch (type)
        {
            case effectType.Brid:
                // Converting to Vector2 drops z, so only x and y distance counts.
                tempDistance = Vector2.Distance(transform.position, mapView.effectCamera.transform.position);
                if (tempDistance > 15f)
                {
                    //重置位置
                      MapEffectManage.Inst.ReSetBridPosition(gameObject);    
                }
              break;
            case effectType.Cloud:
                tempDistance = Vector2.Distance(transform.position, mapView.effectCamera2.transform.position);
                if (tempDistance > 15f)
                {
                    //重置位置
                    MapEffectManage.Inst.ReSetCloudPosition(gameObject);  
                }
                break;
        }

    }
}
