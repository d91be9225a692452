/*
 * Moves a GameObject up and down under constant gravity and across the ground plane at a set
 * speed, bouncing or settling when it reaches a cached terrain height. UpdatePosition refreshes
 * that height by raycast and Update reads it. The setters and ForceLanding change the speeds
 * between frames.
 */
using System;

using UnityEngine;
using YoukiaCore;

public class BattlePhysics
{
    protected double VerticalSpeed;

    private bool _forceLanding = false;

    public bool Floating => VerticalSpeed != 0;

    private const double Gravity = -29.4f;
    
    private readonly GameObject _role;

    private float _terrainHight;

    public float TerrainHight => _terrainHight;

    protected double HorizontalSpeed = 10;
    protected Vector2 HorizontalDir = new Vector2(0, -1);

    public BattlePhysics(GameObject role)
    {
        _role = role;
    }

    public void Update()
    {
        float roleHight = _role.transform.position.y;
        // When the role is at rest on the ground, it is snapped to the terrain height and
        // horizontal speed is not applied this frame.
        if (roleHight <= _terrainHight && VerticalSpeed == 0)
        {
            _role.transform.position = new Vector3(_role.transform.position.x, _terrainHight, _role.transform.position.z);
            return;
        }

        // Displacement is s = v·t + ½·g·t²; for example v = 10 and dt = 0.02 give 0.2 − 0.00588 ≈
        // 0.194.
        float addHight = (float)(VerticalSpeed * Time.deltaTime + 0.5 * Gravity * Time.deltaTime * Time.deltaTime);
        // Delta time is capped at 0.045 s here, so one long frame adds at most about 1.32 of
        // downward speed.
        VerticalSpeed += Gravity * Math.Min(Time.deltaTime, 0.045f);
        roleHight += addHight;
        
        if (roleHight < _terrainHight)
        {
            // Landing at −12 bounces the role up at 4 with its horizontal speed halved; landing at
            // −1 or slower, or after ForceLanding, stops it and clears the flag.
            if(VerticalSpeed < -1 && !_forceLanding)
            {
                VerticalSpeed = -VerticalSpeed / 3;
                HorizontalSpeed /= 2;
                roleHight = _terrainHight;
            }
            else
            {
                VerticalSpeed = 0;
                HorizontalSpeed = 0;
                roleHight = _terrainHight;
                _forceLanding = false;
            }
        }

        Vector3 horizontalSpeed = new Vector3(HorizontalDir.x, 0, HorizontalDir.y) * (float)HorizontalSpeed * Time.deltaTime;
        _role.transform.position = new Vector3(_role.transform.position.x, roleHight, _role.transform.position.z) + horizontalSpeed;
    }

    public void UpdatePosition()
    {
        float roleX = _role.transform.position.x;
        float roleZ = _role.transform.position.z;

        if(Physics.Raycast(new Vector3(roleX, 100, roleZ), new Vector3(0, -1, 0), out var hit))
        {
            _terrainHight = hit.point.y;
            return;
        }

        // If nothing is hit below height 100, the ground level falls back to 0.
        _terrainHight = 0;
    }

    public void SetVerticalSpeed(double verticalSpeed)
    {
        VerticalSpeed = verticalSpeed;
    }

    public void SetHorizontalSpeed(double horizontalSpeed, Vector2 dir)
    {
        HorizontalSpeed = horizontalSpeed;
        HorizontalDir = dir;
    }

    public void ForceLanding(double sped = -40)
    {
        VerticalSpeed = sped;
        _forceLanding = true;
    }
}
