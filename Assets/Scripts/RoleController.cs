/*
 * Turns keyboard input into behaviors for the BattleRole on the same object while PlayerControl is
 * set. The role's AI is off while this component is enabled and back on when it is disabled. Key
 * presses and releases update a set of held movement keys, plus a short-lived set of recent taps
 * used to detect double taps. When held keys change, a direction is built from them, rotated by
 * the main camera into the ground plane and issued as a MoveBehavior, or as an IdleBehavior when
 * nothing is held. Jump, attack, skill and debug keys act directly on the role and its physics.
 */
using System;
using System.Collections.Generic;
using BattleSystem;
using Demo;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Graphics;

public class RoleController : MonoBehaviour
{
    [SerializeField] public bool PlayerControl = true;

    protected BattleRole avatar;

    protected int runCount;

    protected Animation anim;

    /// <summary>
    /// Starts true, so the first controlled frame always issues a behavior, which is Idle when no
    /// key is held.
    /// </summary>
    protected bool statusChange = true;

    /// <summary>
    /// dash stays true until every movement key is released; jumpEx records whether the last jump
    /// began in the air.
    /// </summary>
    protected bool dash = false;
    protected bool jumpEx = false;

    //处于按键状态的按键
    protected HashSet<KeyCode> keyStatus = new HashSet<KeyCode>();
    //处于双击状态的按键
    protected HashSet<KeyCode> doubleClickStatus = new HashSet<KeyCode>();

    private static BattleScene _scene;

    protected void Start()
    {
        // Start and OnEnable both re-fetch the role and switch its AI off, so re-enabling the
        // component takes control back.
        _Reset();
    }

    protected void OnEnable()
    {
        _Reset();
    }

    private void _Reset()
    {
        avatar = gameObject.GetComponent<RoleView>().GetController<BattleRoleController>().BattleRole;
        avatar.SetAIEnable(false);
    }

    protected void OnDisable()
    {
        avatar.SetAIEnable(true);
    }

    protected void Update()
    {
        // Input is ignored entirely, so keys pressed or released during this time are not
        // reflected in keyStatus.
        if (!PlayerControl)
        {
            return;
        }

        //测试技能
        if (Input.GetKeyDown(KeyCode.I))
        {
            // This debug key fills rage to its maximum and clears cooldowns before forcing a
            // StiffBehavior with true.
            avatar.Data.Set(ERoleProperty.Rage, avatar.Data[ERoleProperty.MaxRage]);
            avatar.CdManager.ClearCd();
            avatar.DoBehavior(new StiffBehavior(), true);
        }

        //Walk
        if (Input.GetKeyDown(KeyCode.W))
        {
            keyStatus.Add(KeyCode.W);
            // A second press while the marker from the first is still present turns dash on. The
            // first press adds the marker and a timer that removes it after 0.5 s, whether or not
            // a second tap came.
            if (doubleClickStatus.Contains(KeyCode.W))
            {
                this.dash = true;
            }
            else
            {
                doubleClickStatus.Add(KeyCode.W);
                TimerManager.AddTimer(0.5f, () => { doubleClickStatus.Remove(KeyCode.W); });
            }
            statusChange = true;
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            keyStatus.Add(KeyCode.S);
            if (doubleClickStatus.Contains(KeyCode.S))
            {
                this.dash = true;
            }
            else
            {
                doubleClickStatus.Add(KeyCode.S);
                TimerManager.AddTimer(0.5f, () => { doubleClickStatus.Remove(KeyCode.S); });
            }
            statusChange = true;
        }

        if (Input.GetKeyDown(KeyCode.A))
        {
            keyStatus.Add(KeyCode.A);
            if (doubleClickStatus.Contains(KeyCode.A))
            {
                this.dash = true;
            }
            else
            {
                doubleClickStatus.Add(KeyCode.A);
                TimerManager.AddTimer(0.5f, () => { doubleClickStatus.Remove(KeyCode.A); });
            }
            statusChange = true;
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            keyStatus.Add(KeyCode.D);
            if (doubleClickStatus.Contains(KeyCode.D))
            {
                this.dash = true;
            }
            else
            {
                doubleClickStatus.Add(KeyCode.D);
                TimerManager.AddTimer(0.5f, () => { doubleClickStatus.Remove(KeyCode.D); });
            }
            statusChange = true;
        }


        
        //jump
        if (Input.GetKeyDown(KeyCode.Space))
        {
            RoleView view = gameObject.GetComponent<RoleView>();
            // A jump is allowed when grounded, or once more in the air. jumpEx becomes true only
            // for an airborne jump and is cleared by the next grounded jump, so a further mid-air
            // press is refused.
            if (!view.GetController<BattleRoleController>().Physics.Floating || !jumpEx)
            {
                jumpEx = view.GetController<BattleRoleController>().Physics.Floating;
                view.GetController<BattleRoleController>().Physics.SetVerticalSpeed(10f);
                view.GetController<BattleRoleController>().Physics.SetHorizontalSpeed(0, Vector2.zero);
            }
        }
        
        //attack
        if (Input.GetKeyDown(KeyCode.J))
        {
            avatar.DoBehavior(avatar.BattleBehaviors[EBehaviorType.Attack], false);
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            avatar.DoBehavior(avatar.BattleBehaviors[EBehaviorType.Skill], false);
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            avatar.Data[ERoleProperty.Hp] = 0d;
        }

        if (Input.GetKeyUp(KeyCode.W))
        {
            keyStatus.Remove(KeyCode.W);
            statusChange = true;
        }

        if (Input.GetKeyUp(KeyCode.S))
        {
            keyStatus.Remove(KeyCode.S);
            statusChange = true;
        }

        if (Input.GetKeyUp(KeyCode.A))
        {
            keyStatus.Remove(KeyCode.A);
            statusChange = true;
        }
        
        if (Input.GetKeyUp(KeyCode.D))
        {
            keyStatus.Remove(KeyCode.D);
            statusChange = true;
        }
        
        
        // The move is rebuilt only when the held set changed; otherwise no new behavior is issued
        // this frame.
        if(statusChange)
        {
            bool canMove = false;
            YKVector2f moveDir = new YKVector2f();
            // Diagonals are tested first and the first match wins: with A, D and W held, D with W
            // is chosen; with W and S held alone, W is chosen.
            if (keyStatus.Contains(KeyCode.D) && keyStatus.Contains(KeyCode.W))
            {
                moveDir.Set(1, 1);
                // (1, 1) normalizes to about (0.707, 0.707), so diagonal moves are no faster than
                // single-axis ones.
                moveDir.Normalize();
                canMove = true;
            }
            else if (keyStatus.Contains(KeyCode.D) && keyStatus.Contains(KeyCode.S))
            {
                moveDir.Set(1, -1);
                moveDir.Normalize();
                canMove = true;
            }
            else if (keyStatus.Contains(KeyCode.A) && keyStatus.Contains(KeyCode.W))
            {
                moveDir.Set(-1, 1);
                moveDir.Normalize();
                canMove = true;
            }
            else if (keyStatus.Contains(KeyCode.A) && keyStatus.Contains(KeyCode.S))
            {
                moveDir.Set(-1, -1);
                moveDir.Normalize();
                canMove = true;
            }
            else if (keyStatus.Contains(KeyCode.W))
            {
                moveDir.Set(0, 1);
                moveDir.Normalize();
                canMove = true;
            }
            else if (keyStatus.Contains(KeyCode.S))
            {
                moveDir.Set(0, -1);
                moveDir.Normalize();
                canMove = true;
            }
            else if (keyStatus.Contains(KeyCode.A))
            {
                moveDir.Set(-1, 0);
                moveDir.Normalize();
                canMove = true;
            }
            else if (keyStatus.Contains(KeyCode.D))
            {
                moveDir.Set(1, 0);
                moveDir.Normalize();
                canMove = true;
            }

            if (canMove)
            {
                MoveBehavior moveBehavior = new MoveBehavior();
                var cameraController = YKApplication.Instance.GetManager<GraphicsManager>().MainCamera.GetComponent<Camera>();
                var viewMatrix = cameraController.cameraToWorldMatrix;
                // With w = 0, the camera-to-world matrix rotates the direction without translating
                // it; the world x and z are then renormalized, dropping the vertical part.
                Vector4 dir4 = viewMatrix * new Vector4(moveDir.x, moveDir.y, 0, 0);
                moveBehavior.Dir = new YKVector2d(dir4.x,dir4.z).Normalized;
                moveBehavior.Speed = dash ?  16 : 8;
                moveBehavior.TurnRound = true;
                moveBehavior.SpeedOverride = true;

                avatar.DoBehavior(moveBehavior, false);
            }
            else
            {
                avatar.DoBehavior(new IdleBehavior(), false);
                // dash is reset only here, when no movement key is held.
                dash = false;
            }

            statusChange = false;
        }
    }
}
