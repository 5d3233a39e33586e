/*
 * Loops a pulse through the dots without end. Each step scales one dot up by m_SizeCoeff, returns
 * the previous dot to normal size and waits m_SizeTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LeaderboardLoadingAnimation : MonoBehaviour
{
    public Image[] m_Dots = new Image[3];
    public float m_SizeCoeff = 1.2f;
    public float m_SizeTime = 0.5f;

    void Start()
    {
        StartCoroutine(DotsAnimation());
    }

    private IEnumerator DotsAnimation()
    {
        while (true)
        {
            for (int i = 0; i < m_Dots.Length; i++)
            {
                ((Tween.TweenVector3)Tween.Scale(m_Dots[i], m_SizeTime, 0)).To(Vector3.one * m_SizeCoeff).Start();

                int prev = 0;
                if (i > 0)
                {
                    prev = i - 1;
                }
                else
                {
                    // Wraps around: with three dots, dot 0 shrinks dot 2, dot 1 shrinks dot 0 and
                    // dot 2 shrinks dot 1.
                    prev = m_Dots.Length - 1;
                }

                ((Tween.TweenVector3)Tween.Scale(m_Dots[prev], m_SizeTime, 0)).To(Vector3.one).Start();
                yield return new WaitForSeconds(m_SizeTime);
            }
        }
    }
}
