using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>Calls back after a number of battle frames (counted by the battle's updates, so a replay calls back alike).</summary>
    public class FrameTrigger
    {
        class Waiting
        {
            public int Frames;
            public Action CallBack;
        }

        readonly List<Waiting> _waitings = new List<Waiting>();

        public void WaitForTrigger(int frames, Action callBack)
        {
            _waitings.Add(new Waiting { Frames = frames, CallBack = callBack });
        }

        /// <summary>One frame passes: calls, in the order they were added, those whose frames have run out.</summary>
        public void Update()
        {
            Waiting[] waitings = _waitings.ToArray();
            for (int i = 0; i < waitings.Length; i++)
            {
                if (--waitings[i].Frames <= 0)
                {
                    _waitings.Remove(waitings[i]);
                    waitings[i].CallBack();
                }
            }
        }
    }
}
