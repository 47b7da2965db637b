/*
 * Drives a Spine-animated character that runs to the ball, kicks it and walks back, moving its
 * transform with DOTween tweens measured from PlayerController's ball position. Init must run
 * first: it caches the ball half-width and the skeleton and subscribes to animation events. The
 * skeleton's "Kick" event calls PlayerController.ActualKick, so the kick lands on the animation's
 * frame rather than when Run is called.
 */
using UnityEngine;
using Spine;
using DG.Tweening;

public class BuddyAnim : MonoBehaviour
{
	SkeletonAnimation BuddyAnimator;
	float BallHalf;
	public AudioClip KickSound;

	public void Init()
	{
		// Half the ball sprite's width; the character stands this far below the ball's y and ends
		// Run two half-widths, one full width, left of it.
		BallHalf = PlayerController.Instance.BallPrefab.GetComponent<SpriteRenderer>().bounds.size.x * 0.5f;
		BuddyAnimator = gameObject.GetComponent<SkeletonAnimation>();
		BuddyAnimator.state.Event += HandleEvent;
		transform.DOMove(new Vector3(GetScreen.left + 1, PlayerController.Instance.BallPosition.y - BallHalf, PlayerController.Instance.BallPosition.z), 0);
		BuddyAnimator.state.SetAnimation(0, "idle", true);
	}

	public void Run()
	{
		transform.DOMove(new Vector3(PlayerController.Instance.BallPosition.x - BallHalf * 2.0f, PlayerController.Instance.BallPosition.y - BallHalf, PlayerController.Instance.BallPosition.z), 0.682f).SetEase(Ease.Linear);
		BuddyAnimator.timeScale = 1.7f;
		BuddyAnimator.state.SetAnimation(0, "RunKick", false);
	}

	public float GetTimeScale()
	{
		return BuddyAnimator.timeScale;
	}

	public void SetTimeScale(float param)
	{
		BuddyAnimator.timeScale = param;
	}

	public void SetIdelAnim(bool imediatly = true)
	{
		if (imediatly == true)
			BuddyAnimator.state.SetAnimation(0, "idle", true);
		else
			BuddyAnimator.state.AddAnimation(0, "idle", true, 0);
	}

	public void BackToPosition(float t)
	{
		BuddyAnimator.timeScale = 1.25f;
		BuddyAnimator.state.SetAnimation(0, "Run", true);
		// Only x is tweened, so the y and z set earlier are kept.
		transform.DOMoveX(GetScreen.left + 1, t).OnComplete(() =>
		{
			BuddyAnimator.timeScale = 1.0f;
			BuddyAnimator.state.SetAnimation(0, "idle", true);
		});
	}

	public void BackToSecondHit()
	{
		BuddyAnimator.timeScale = 1.3f;
		BuddyAnimator.state.SetAnimation(0, "WalkBackwords", true);
		transform.DOMove(new Vector3(GetScreen.left + 1, PlayerController.Instance.BallPosition.y - BallHalf, PlayerController.Instance.BallPosition.z), 0.7f).SetEase(Ease.InOutSine).OnComplete(() =>
		{
			BuddyAnimator.state.AddAnimation(0, "idle", true , 0);
		});
	}

	void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event evnt)
	{
		switch (evnt.Data.Name)
		{
		case "Kick":
			PlayerController.Instance.ActualKick();
			break;
		}
	}
}
