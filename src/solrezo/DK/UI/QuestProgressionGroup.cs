/*
 * Maps a quest's position among its child quests onto a fixed row of dots, marking finished steps,
 * the step in progress and unused dots.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Solrezo.DK.UI
{
    public class QuestProgressionGroup : MonoBehaviour
    {
        [SerializeField] private QuestProgressionDot[] _dots;

        /// <summary>
        /// now is the 1-based index of the current child. Example with five dots, now 2, total 3,
        /// unclaimed and progression 0.5: Done, Doing at half fill, NotYet, then two hidden.
        /// </summary>
        public void UpdateProgression(int now, int total, bool claimed,float progression = 0)
        {
            if (progression > 1)
            {
                progression = 1;
            }

            if (now > total)
            {
                now = total;
            }
            for (int i = 0; i < _dots.Length; i++)
            {
                if (i < now)
                {
                    if (i == now - 1 && !claimed)
                    {
                        _dots[i].SetState(QuestProgressionDot.DotState.Doing,progression);
                    }
                    else
                    {
                        _dots[i].SetState(QuestProgressionDot.DotState.Done);
                    }
                }
                else
                {
                    _dots[i].SetState(i < total ? QuestProgressionDot.DotState.NotYet : QuestProgressionDot.DotState.Invisable);
                }
            }
        }
    }
}
