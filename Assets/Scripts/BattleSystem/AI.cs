/*
 * Weighted decision picker gated by conditions. Update polls named status checkers and caches each
 * result as a boolean. DoDecision keeps the registered decisions whose conditions match those
 * booleans. It picks one at random in proportion to weight plus skew times the skew balance, then
 * calls that decision's listeners. The list of matching decisions is rebuilt only after a status
 * value flips or a decision is added; otherwise the cached list is reused. When nothing matches,
 * the default decision's listeners run and AID_DEFAULT is returned.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public class AI
    {
        /// <summary>
        /// Reserved name. AddDecisions ignores it, and the listener methods route it to the
        /// fallback decision instead of the dictionary.
        /// </summary>
        public const string AID_DEFAULT = "AID_Default";

        public delegate void DecisionDoneCallBack();

        public interface IStatusChecker
        {
            bool Check();
        }

        /// <summary>
        /// One alternative for a decision. It matches when every Positive status is currently true
        /// and no Negative status is true. A name with no registered checker counts as false for
        /// both lists, so it fails Positive and passes Negative.
        /// </summary>
        public class AICondition
        {
            public List<string> Positive
            {
                get
                {
                    return positive;
                }
            }

            public List<string> Negative
            {
                get
                {
                    return negative;
                }
            }

            List<string> positive = new List<string>();
            List<string> negative = new List<string>();
        }

        protected class DecisionInfo
        {
            public string decision;
            public List<AICondition> conditions = new List<AICondition>();
            public List<DecisionDoneCallBack> listeners = new List<DecisionDoneCallBack>();
            /// <summary>
            /// Base weight. When several decisions match, one whose weight is exactly 0 is returned
            /// at once, without a random draw.
            /// </summary>
            public double weight;
            /// <summary>
            /// Multiplied by the AI's skew balance and added to weight. The sum is clamped to zero
            /// or above.
            /// </summary>
            public double skew;
        }

        protected class StatusCheckerInfo
        {
            public StatusCheckerInfo(string status, IStatusChecker checker, bool inverse)
            {
                this.status = status;
                this.checker = checker;
                this.inverse = inverse;
            }
            public IStatusChecker checker;
            public bool inverse;
            public string status;
            /// <summary>
            /// Last value written by Update, already negated when inverse is set.
            /// </summary>
            public bool result;
        }

        protected DecisionInfo defaultDecision = new DecisionInfo();
        protected Dictionary<string, DecisionInfo> decisions = new Dictionary<string, DecisionInfo>();
        protected Dictionary<string, StatusCheckerInfo> statusCheckers = new Dictionary<string, StatusCheckerInfo>();
        /// <summary>
        /// Names of the decisions that matched at the last rebuild. The list is reused while
        /// statusChanged stays false.
        /// </summary>
        List<string> decisionCache = new List<string>();
        /// <summary>
        /// Starts true, so the first DoDecision builds the cache.
        /// </summary>
        bool statusChanged = true;
        protected double skewBalance;
        /// <summary>
        /// During a draw, holds the running weight totals, from 0 at the bottom up to the grand
        /// total.
        /// </summary>
        Stack<double> weightCache = new Stack<double>();
        System.Random rand = new System.Random();

        /// <summary>
        /// Uniform value in [0,1) used for the draw. It is virtual, so a subclass can supply its
        /// own source.
        /// </summary>
        protected virtual double randomNum
        {
            get
            {
                return rand.NextDouble();
            }
        }
        protected string decision;

        public bool StatusChanged
        {
            get { return statusChanged; }
        }

        public string Decision
        {
            get { return decision; }
        }
        public double SkewBalance { get { return skewBalance; } }

        public virtual void Update()
        {
            foreach (var status in statusCheckers.Values)
            {
                bool inverse = status.inverse;
                IStatusChecker checker = status.checker;
                // Each checker is called once per Update. A result that differs from the stored
                // one marks the cache stale through SetStatus.
                SetStatus(status, inverse ? (!checker.Check()) : checker.Check());
            }
        }

        public void SetStatusChecker(string status, IStatusChecker checker, bool inverse = false)
        {
            // Replaces any earlier checker under this name; passing null only removes it. Neither
            // path marks the cache stale.
            statusCheckers.Remove(status);

            if (checker != null)
            {
                statusCheckers.Add(status, new StatusCheckerInfo(status, checker, inverse));
            }
        }

        public void AddDecisions(string decision, double weight, double skew, params AICondition[] conditions)
        {
            if (decision == AID_DEFAULT) return;
            DecisionInfo dInfo = new DecisionInfo();
            dInfo.decision = decision;
            dInfo.conditions.AddRange(conditions);
            dInfo.weight = weight;
            dInfo.skew = skew;
            // Dictionary.Add throws if a decision with this name is already registered.
            decisions.Add(decision, dInfo);
            statusChanged = true;
        }

        public void removeDecisions(string decision)
        {
            decisions.Remove(decision);
            // This method does not mark the cache stale, so the name is also removed from the
            // cache directly; otherwise the next draw could still return it.
            decisionCache.Remove(decision);
        }

        public void AddDecisionListeners(string decision, params DecisionDoneCallBack[] listeners)
        {
            if (decision == AID_DEFAULT)
            {
                defaultDecision.listeners.AddRange(listeners);
                return;
            }

            DecisionInfo dInfo = null;
            if (decisions.TryGetValue(decision, out dInfo))
            {
                dInfo.listeners.AddRange(listeners);
            }
        }

        public void removeDecisionListener(string decision, DecisionDoneCallBack listener)
        {
            if (decision == AID_DEFAULT)
            {
                defaultDecision.listeners.Remove(listener);
                return;
            }

            DecisionInfo dInfo = null;
            if (decisions.TryGetValue(decision, out dInfo))
            {
                dInfo.listeners.Remove(listener);
            }
        }

        public void SetSkewBalance(double balance)
        {
            skewBalance = balance;
        }

        public virtual string DoDecision()
        {
            // Null when no decision matches, or when every matching decision's effective weight is
            // zero.
            var newDecision = getDecision();
            if (newDecision != null)
            {
                foreach (var listener in newDecision.listeners)
                {
                    // Listeners run before the decision field is updated, so during the call
                    // Decision still holds the previous result.
                    listener();
                }
                decision = newDecision.decision;
            }

            else
            {
                foreach (var listener in defaultDecision.listeners)
                {
                    listener();
                }
                decision = AID_DEFAULT;
            }

            return decision;
        }

        private bool SetStatus(StatusCheckerInfo statusInfo, bool isActive)
        {
            // This line can only raise the flag. Only getDecision clears it, after a rebuild.
            statusChanged = statusInfo.result != isActive || statusChanged;
            statusInfo.result = isActive;
            return statusChanged;
        }

        DecisionInfo getDecision()
        {
            DecisionInfo res = null;
            if (statusChanged)
            {
                decisionCache.Clear();
                foreach (var item in decisions.Values)
                {
                    // A decision joins the cache when any one of its conditions matches. A
                    // decision with no conditions never joins.
                    foreach (var cond in item.conditions)
                    {
                        if (matchCondition(statusCheckers, cond))
                        {
                            decisionCache.Add(item.decision);
                            break;
                        }
                    }
                }
                statusChanged = false;
            }

            // A new random draw is made on every call, even when the cached list is reused.
            res = calculateWeight(decisionCache);
            return res;
        }

        bool matchCondition(Dictionary<string, StatusCheckerInfo> status, AICondition condition)
        {
            // A condition with empty Positive and Negative lists always matches.
            foreach (string positive in condition.Positive)
            {
                StatusCheckerInfo statusInfo = null;
                if (!status.TryGetValue(positive, out statusInfo) || !statusInfo.result)
                {
                    return false;
                }
            }

            foreach (string negative in condition.Negative)
            {
                StatusCheckerInfo statusInfo = null;
                if (status.TryGetValue(negative, out statusInfo) && statusInfo.result)
                {
                    return false;
                }
            }

            return true;
        }

        DecisionInfo calculateWeight(List<string> decisionCache)
        {
            double res = 0;
            double cur = 0;
            double randomRsult = 0;
            int i = 0;
            DecisionInfo d = null;
            if (decisionCache.Count == 0)
            {
                return null;
            }

            // With exactly one candidate, i stays 0 and that candidate is returned with no draw
            // and no weight check.
            if (decisionCache.Count > 1)
            {
                weightCache.Clear();
                weightCache.Push(0);
                for (; i < decisionCache.Count; i++)
                {
                    d = decisions[decisionCache[i]];
                    if (d.weight == 0)
                    {
                        return d;
                    }
                    // Effective weight. For example, weight 4, skew -2 and balance 3 give
                    // max(4-6,0)=0, a zero-width slice that the draw can never select.
                    cur = Math.Max(d.weight + d.skew * skewBalance, 0);
                    res += cur;
                    weightCache.Push(res);
                }

                if (res == 0)
                {
                    //说明所有权重都为0
                    return null;
                }

                randomRsult = randomNum * res;

                // Pops running totals off the top while they exceed the draw, stepping i back once
                // per pop. Weights 2, 3 and 5 push 0, 2, 5, 10. A draw of 6 pops 10 (i becomes 2),
                // then stops at 5, which selects the third decision, whose range is [5,10).
                while (weightCache.Pop() > randomRsult)
                {
                    --i;
                }
            }

            d = decisions[decisionCache[i]];
            return d;
        }
    }
}
