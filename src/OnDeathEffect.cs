/*
 * Base for behaviours that run when their MapObject dies; Awake caches that owner.
 */
using UnityEngine;

public abstract class OnDeathEffect : MonoBehaviour
{
    protected MapObject owner;

    protected virtual void Awake() {
        owner = GetComponent<MapObject>();
    }

    public virtual void InitStats(int level) {
    }

    public abstract void Execute(MapObject killer);
}
