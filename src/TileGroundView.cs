/*
 * Plays scale animations on the SpriteRenderer children of a ground tile. Each Play method
 * collects the children and starts one coroutine per child; the coroutine steps localScale every
 * 0.02 seconds and finally snaps it to a resting value. Grow out and grow in stagger the children
 * into three waves by index, while the wave effect touches only every third child from a random
 * offset. The coroutines run on this component, so they stop if its GameObject is deactivated or
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class TileGroundView : MonoBehaviour
{
    [ProtoMember(10)]
    public GroundType E_ViewType;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void PlayGrowOut()
    {
        // The search includes inactive children and the root itself, which is skipped below.
        // Delays cycle through 0.2, 0.4 and 0.6 seconds, so children 0, 3 and 6 start first.
        Component[] allObject = gameObject.transform.GetComponentsInChildren(typeof(SpriteRenderer), true);
        int i = 0;
        foreach (Component c in allObject)
        {
            if (c.gameObject == gameObject)
                continue;

            switch (i % 3)
            {
                case 0:
                    StartCoroutine(GrowOut(c.gameObject, 0.2f)); break;
                case 1:
                    StartCoroutine(GrowOut(c.gameObject, 0.4f)); break;
                case 2:
                    StartCoroutine(GrowOut(c.gameObject, 0.6f)); break;
                default:
                    StartCoroutine(GrowOut(c.gameObject, 0.6f)); break;
            }
            ++i;
        }
    }

    public void PlayGrowIn()
    {
        Component[] allObject = gameObject.transform.GetComponentsInChildren(typeof(SpriteRenderer), true);
        int i = 0;
        foreach (Component c in allObject)
        {
            if (c.gameObject == gameObject)
                continue;

            switch (i % 3)
            {
                case 0:
                    StartCoroutine(GrowIn(c.gameObject, 0.2f)); break;
                case 1:
                    StartCoroutine(GrowIn(c.gameObject, 0.4f)); break;
                case 2:
                    StartCoroutine(GrowIn(c.gameObject, 0.6f)); break;
                default:
                    StartCoroutine(GrowIn(c.gameObject, 0.6f)); break;
            }
            ++i;
        }
    }

    public void PlayWave()
    {
        Component[] allObject = gameObject.transform.GetComponentsInChildren(typeof(SpriteRenderer), true);
        // Random.Range with ints excludes the upper bound, so the offset is 0 to 4. With offset 1,
        // the third, sixth and ninth non-root children wave.
        int i = Random.Range(0, 5);
        foreach (Component c in allObject)
        {
            if (c.gameObject == gameObject)
                continue;

            if (i % 3 == 0)
                StartCoroutine(Wave(c.gameObject, 0f));

            ++i;
        }
    }

    /// <summary>
    /// Scale starts at zero, grows by 0.12 for 11 steps to 1.32, shrinks by 0.04 for 4 steps to
    /// 1.16, then snaps to 1. This overshoot lasts about 0.3 seconds after the delay.
    /// </summary>
    IEnumerator GrowOut(GameObject target, float Delaytime)
    {
        target.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(Delaytime);

        float timer = 0f;
        float scale = 0f;
        for (int i = 0; i < 15; ++i)
        {
            if (i <= 10)
                scale += 0.12f;
            else
                scale -= 0.04f;

            target.transform.localScale = Vector3.one * scale;

            yield return new WaitForSeconds(0.02f);
        }

        target.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Scale rises by 0.04 for 6 steps to 1.24, falls by 0.12 for 9 steps to 0.16, then snaps to
    /// zero, which hides the child.
    /// </summary>
    IEnumerator GrowIn(GameObject target, float Delaytime)
    {
        target.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(Delaytime);

        float timer = 0f;
        float scale = 1f;
        for (int i = 0; i < 15; ++i)
        {
            if (i <= 5)
                scale += 0.04f;
            else
                scale -= 0.12f;

            target.transform.localScale = Vector3.one * scale;

            yield return new WaitForSeconds(0.02f);
        }

        target.transform.localScale = Vector3.zero;
    }

    IEnumerator Wave(GameObject target, float Delaytime)
    {
        target.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(Delaytime);

        float scaleX, scaleY;
        scaleX = scaleY = 1f;
        // Runs a squash-and-stretch in 12 steps: after step 3 the scale is (0.84, 1.24), after
        // step 6 it is (0.96, 1.06), and after step 9 it is (0.90, 1.15). The last branch runs
        // only for steps 10 and 11 and ends at (0.94, 1.09) before the reset to one.
        for (int i = 0; i < 12; ++i)
        {
            if (i <= 3)
            {
                scaleX -= 0.04f;
                scaleY += 0.06f;
            }
            else if (i <= 6)
            {
                scaleX += 0.04f;
                scaleY -= 0.06f;
            }
            else if (i <= 9)
            {
                scaleX -= 0.02f;
                scaleY += 0.03f;
            }
            else if (i <= 12)
            {
                scaleX += 0.02f;
                scaleY -= 0.03f;
            }

            target.transform.localScale = new Vector3(scaleX, scaleY, 1f);

            yield return new WaitForSeconds(0.02f);
        }

        target.transform.localScale = Vector3.one;
    }
}
