/*
 * Moves a dirty bomb spell in a straight line from its position to its target over the spell's
 * delay and draws the barrel's arc. PostSetup turns the displacement into a per-time velocity, and
 * Simulate adds it to the spell's own simulation position each tick. RenderUpdate interpolates the
 * transform between the last two simulated positions, while a tween raises, enlarges and lowers
 * the barrel over the same time. The animator destroys itself once its lifetime passes the delay.
 */
using DG.Tweening;
using Lockstep;
using UnityEngine;

public class DirtyBombAnimator : SpellAnimator
{
    private DirtyBombSpell spell;
    private float halfTime;
    private Vector2d moveVector;
    private Vector3 lastPosition;
    private Vector3 startingScale;
    private Transform barrel;
    [Tooltip("How high should the spell go")]
    public float maxHeight = 2f;
    public float maxScale = 1.5f;

    public override void Setup(int team, long delay)
    {
        base.Setup(team, delay);

        // The spell component sits two levels up the hierarchy.
        spell = transform.parent.parent.GetComponent<DirtyBombSpell>();

        barrel = transform.Find("Barrel");
    }

    public override void PostSetup()
    {
        base.PostSetup();
        delay = spell.delay;
        halfTime = delay.ToFloat() / 2;
        moveVector = spell.targetPosition - spell.position;
        // The displacement is divided by the delay: 4 units over a delay of 2 gives 2 per unit of
        // time.
        moveVector.x = FixedMath.Div(moveVector.x, delay);
        moveVector.y = FixedMath.Div(moveVector.y, delay);

        startingScale = barrel.localScale;
        var seq = DOTween.Sequence();
        // In the first half the barrel rises with OutQuad and grows to maxScale; in the second it
        // falls with InQuad and shrinks back.
        seq.Append(barrel.DOScale(maxScale, halfTime)).Join(barrel.DOLocalMoveY(maxHeight, halfTime).SetEase(Ease.OutQuad));
        seq.Append(barrel.DOScale(startingScale, halfTime)).Join(barrel.DOLocalMoveY(0, halfTime).SetEase(Ease.InQuad));
    }

    public override void Simulate(long delta)
    {
        base.Simulate(delta);
        // The previous position is kept for the interpolation in RenderUpdate.
        lastPosition = spell.position.ToVector3(0);
        spell.position = spell.position + moveVector * delta;

        if (simulationLifetime > delay)
        {
            Destroy(gameObject);
        }
    }

    public override void OnExecute()
    {
        base.OnExecute();
        Camera.main.GetComponent<CameraShake>().ShakeCamera(CameraShake.ShakeType.Small);
        HapticFeedback.instance.Execute(HapticFeedbackMode.THREE_WEAK_BUMPS);
    }

    public override void RenderUpdate(float progress)
    {
        spell.transform.position = Vector3.Lerp(lastPosition, spell.position.ToVector3(0), progress);

        // Spins 270° per second of real frame time.
        barrel.Rotate(0f, 0f, 270f * Time.deltaTime);
    }

    public override void AnimateForDisplay()
    {
        barrel = transform.Find("Barrel");
        barrel.transform.localScale = Vector3.one * 5;
        var seq = DOTween.Sequence();
        seq.Append(barrel.DORotate(new Vector3(0, 0, 180), 0.6f).SetEase(Ease.Linear))
            .Append(barrel.DORotate(new Vector3(0, 0, 360), 0.6f).SetEase(Ease.Linear)).SetLoops(-1);
    }
}
