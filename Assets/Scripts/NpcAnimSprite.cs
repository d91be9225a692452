/*
 * Plays a looping script of actions on an NPC sprite: moves, fades, waits, animation switches and
 * flips, read as integer arrays from NpcConfig. Initialization places and scales the sprite; then
 * ExcuteQueueAction runs one action and chains the next through a tween callback or a timer. The
 * list cycles until a stop action or an unrecognised array ends the chain. Durations are counted
 * in frames of 1/60 s.
 */
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine;
using FrameWork;
using YoukiaCore;
using YoukiaUnity.GUI.AorUI.Components;

public class NpcAnimSprite : MonoBehaviour
{
    /// <summary>
    /// Each config action is an int array whose first element is one of these codes and whose
    /// remaining elements are its arguments.
    /// </summary>
    enum Action
    {
        none=0,      
        move,        //1
        moveX,       //2
        moveY,        //3
        moveZ,       //4
        fadeIn,       //5
        fadeOut,       //6
        delay,       //7
        randomDelay, //8
        playAnim,    //9
        flipX,        //10
        stop,        //11
    }
    SimpleSpritePlayer anim;
    NpcConfig conf;
   
    /// <summary>
    /// Position of the running action in conf.actions; -1 makes the first increment land on 0.
    /// </summary>
    int index;

    public void Initialization(NpcConfig conf)
    {
        this.conf = conf;
        this.index = -1;
        transform.localPosition = new Vector3(conf.position[0], conf.position[1], conf.position[2]);
        // Config scale is a percentage and the negative X mirrors the sprite, e.g. 50 gives (-0.5,
        // 0.5, 1).
        transform.localScale=new Vector3(-conf.scale/100f, conf.scale / 100f, 1);
        anim = transform.Find("Root").GetComponent<SimpleSpritePlayer>();
        anim.FPS = conf.speed;
        // Starts on the first tag; playAnim actions later pick other tags by index into conf.tags.
        anim.AnimName = conf.tags[0];
        anim.ClipWrapMode = UnityEngine.WrapMode.Loop;
        
        if (conf.actions.Length > 0)
        {
            ExcuteQueueAction();
        }
    }
    void ExcuteQueueAction()
    {
        if (conf.actions.Length == 0) return;
        index++;
        if (index >= conf.actions.Length)
        {
            // Wrapping to 0 makes the action list repeat endlessly.
            index = 0;
        }
        int[] action = conf.actions[index];
        // Each branch needs enough elements for its arguments; a shorter array falls through to
        // the warning and ends the chain.
        if (action.Length >= 5 && action[0] == (int)Action.move)
        {
            DoNpcMove(action[1], action[2], action[3], action[4]);
        }
        else if (action.Length >= 3 && action[0] == (int)Action.moveX)
        {
            Vector3 v = transform.localPosition;
            // moveX, moveY and moveZ keep the other axes at the current position, truncated to
            // whole units.
            DoNpcMove(action[1], (int)v.y, (int)v.z, action[2]);
        }
        else if (action.Length >= 3 && action[0] == (int)Action.moveY)
        {
            Vector3 v = transform.localPosition;
            DoNpcMove((int)v.x, action[1], (int)v.z, action[2]);
        }
        else if (action.Length >= 3 && action[0] == (int)Action.moveZ)
        {
            Vector3 v = transform.localPosition;
            DoNpcMove((int)v.x, (int)v.y, action[1], action[2]);
        }
        else if (action.Length >= 2 && action[0] == (int)Action.fadeIn)
        {
            // DoFade does not wait, so the fade runs alongside the next action.
            DoFade(1, action[1]/60f);
        }
        else if (action.Length >= 2 && action[0] == (int)Action.fadeOut)
        {
            DoFade(0, action[1]/60f);
        }
        else if (action.Length >= 2 && action[0] == (int)Action.delay )
        {          
            DoDelay(action[1]/ 60f);
        }
        else if (action.Length >= 3 && action[0] == (int)Action.randomDelay)
        {
            // Random.Range on ints excludes the upper bound, so arguments 60 and 120 wait 60 to
            // 119 frames.
            int time=Random.Range(action[1], action[2]);
            DoDelay(time / 60f);
        }
         //9
        else if (action.Length >= 2 && action[0] == (int)Action.playAnim)
        {
            anim.Play(conf.tags[action[1]], UnityEngine.WrapMode.Loop, false);
            // A one-frame delay comes before the next action instead of calling it directly.
            DoDelay(1/60f);
        }
        else if (action.Length >= 1 && action[0] == (int)Action.flipX)
        {
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            DoDelay(1 / 60f);
        }
        else if (action.Length >= 1 && action[0] == (int)Action.stop)         
        {
            
        }
        else
        {
            // Nothing is scheduled after the warning, so the queue stops here.
            YoukiaCore.Log.Warning("未知的NPC(" + conf.id + ")指令:" + action[0]);
        }
    }
    //整数是对的，因为不需要子像素移动
    void DoNpcMove(int x, int y, int z, int speed)
    {
        // speed is in units per second, e.g. 300 units at speed 100 takes a 3 s linear tween,
        // whose OnComplete runs the next action.
        Vector3 target = new Vector3(x, y, z);
        // When already at the target, a one-frame wait replaces a zero-length tween.
        if (target.Equals(transform.localPosition))
        {
            DoDelay(1 / 60f);
            return;
        }
        float dis = Vector3.Distance(target, transform.localPosition);
        float time = dis / speed;
        transform.DOLocalMove(target, time, false).SetEase(Ease.Linear).OnComplete(ExcuteQueueAction);
    }
    void DoFade(float value, float time)
    {
        anim.GetComponent<SpriteRenderer>().DOFade(value, time);
        ExcuteQueueAction();
    }
    void DoDelay(float time)
    {
        // A zero delay runs the next action at once in the same call. The timer callback checks
        // this != null so that a destroyed NPC stops its chain.
        if (time == 0)
        {
            ExcuteQueueAction();
        }
        else
        {
            YoukiaCore.TimerManager.AddTimer( time,()=> {if (this != null) { ExcuteQueueAction(); } });
        }
    }
}
