/*
 * Contracts for parabolic motion state, for objects that react to an action event on an Avatar
 * using a string-keyed data dictionary, and for holders of a locked target.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public interface IParabolicMotion
    {
        double Progress { get; }

        bool ParabolicEnable { get; set; }

        double Angle { get; set; }

        double Distance { get; }
    }

    public interface IActionEvent
    {
        void OnEvent(Avatar avatar, Dictionary<string, object> processData);
    }

    public interface ITargetLock
    {
        BattleRole LockedTarget { get; set; }
    }
}
