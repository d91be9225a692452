/*
 * An ObjectView with no animations: both animation properties return null and PlayAnimtation does
 * nothing, leaving only the base view behaviour.
 */
using BattleSystem;
using YoukiaUnity.View;
using UnityEngine;

namespace Demo.Role.View
{
    public class DummyView : ObjectView
    {
        public override string[] Animtations
        {
            get { return null; }
        }

        public override string CurrentAnimtation
        {
            get { return null; }
        }

        public override void PlayAnimtation(string anim, WrapMode wrap, float speed, float startTime)
        { }
    }
}
