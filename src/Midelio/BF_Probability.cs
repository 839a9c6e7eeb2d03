/*
 * Picks a random entry from a list of weighted ProbabilityObject items. Weights can first be
 * scaled, chosen by a substring of the object name. Choose then draws a number between zero and
 * the total weight and walks the list, adding up weights, until the draw falls inside an entry's
 * share. GetProbability is a separate percent roll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Midelio
{
    public class ProbabilityHelper
    {
        private List<ProbabilityObject> objects;

        public ProbabilityHelper()
        {
            objects = new List<ProbabilityObject>();
        }

        public ProbabilityHelper(IEnumerable<ProbabilityObject> objects)
        {
            // Copies the sequence into a new list, but the entries are the same objects.
            this.objects = objects.ToList();
        }

        public void Reset()
        {
            objects = new List<ProbabilityObject>();
        }

        public void AddObject(ProbabilityObject obj)
        {
            objects.Add(obj);
        }

        public void ChangeProbabilty(string containingName, float addedWeightPercentage)
        {
            // The match is a case-sensitive substring test, and weights change in place on the
            // shared objects. A value of 0.5 turns 0.2 into 0.3, and -1 sets the weight to zero.
            var changedObjects = objects.Where(x => x.ObjectName.Contains(containingName)).ToList();
            foreach (var obj in changedObjects)
            {
                obj.Weight += obj.Weight * addedWeightPercentage;
            }
        }

        public ProbabilityObject Choose()
        {
            float totalWeight = objects.Select(x => x.Weight).Sum();

            // With weights 0.2, 0.5 and 0.3, a draw of 0.6 passes the first entry (limit 0.2) and
            // returns the second (limit 0.7).
            float randomNumber = UnityEngine.Random.Range(0, totalWeight);
            float lastIterationHighestNum = 0;
            foreach (var obj in objects)
            {
                // Zero-weight entries are skipped, so a draw that lands exactly on their edge
                // can't select them.
                if (obj.Weight != 0)
                {
                    if (randomNumber <= obj.Weight + lastIterationHighestNum)
                        return obj;
                }

                lastIterationHighestNum += obj.Weight;
            }

            // Reached when nothing matches, for example with an empty list, where the total and
            // the draw are both 0.
            return null;
        }

        public static bool GetProbability(float probability)
        {
            // probability is a percent from 0 to 100. Since the draw includes both ends, 100
            // always succeeds.
            float random = UnityEngine.Random.Range(0f, 100f);

            if (random <= probability)
            {
                return true;
            }
            //else return false
            return false;
        }
    }

    [System.Serializable]
    public class ProbabilityObject
    {
        public GameObject WeightedObject;
        /// <summary>
        /// The Range attribute only limits the inspector slider. ChangeProbabilty can push the
        /// weight past 1.
        /// </summary>
        [Range(0, 1)]
        public float Weight;
        public string ObjectName;

        public ProbabilityObject(string goName, float weight)
        {
            this.ObjectName = goName;
            this.Weight = weight;
        }
    }
}
