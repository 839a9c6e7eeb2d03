/*
 * Shows a pooled floating number. A config call stores the pool, sets the label and starts the
 * rise animation, either at once or after a delay. OnAnimationEnded returns the object to the
 * stored pool.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class VFloatingText : MonoBehaviour
{
    public TextMeshPro Label;
    public Animator Anim;

    private Midelio.ObjectPool _pool;

    public void ConfigVFloatingText(float value, Midelio.ObjectPool pool, bool useAlternateAnim = false)
    {
        _pool = pool;
        Label.text = value.ToString();
        

        if(!useAlternateAnim)
        {
            Anim.Play("FloatingUp", 0, 0);
        }
        else
        {
            Anim.Play("FloatingUpLose", 0, 0);
        }

        if(value > 0)
        {
            
        }
        else if(value < 0)
        {
            
        }
        else
        {
            // A zero value leaves the label blank, so the animation plays with no visible number.
            Label.text = string.Empty;
        }
    }

    /// <summary>
    /// Only this path waits. Until the delay passes, the label keeps whatever text it had before.
    /// </summary>
    public void ConfigVFloatingTextDelayed(float value, Midelio.ObjectPool pool, float delay)
    {
        _pool = pool;
        StartCoroutine(TextDelayed(value, delay));
    }

    private IEnumerator TextDelayed(float value, float delay)
    {
        yield return new WaitForSeconds(delay);

        Label.text = value.ToString();
        Anim.Play("FloatingUp", 0, 0);

        if(value > 0)
        {
            
        }
        else if(value < 0)
        {
            // A negative value ends the coroutine early with its number shown. Only zero is
            // blanked.
            yield break;
        }
        else
        {
            Label.text = "";
        }
    }

    public void OnAnimationEnded()
    {
        // Requires a prior config call, since _pool is set only there.
        _pool.PoolObject(gameObject);
    }
}
