/*
 * Shows a turn countdown toward a UTC endTime, refreshed about ten times a second while active and
 * a game state exists. UpdateTimer writes whole seconds to the text and fills the circle over at
 * most sixty seconds. Under endingTime it runs a looping pulse-and-sound coroutine, and it raises
 * onTimeUp once when under half a second remains. StartTimer and AddTime move endTime, EndTimer
 * stops the pulse, and the display dims while the current player is remote.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TurnTimer : MonoBehaviour
{
	public Text timerText;
	public string formatString = "{0}s";
	public DateTime endTime;
	public bool active;
	public string mode;
	public float endingTime = 10;
	public float endingLoopTime = 2;
	public float endingBloodStart = 0.2f;
	public float endingBloodIncrement = 0.1f;
	public float addTimeStartHeight = 100;
	public BattleBoard board;
	public Image timerHolder;
	public Image timerActiveCircle;
	public Color timerNormalColor;
	public Color timerEndingColor;
	public float extendedTime;
	public AudioClip bloodSound;
	public GameObject addTimePrefab;
    public UnityEvent onTimeUp;

    [HideInInspector]
	private Coroutine mEndingCoroutine;

	Color _originalColor;
	private float _lastUpdate;
	bool _timeUpFired = false;

	private CanvasGroup _timerCanvasHolder;

	CanvasGroup timerCanvasHolder
	{
		get
		{
			if (_timerCanvasHolder == null)
				_timerCanvasHolder = GetComponent<CanvasGroup>();
			return _timerCanvasHolder;
		}
	}

	private DateTime RealTime => DateTime.UtcNow;

	void Start()
	{
		EndTimer();
	}


	private void UpdateTimer()
	{
		// Clamped at zero so a passed deadline shows 0 rather than a negative count.
		float secs = Mathf.Max(0f, (float)(endTime - RealTime).TotalSeconds);
		if (secs < endingTime && mEndingCoroutine == null)
		{
			mEndingCoroutine = StartCoroutine(EndingRoutine());
		}

		// Stops the pulse when endingTime or more remains again, such as after AddTime.
		if (secs >= endingTime && mEndingCoroutine != null)
		{
			StopCoroutine(mEndingCoroutine);
			mEndingCoroutine = null;
			timerText.transform.localScale = Vector3.one;
		}

        timerText.enabled = true;
        timerText.text = string.Format(formatString, (int)secs);
		UpdateColors();

		// Capped at 60 so the circle stays full for a minute or more; for example, 30 s left gives
		// a fill of 0.5.
		secs = Mathf.Min(60f, secs);

		timerActiveCircle.fillAmount = secs / 60f;

		if (secs > endingTime)
		{
			timerActiveCircle.color = timerNormalColor;
		}
		else
		{
			timerActiveCircle.color = timerEndingColor;
		}

		// Re-arms the time-up event whenever half a second or more remains, so a later deadline
		// can fire it again.
		if (secs >= 0.5f)
		{
			_timeUpFired = false;
		}

		if (secs < 0.5f && !_timeUpFired)
		{
			Debug.Log("[UpdateTimer] time up -> null input!");
			_timeUpFired = true;
			onTimeUp.Invoke();
		}

	}

	/// <summary>
	/// Repeats every endingLoopTime seconds while active: an optional sound, a flash to the ending
	/// color fading back over 70% of the loop, and a scale punch.
	/// </summary>
	private IEnumerator EndingRoutine()
	{
		while (active)
		{
			if (com.belvaro.MusicManager.Instance.SfxOn)
				AudioSource.PlayClipAtPoint(bloodSound, Camera.main.transform.position);

			timerText.color = timerEndingColor;
			timerText.DOColor(_originalColor, endingLoopTime * 0.7f);
			timerText.transform.DOPunchScale(new Vector3(1.25f, 1.25f, 1), 0.35f, 1, 1);
			yield return new WaitForSeconds(endingLoopTime);
		}
	}

    // Update the timer if it's turned on for the current player
	public void SetActiveAI()
	{
		if (mode == "online" || mode == "ai")
			active = true;
		// In ai mode the timer is turned off and the pulse stopped while a non-local player is
		// current.
		if (!board.gameController.State.CurrentPlayer.IsLocalPlayer && mode == "ai")
		{
			active = false;
			EndTimer();
		}
		if (active && isActiveAndEnabled)
		{
			timerText.gameObject.SetActive(true);
			timerHolder.gameObject.SetActive(true);
			timerActiveCircle.gameObject.SetActive(true);
		}
	}
	public void StartTimer(float secs = -1)
	{
		if (mode == "online")
			active = true;
		// Only a positive value resets the deadline; the default -1 keeps the current endTime.
		if (secs > 0)
		{
			endTime = RealTime.AddSeconds(secs);
		}
		if (active)
		{
			timerText.gameObject.SetActive(true);
			timerHolder.gameObject.SetActive(true);
			timerActiveCircle.gameObject.SetActive(true);
		}
		UpdateColors();
	}
	private void UpdateColors()
	{
		if (!gameObject.activeInHierarchy)
			return;
		// Because the last color is cached, the canvas alpha and circle alpha are rewritten only
		// when the current player's side changes.
		var c = board.gameController.State.CurrentPlayer.IsRemotePlayer ? Color.gray : Color.white;
		if (c != _originalColor)
		{
			_originalColor = c;
			timerText.color = _originalColor;
			var circleColor = timerActiveCircle.color;
			if (c == Color.gray)
			{
				timerCanvasHolder.alpha = 0.5f;
				circleColor.a = 0.25f;
			}
			else
			{
				timerCanvasHolder.alpha = 1.0f;
				circleColor.a = 1f;
			}
			timerActiveCircle.color = circleColor;
		}
	}
	public void EndTimer()
	{
		if (mEndingCoroutine != null)
		{
			StopCoroutine(mEndingCoroutine);
			mEndingCoroutine = null;
		}
	}
	public void DeleteTimer()
	{
		if (!active)
			return;
		if (enabled && gameObject != null)
			Destroy(gameObject);
	}

	public void AddTime(float secs, bool withAnimation = true)
	{
		if (!active) return;

		// With animation, the seconds are handed to an AddTimeManager instance instead of changing
		// endTime here.
		if (withAnimation)
		{
			var o = Instantiate(addTimePrefab, Vector3.zero, Quaternion.identity);
			o.transform.SetParent(transform, false);
			var addTimeManager = o.GetComponent<AddTimeManager>();
			addTimeManager.turnTimer = this;
			addTimeManager.secs = secs;
			addTimeManager.startHeight = addTimeStartHeight;
		}
		else
		{
			endTime = endTime.AddSeconds(secs);
		}
	}

	private void Update()
	{
		// Throttled to one refresh per 0.1 s of real time, and skipped until the board has a
		// controller with a state.
		if (active && Time.realtimeSinceStartup > _lastUpdate + 0.1f)
			if (board.gameController != null && board.gameController.State != null)
			{
                _lastUpdate = Time.realtimeSinceStartup;
                UpdateTimer();
			}
	}
}
