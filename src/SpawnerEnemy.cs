/*
 * An enemy that spawns a batch of child enemies from the object pool into its spawn position when
 * killed. Move raises or lowers it by Config.MovementInY and reports the hole free on the way
 * down, and survival frees the position. SpawnChilds places each child on a two-column grid,
 * registers and configures it, then gives every child the full list of its siblings.
 */
using Midelio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnerEnemy : Enemy
{
    protected ObjectPool _pool;

    protected override void Start()
    {
        base.Start();
        // The pool is found after base.Start, so children cannot be spawned before Start has run.
        _pool = FindObjectOfType<ObjectPool>();
    }

    protected override IEnumerator Move(bool moveUp, float secs)
    {
        Vector3 newPosition;

        if (moveUp)
        {
            newPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + Config.MovementInY, transform.position.z);
        }
        else
        {
            GameEvents.EnemySpawnPosition(false, _currentHoleId);
            // The hole is reported free as the descent starts.
            newPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - Config.MovementInY, transform.position.z);
        }

        float i = 0.0f;
        // i reaches 1 after secs seconds (secs 0.5 gives rate 2); lerping from the current
        // position each frame eases the motion out.
        float rate = 1.0f / secs;

        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            transform.localPosition = Vector3.Lerp(transform.localPosition, newPosition, i);
            yield return new WaitForEndOfFrame();
        }
    }

    protected override void HandleEnemySurvival()
    {
        base.HandleEnemySurvival();
        GameEvents.PositionFreed(SpawnPos);
    }

    protected override void HandleEnemyDeath()
    {
        base.HandleEnemyDeath();
        SpawnChilds();
    }

    protected virtual void SpawnChilds()
    {
        List<Enemy> childs = new List<Enemy>();

        for (int i = 0; i < Config.Hold_AmountOfSiblingsToSpawn; i++)
        {
            GameObject newEnemy = _pool.GetObjectForType(Config.SiblingToSpawn, false);
            ConfigChild(childs, newEnemy, i);
        }

        SetChildSiblings(childs);
    }

    protected virtual void ConfigChild(List<Enemy> childs, GameObject child, int i)
    {
        Enemy cEnemy = child.GetComponent<Enemy>();
        GameController.Instance._enemiesOnScreen.Add(cEnemy);

        child.transform.parent = SpawnPos.Mask;
        // Two columns: i = 3 gives column 1, row 1, so x ≈ 1 and y ≈ -3 before jitter.
        int posX = i % 2;
        int posY = i / 2;

        // Integer Random.Range excludes its max, so the x jitter spans -0.4 to 0.3 and the y
        // jitter -0.4 to 0.1.
        float randomX = (UnityEngine.Random.Range(-4, 4) / 10f) + posX * 2f - 1;
        float randomY = (UnityEngine.Random.Range(-4, 2) / 10f) + posY * 2f - 5;

        child.transform.localPosition = new Vector3(randomX, randomY, 0);
        // Children take on the parent's multipliers before ConfigEnemy runs.
        cEnemy.Config.DamageMultiplier = Config.DamageMultiplier;
        cEnemy.Config.HealthMultiplier = Config.HealthMultiplier;

        cEnemy.ConfigEnemy(SpawnPos);
        childs.Add(cEnemy);
    }

    protected virtual void SetChildSiblings(List<Enemy> childs)
    {
        // Each child receives the whole list, itself included.
        foreach (var child in childs)
            (child as ChildEnemy).SetSiblings(childs);
    }
}
