/*
 * Keeps one cooldown value per id for a battle. SetCd creates or overwrites an entry, and ClearCd
 * drops all entries. Update counts every nonzero entry down by LateUpdateManager.UpdateInterval
 * and stops at zero. GetCd returns 0 for ids never set, so an unknown id reads the same as a
 * finished cooldown.
 */
using System;
using System.Linq;
using YoukiaCore;

namespace BattleSystem
{
    /*--
     * 战斗过程中的Cd管理
     */
    public class CdManager
    {

        public void SetCd(long id, double cd)
        {
            CdInfo info = null;

            if (_behaviorCdMap.TryGetValue(id, out info))
            {
                info.Cd = cd;
            }
            else
            {
                _behaviorCdMap.Add(id, new CdInfo(cd));
            }
        }

        public double GetCd(long id)
        {
            CdInfo info;
            if (_behaviorCdMap.TryGetValue(id, out info))
            {
                return info.Cd;
            }
            return 0;
        }

        public void Update()
        {
            _behaviorCdMap.Foreach((key, info) =>
            {
                if (info.Cd != 0)
                {
                    info.Cd -= LateUpdateManager.UpdateInterval;
                    // A cooldown of 0.05 with an interval of 0.1 ends at 0 rather than -0.05.
                    info.Cd = Math.Max(0, info.Cd);
                }
                return true;
            });
        }

        public void ClearCd()
        {
            _behaviorCdMap.Clear();
        }

        private readonly FastIterationDictionary<long, CdInfo> _behaviorCdMap = new FastIterationDictionary<long, CdInfo>();

        private class CdInfo
        {

            public CdInfo(double v)
            {
                Cd = v;
            }

            public void Set(double v)
            {
                Cd = v;
            }

            public double Cd;
        }
    }
}
