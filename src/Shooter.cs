/*
 * Fires bullets through a BarrageShooter from a set of muzzle GameObjects and briefly flashes
 * matching effect objects. Each fire method first checks its references and the positions count,
 * and returns silently if they fall short. Pair and all-muzzle methods also start a 0.08-second
 * flash coroutine when at least eight effects exist. Disabling or destroying the component
 * switches every effect off, so a flash is not left showing if its coroutine never reaches the
 * switch-off step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shooter : MonoBehaviour {

	public BarrageShooter barrShooter;
    /// <summary>
    /// Muzzle points. The single and pair methods need at least eight, the Boss5 ones at least
    /// four, and fireAll uses however many there are.
    /// </summary>
    public GameObject[] positions;
    /// <summary>
    /// Flash objects indexed in step with positions. Every entry must be assigned, since OnDisable,
    /// OnDestroy and EffectAll call SetActive on each one without checking.
    /// </summary>
    public GameObject[] effects;

    void OnDisable()
    {
        if (effects != null)
        {
            for (int i = 0; i < effects.Length; i++)
            {
                effects[i].SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
        if (effects != null)
        {
            for (int i = 0; i < effects.Length; i++)
            {
                effects[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns on up to two effects, waits 0.08 scaled seconds, then turns them off. Null arguments
    /// are skipped at both steps.
    /// </summary>
    IEnumerator Effect2(GameObject effect1, GameObject effect2)
    {
        if (effect1 != null)
        {
            effect1.SetActive(true);
        }
        if (effect2 != null)
        {
            effect2.SetActive(true);
        }

        yield return new WaitForSeconds(0.08f);

        if (effect1 != null)
        {
            effect1.SetActive(false);
        }
        if (effect2 != null)
        {
            effect2.SetActive(false);
        }
    }
    /// <summary>
    /// The same flash, applied to every entry in effects.
    /// </summary>
    IEnumerator EffectAll()
    {
        for(int i = 0;i < effects.Length;i ++)
        {
            effects[i].SetActive(true);
        }

        yield return new WaitForSeconds(0.08f);

        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].SetActive(false);
        }
    }
    /// <summary>
    /// Fires the sixth and seventh muzzles (indexes 5 and 6) and flashes the effects at the same
    /// indexes.
    /// </summary>
    void fire56()
    {
        if(barrShooter == null || positions == null || positions.Length < 8)
        {
            return;
        }

        barrShooter.DirectShoot(positions[5]);
        barrShooter.DirectShoot(positions[6]);

        // The effects check is separate from the positions check. With fewer than eight effects
        // the bullets still fire; they just don't flash.
        if (effects != null && effects.Length >= 8)
        {
            StartCoroutine(Effect2(effects[5], effects[6]));
        }
    }

    void fire23()
    {
        if (barrShooter == null || positions == null || positions.Length < 8)
        {
            return;
        }

        barrShooter.DirectShoot(positions[1]);
        barrShooter.DirectShoot(positions[2]);

        if (effects != null && effects.Length >= 8)
        {
            StartCoroutine(Effect2(effects[1], effects[2]));
        }
    }

    void fire45()
    {
        if (barrShooter == null || positions == null || positions.Length < 8)
        {
            return;
        }

        barrShooter.DirectShoot(positions[3]);
        barrShooter.DirectShoot(positions[4]);

        if (effects != null && effects.Length >= 8)
        {
            StartCoroutine(Effect2(effects[3], effects[4]));
        }
    }

    /// <summary>
    /// Needs no minimum count. With an empty positions array nothing fires, but the flash still
    /// runs if eight or more effects exist.
    /// </summary>
    void fireAll()
    {
        if (barrShooter == null || positions == null)
        {
            return;
        }

        for (int i = 0; i < positions.Length; i++)
        {
            barrShooter.DirectShoot(positions[i]);
        }

        if (effects != null && effects.Length >= 8)
        {
            StartCoroutine(EffectAll());
        }
    }

    /// <summary>
    /// fire1 to fire8 each shoot a single muzzle at the index one below the number, with no flash,
    /// yet all still require eight positions.
    /// </summary>
    void fire1()
	{
		if(barrShooter == null || positions == null || positions.Length < 8)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[0]);
	}
	void fire2()
	{
		if(barrShooter == null || positions == null || positions.Length < 8)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[1]);
	}
	void fire3()
	{
		if(barrShooter == null || positions == null || positions.Length < 8)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[2]);
	}
	void fire4()
	{
		if(barrShooter == null || positions == null || positions.Length < 8)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[3]);
	}
	void fire5()
	{
		if(barrShooter == null || positions == null || positions.Length < 8)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[4]);
	}
	void fire6()
	{
		if(barrShooter == null || positions == null || positions.Length < 8)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[5]);
	}
	void fire7()
	{
		if(barrShooter == null || positions == null || positions.Length < 8)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[6]);
	}
	void fire8()
	{
		if(barrShooter == null || positions == null || positions.Length < 8)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[7]);
	}
	
	/// <summary>
	/// The Boss5 methods use a four-muzzle layout: index 0 alone, indexes 1 and 2 together, and
	/// index 3 alone. They need only four positions and flash nothing.
	/// </summary>
	void Boss5FireTL()
	{
		if(barrShooter == null || positions == null || positions.Length < 4)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[0]);
	}

	void Boss5FireTM()
	{
		if(barrShooter == null || positions == null || positions.Length < 4)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[1]);
		barrShooter.DirectShoot(positions[2]);
		
	}

	void Boss5FireTR()
	{
		if(barrShooter == null || positions == null || positions.Length < 4)
		{
			return;
		}
		
		barrShooter.DirectShoot(positions[3]);
	}
    
}
